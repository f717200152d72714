/*
 * Static configuration shared by all services. It holds two base URLs taken from environment
 * variables, every endpoint path built from them, and flags read across pages.
 */
namespace FENRATRA.Services
{
    public static class ServerDetailService
    {
        public static bool StartTimer = true;

        /// <summary>
        /// Read once when the class is first used, and an unset variable falls back to the literal
        /// default. Changing baseUrl later does not update the paths below, which are concatenated
        /// only at initialization.
        /// </summary>
        internal static string baseUrl = System.Environment.GetEnvironmentVariable("FENRATRA_API_URL") ?? "http://api.example";
        internal static string baseUrlOFHB = System.Environment.GetEnvironmentVariable("FENRATRA_STATUS_URL") ?? "http://status.example";
        /// <summary>
        /// Static initializers run in declaration order, so the base URLs must stay above these
        /// lines. If one moved below, its paths would start with "/api/" and every service's
        /// StartsWith("http") check would skip the call.
        /// </summary>
        internal static string gettoken = baseUrl + "/api/Account/Token";
        internal static string RestUrl = baseUrl + "/api/Account/Login";
        internal static string Path_SaveException = baseUrl + "/api/Account/SaveException";
        internal static string LogOutUrl = baseUrl + "/api/Account/Logout";
        internal static string SignUpUrl = baseUrl + "/api/Account/CreateUser";
        internal static string Path_ForgotPassword = baseUrl + "/api/Account/ForgotPassword";
        internal static string Path_GetUserInfo = baseUrl + "/api/Account/UserInfo";
        internal static string Path_GetProjects = baseUrl + "/api/Project/GetProjectByUser";
        internal static string Path_GetBuildings = baseUrl + "/api/Building/GetBuildingsByProjectid";
        internal static string Path_SaveBuilding = baseUrl + "/api/Building/SaveBuildingNew";
        internal static string Path_SaveCrackImages = baseUrl + "/api/Building/SaveBuildingNewImages";
        internal static string Path_AddBuilding = baseUrl + "/api/Building/AddBuilding";
        internal static string Path_SyncBuildingById = baseUrl + "/api/Building/SyncBuildingById";
        internal static string Path_SaveMyProfile = baseUrl + "/api/Account/SaveMyProfile";
        internal static string Path_GetAppVersion = baseUrl + "/api/Account/GetAppVersion";
        internal static string Path_GetPrivacyPolicy = baseUrl + "/api/Account/GetTermsAndConditions";
        internal static string Path_UpdatePrivacyPolicy = baseUrl + "/api/Account/UpdatePrivacyPolicy";
        /// <summary>
        /// These two endpoints are built on baseUrlOFHB, not baseUrl.
        /// </summary>
        internal static string Path_SaveBuildingHB = baseUrlOFHB + "/api/values/SaveBuilding";
        internal static string Path_GetShouldAppRun = baseUrlOFHB + "/api/values/GetStatus";

        internal static string token = "";

        internal static string Email = "";

        /// <summary>
        /// Set by AppLevelService.GetAppVersion, and stays false until a version check finds a
        /// mismatch.
        /// </summary>
        public static bool ShowVersionError = false;
    }
}
