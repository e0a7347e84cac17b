// Stand-in for Xamarin.Essentials Permissions: every permission is granted unless
// DORVENIA_PERMISSIONS=denied says otherwise; asking is recorded in DeviceRecorder.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>The answer for a permission.</summary>
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    /// <summary>Runtime permissions of the simulated device.</summary>
    public static class Permissions
    {
        /// <summary>Base of every permission kind.</summary>
        public abstract class BasePermission
        {
        }

        /// <summary>The camera.</summary>
        public class Camera : BasePermission
        {
        }

        /// <summary>The current status: Denied when DORVENIA_PERMISSIONS=denied, else Granted.</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(StatusOf(typeof(TPermission)));
        }

        /// <summary>Asks the user (recorded); the answer is the current status.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            var status = StatusOf(typeof(TPermission));
            DeviceRecorder.Record("Permission", $"{typeof(TPermission).Name} -> {status}", typeof(TPermission));
            return Task.FromResult(status);
        }

        private static PermissionStatus StatusOf(Type permission)
        {
            return string.Equals(Environment.GetEnvironmentVariable("DORVENIA_PERMISSIONS"), "denied", StringComparison.OrdinalIgnoreCase)
                ? PermissionStatus.Denied
                : PermissionStatus.Granted;
        }
    }
}
