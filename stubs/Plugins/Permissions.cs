// Stand-in for Plugin.Permissions, which no registry serves here: a check answers what the user
// last said (Unknown at first); a request is granted, as a user who taps Allow.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Unlike the real plugin, which shows the system's permission prompt and reports what the user
    /// chose, this stub grants every requested permission without asking and remembers the grant
    /// for later checks.
    /// </summary>
    public enum Permission
    {
        Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech
    }

    public enum PermissionStatus
    {
        Denied, Disabled, Granted, Restricted, Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    public class PermissionsImplementation : IPermissions
    {
        readonly ConcurrentDictionary<Permission, PermissionStatus> answers = new ConcurrentDictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(answers.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                answers[permission] = PermissionStatus.Granted;
                result[permission] = PermissionStatus.Granted;
            }
            return Task.FromResult(result);
        }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }
}
