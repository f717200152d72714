/*
 * Pairs a project name with a boolean ShouldRun flag.
 */
namespace FENRATRA.Models
{
    public class FENRATRAAppSettingModel
    {
        public string ProjectName { get; set; }
        public bool ShouldRun { get; set; }
    }
}
