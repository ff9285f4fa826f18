// Stand-in for Plugin.Permissions: what the app asks of the permission service.
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>();

        Task<PermissionStatus> RequestPermissionAsync<T>();
    }
}
