/*
 * InsertDataToSharepoint serializes this payload to JSON and posts it: a title, a JSON string,
 * user, app type, version and status.
 */
namespace FENRATRA.Models
{
    public class FenratraAppBuildingModel
    {
        public string Title { get; set; }
        public string JsonString { get; set; }
        public string UserName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public bool Status { get; set; }
    }
}
