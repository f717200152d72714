/*
 * Screen form of a project, built from ProjectDBModel by SqliteModelHelper and shown in
 * ProjectPage's list.
 */
namespace FENRATRA.Models
{
    public class ProjectModel
    {
        public int Id { get; set; }
        public string ProjectName { get; set; }
        public string ClientName { get; set; }
        public string Subject { get; set; }
        public string Consultant { get; set; }
        public string UserName { get; set; }
    }
}
