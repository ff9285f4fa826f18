// Stand-in for Plugin.Permissions: the permission service of the phone. Every permission is
// granted; each request the app makes is kept in Requested.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new GrantedPermissions();

        /// <summary>
        /// Record: the permission type of every request the app made, in order.
        /// </summary>
        public static List<Type> Requested { get; } = new List<Type>();
    }

    internal class GrantedPermissions : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<T>()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>()
        {
            lock (CrossPermissions.Requested)
            {
                CrossPermissions.Requested.Add(typeof(T));
            }
            return Task.FromResult(PermissionStatus.Granted);
        }
    }
}
