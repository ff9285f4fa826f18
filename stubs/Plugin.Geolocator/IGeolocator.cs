// Stand-in for Plugin.Geolocator: what the app asks about the phone's GPS.
namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        bool IsGeolocationAvailable { get; }

        bool IsGeolocationEnabled { get; }
    }
}
