/*
 * Keeps project rows in SQLite, one per Id, behind a static lock. AddOrSave converts a
 * ProjectModel through SqliteModelHelper and then updates or inserts the row, depending on whether
 * the Id already exists. RemoveProject deletes by Id, and GetProjects lists the projects of one
 * user name. Projects is filled once at construction and does not change after that.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Helpers;
using FENRATRA.Models;
using Xamarin.Forms;

namespace FENRATRA.SqliteServices
{
    public class ProjectDataAccessService
    {
        /// <summary>
        /// Static, so all instances of this service share this lock.
        /// </summary>
        private static object collisionLock = new object();
        private SQLite.SQLiteConnection database;
        public ObservableCollection<ProjectDBModel> Projects { get; set; }
        public ProjectDataAccessService()
        {
            database = DependencyService.Get<IDatabaseConnection>().DbConnection();
            database.CreateTable<ProjectDBModel>();
            Projects = new ObservableCollection<ProjectDBModel>(database.Table<ProjectDBModel>());
        }

        public ProjectDataAccessService(SQLite.SQLiteConnection database, ObservableCollection<ProjectDBModel> projects)
        {
            this.database = database;
            Projects = projects;
        }

        public void AddOrSave(ProjectModel model)
        {
            var projectDBModel = SqliteModelHelper.ConvertToProjectDBModel(model);
            lock (collisionLock)
            {
                // Checked under the lock, so two concurrent saves of a new Id cannot both insert.
                var projectInDB = GetProjectById(projectDBModel.Id);
                if (projectInDB != null)
                {
                    database.Update(projectDBModel);
                }
                else
                {
                    database.Insert(projectDBModel);
                }
            }
        }

        public void RemoveProject(int id)
        {
            // Read before this method's lock is taken, and GetProjectById locks on its own; an
            // unknown id makes this a no-op.
            var project = GetProjectById(id);
            lock (collisionLock)
            {
                if (project != null)
                {
                    database.Delete(project);
                }
            }
        }


        public ProjectDBModel GetProjectById(int id)
        {
            lock (collisionLock)
            {
                return database.Table<ProjectDBModel>().FirstOrDefault(x => x.Id == id);
            }
        }

        public System.Collections.Generic.List<ProjectDBModel> GetProjects(string userName)
        {
            lock (collisionLock)
            {
                // Exact string match on UserName; returns an empty list when the user has no
                // projects.
                return database.Table<ProjectDBModel>().Where(x => x.UserName == userName).ToList();
            }
        }
    }
}
