// Stand-in for Plugin.DeviceInfo: what the app reads about the phone and itself.
namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string Platform { get; }

        string Manufacturer { get; }

        string Model { get; }

        string Version { get; }

        string Idiom { get; }

        string AppVersion { get; }

        string AppBuild { get; }
    }
}
