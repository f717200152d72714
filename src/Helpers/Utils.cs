using System.Threading.Tasks;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace FENRATRA.Helpers
{
    public static class Utils
    {
        /// <summary>
        /// True while BuildingPage sends the completed buildings to the server.
        /// </summary>
        public static bool IsSyncInProgress { get; set; }

        /// <summary>
        /// Asks the user for the permission and returns the status after the answer.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissions(Permission permission)
        {
            var results = await CrossPermissions.Current.RequestPermissionsAsync(permission);
            return results.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown;
        }
    }
}
