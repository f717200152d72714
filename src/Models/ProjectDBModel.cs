/*
 * SQLite row of a project; Id is the primary key without auto-increment, so the caller supplies
 * it.
 */
using SQLite;

namespace FENRATRA.Models
{
    public class ProjectDBModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ProjectName { get; set; }
        public string ClientName { get; set; }
        public string Subject { get; set; }
        public string Consultant { get; set; }
        public string UserName { get; set; }
    }
}
