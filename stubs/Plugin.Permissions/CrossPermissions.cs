// Stand-in for Plugin.Permissions: every permission is Granted, except those the host puts in
// CrossPermissions.Denied (its switch for the denied path, e.g. CrossPermissions.Denied.Add(Permission.Camera)),
// which starts with those named in DALLENOR_DENIED (e.g. DALLENOR_DENIED=Camera), as a user who said no.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Location }

    public enum PermissionStatus { Denied, Granted }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static readonly HashSet<Permission> Denied = new HashSet<Permission>((Environment.GetEnvironmentVariable("DALLENOR_DENIED") ?? "")
            .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => (Permission)Enum.Parse(typeof(Permission), n.Trim(), true)));

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        static PermissionStatus StatusOf(Permission permission)
        {
            lock (CrossPermissions.Denied)
                return CrossPermissions.Denied.Contains(permission) ? PermissionStatus.Denied : PermissionStatus.Granted;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(StatusOf(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));
    }
}
