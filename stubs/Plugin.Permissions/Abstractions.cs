// Stand-in for the Plugin.Permissions package: the permission kinds, their statuses and the IPermissions contract.
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        LocationWhenInUse,
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
    }
}
