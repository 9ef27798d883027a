// Stand-in for the Plugin.Permissions package: the device's location permission, from LANTEVO_LOCATION_PERMISSION.
using System;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        // Read on every call: a PermissionStatus name, Granted when unset or empty.
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            var value = Environment.GetEnvironmentVariable("LANTEVO_LOCATION_PERMISSION");
            var status = string.IsNullOrEmpty(value) ? PermissionStatus.Granted : (PermissionStatus)Enum.Parse(typeof(PermissionStatus), value, true);
            return Task.FromResult(status);
        }
    }
}
