// Stand-in for Plugin.DeviceInfo: answers as the Android phone that the host stands in for.
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new AndroidPhoneInfo();
    }

    /// <summary>
    /// Each property returns a fixed string here, unlike Plugin.DeviceInfo, which reads the running
    /// device and app.
    /// </summary>
    internal class AndroidPhoneInfo : IDeviceInfo
    {
        public string Platform
        {
            get { return "Android"; }
        }

        public string Manufacturer
        {
            get { return "Generic"; }
        }

        public string Model
        {
            get { return "Android phone (stand-in)"; }
        }

        public string Version
        {
            get { return "11"; }
        }

        public string Idiom
        {
            get { return "Phone"; }
        }

        public string AppVersion
        {
            get { return "1.0"; }
        }

        public string AppBuild
        {
            get { return "1"; }
        }
    }
}
