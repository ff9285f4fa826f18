// Stand-in for Plugin.Permissions: the permissions the app asks for. The user of the phone it
// stands in for has allowed them all.
namespace Plugin.Permissions
{
    public class StoragePermission
    {
    }

    public class CameraPermission
    {
    }

    public class MicrophonePermission
    {
    }

    public class LocationPermission
    {
    }

    public class LocationAlwaysPermission
    {
    }

    public class LocationWhenInUsePermission
    {
    }

    public class CalendarPermission
    {
    }
}
