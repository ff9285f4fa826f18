// Stand-in for Plugin.Permissions: the answer to a permission check or request.
namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Granted
    }
}
