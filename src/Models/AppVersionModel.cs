/*
 * Carries the per-platform version strings that GetAppVersion compares with Common.AppVersion.
 */
namespace FENRATRA.Models
{
    public class AppVersionModel
    {
        public int ID { get; set; }
        public string AndroidAppVersion { get; set; }
        public string IphoneVersion { get; set; }
    }
}
