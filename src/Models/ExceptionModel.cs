/*
 * Fields of one error report: app version, error text and type, user name and app type.
 */
namespace FENRATRA.Models
{
    public class ExceptionModel
    {
        public string AppVersion { get; set; }
        public string ErrorString { get; set; }
        public string ErrorType { get; set; }
        public string UserName { get; set; }
        public string AppType { get; set; }
    }
}
