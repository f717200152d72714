/*
 * Stores building rows in a local SQLite table and reads them back by several keys. The
 * parameterless constructor gets the connection through DependencyService, creates the table if
 * needed and loads every row into Buildings once; the other constructor accepts both from the
 * caller. Saves are upserts keyed on AutoId, removals look a row up by AutoId first, and reads
 * filter by Id, AutoId, project and whether DBbuildingid is zero. Save and Remove write only to
 * the database, so Buildings is not updated after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Models;
using Xamarin.Forms;

namespace FENRATRA.SqliteServices
{
    public class BuildingDataAccessService
    {
        /// <summary>
        /// Static, so every instance of this service shares one lock; each of the other services
        /// declares its own.
        /// </summary>
        private static object collisionLock = new object();
        private SQLite.SQLiteConnection database;
        public ObservableCollection<BuildingDBModel> Buildings { get; set; }
        public BuildingDataAccessService()
        {
            database = DependencyService.Get<IDatabaseConnection>().DbConnection();
            database.CreateTable<BuildingDBModel>();
            Buildings = new ObservableCollection<BuildingDBModel>(database.Table<BuildingDBModel>());
        }

        public BuildingDataAccessService(SQLite.SQLiteConnection database, ObservableCollection<BuildingDBModel> buildings)
        {
            this.database = database;
            Buildings = buildings;
        }

        public void SaveBuildingDBModel(BuildingDBModel buildingDBModel)
        {   
            // Monitor locks are reentrant, so GetBuildingByAutoId can take this same lock again on
            // this thread without deadlocking.
            lock (collisionLock)
            {
                // Looked up under the lock, so no other thread can insert the same AutoId between.
                var buildingInDB = GetBuildingByAutoId(buildingDBModel.AutoId);
                if (buildingInDB != null)
                {
                    database.Update(buildingDBModel);
                }
                else
                {
                    database.Insert(buildingDBModel);
                }
            }
        }

        public void RemoveBuildingByAutoId(int id)
        {
            // The lookup runs before this method's lock is taken; an unknown AutoId makes the call
            // a no-op.
            var building = GetBuildingByAutoId(id);
            lock (collisionLock)
            {
                if (building != null)
                {
                    database.Delete(building);
                }
            }
        }

    

        public BuildingDBModel GetBuildingById(int id)
        {
            lock (collisionLock)
            {
               return database.Table<BuildingDBModel>().FirstOrDefault(x => x.Id == id);
            }
        }
        public List<BuildingDBModel> GetSavedBuilding(int projectid)
        {
            lock (collisionLock)
            {
                // Keeps only rows with a nonzero DBbuildingid, while
                // GetCompletedBuildingsByProjectId keeps the rows where it is zero.
                return database.Table<BuildingDBModel>().Where(x => x.DBbuildingid != 0 && x.ProjectId  == projectid).ToList();
            }                                               
        }
        public BuildingDBModel GetSavedBuildingByprojectIdandbuildId(int projectid,string buildingid)
        {
            lock (collisionLock)
            {
                // BuildingId must match the string exactly; returns null when no saved row matches
                // all three conditions.
                return database.Table<BuildingDBModel>().FirstOrDefault(x => x.DBbuildingid != 0 && x.ProjectId == projectid && x.BuildingId==buildingid);
            }
        }

        public BuildingDBModel GetBuildingByAutoId(int id)
        {
            lock (collisionLock)
            {
                return database.Table<BuildingDBModel>().FirstOrDefault(x => x.AutoId == id);
            }
        }
        public List<BuildingDBModel> GetBuildingsByProjectId(int projectId)
        {
            lock (collisionLock)
            {
                return database.Table<BuildingDBModel>().Where(x => x.ProjectId == projectId).ToList();
            }
        }

        public List<BuildingDBModel> GetCompletedBuildingsByProjectId(int projectId)
        {
            lock (collisionLock)
            {
                // All three must hold: for example, a row in this project with status true and
                // DBbuildingid 7 is left out.
                return database.Table<BuildingDBModel>().Where(x => x.ProjectId == projectId && x.status == true && x.DBbuildingid == 0).ToList();
            }
        }


    }
}
