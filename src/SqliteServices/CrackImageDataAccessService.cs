/*
 * Stores crack image records in SQLite behind a static lock shared by every instance of this
 * service. SaveCrackImagesDBModel copies a CrackImageModel into a CrackImageDBModel and upserts
 * it, keyed on the AutoId and Id pair. Reads return images by that pair, by ImageId, by sync flag
 * and DBbuildingid, or by AutoId, and one method returns the newest image. CrackImages is filled
 * once at construction, and saves and removals do not change it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Models;
using SQLiteNetExtensions.Extensions;
using Xamarin.Forms;

namespace FENRATRA.SqliteServices
{
    public class CrackImageDataAccessService
    {
        private static object collisionLock = new object();

        private SQLite.SQLiteConnection database;
        public ObservableCollection<CrackImageDBModel> CrackImages { get; set; }
        public CrackImageDataAccessService()
        {
            database = DependencyService.Get<IDatabaseConnection>().DbConnection();
            database.CreateTable<CrackImageDBModel>();
            CrackImages = new ObservableCollection<CrackImageDBModel>(database.Table<CrackImageDBModel>());
        }
        public CrackImageDataAccessService(SQLite.SQLiteConnection database, ObservableCollection<CrackImageDBModel> crackImages)
        {
            this.database = database;
            CrackImages = crackImages;
        }

        public void SaveCrackImagesDBModel(CrackImageModel model)
        {
            // Only the listed fields are copied; any other property of CrackImageDBModel keeps its
            // default.
            var crackImageDBModel = new CrackImageDBModel
            {
                Id = model.Id,
                AutoId = model.AutoId,
                DBbuildingid = model.DBbuildingid,
                BuildingId = model.BuildingId,
                FileName = model.FileName,
                ShortFileName = model.ShortFileName,
                Caption = model.Caption,
                IsSync = model.IsSync,
                ImageId = model.ImageId
            };
            lock (collisionLock)
            {
                var crackImageInDB = GetCrackImageById(crackImageDBModel.AutoId, crackImageDBModel.Id);
                if (crackImageInDB != null)
                {
                    // On update the stored ImageId replaces the incoming one, so saving an
                    // existing image never changes its ImageId.
                    crackImageDBModel.ImageId = crackImageInDB.ImageId;
                    database.Update(crackImageDBModel);
                }
                else
                {
                    database.Insert(crackImageDBModel);
                }
            }
        }

        /// <summary>
        /// buildId is matched against AutoId, and the lookup runs before this method's lock is
        /// taken; if no row matches, nothing is deleted.
        /// </summary>
        public void RemoveCrackImageByBuildIdAndId(int buildId, int id)
        {
            var crackImage = GetCrackImageById(buildId, id);
            lock (collisionLock)
            {
                if (crackImage != null)
                {
                    database.Delete(crackImage);
                }
            }
        }

        public CrackImageDBModel GetCrackImageById(int autoId, int id)
        {
            lock (collisionLock)
            {
                return database.Table<CrackImageDBModel>().FirstOrDefault(x => x.AutoId == autoId && x.Id == id);
            }
        }

        public List<CrackImageDBModel> GetCrackImageByIsSync(bool issync, int dbbuildingid)
        {
            lock (collisionLock)
            {
                // Both values must match: for example, (false, 5) returns the rows with IsSync
                // false and DBbuildingid 5.
                return database.Table<CrackImageDBModel>().Where(x => x.IsSync == issync && x.DBbuildingid == dbbuildingid).ToList();
            }
        }
           
        public CrackImageDBModel GetCrackImageByImageId(int imgid)
        {
            lock (collisionLock)
            {
                // If several rows share an ImageId, only the first is returned; null if none.
                return database.Table<CrackImageDBModel>().Where(x => x.ImageId == imgid).FirstOrDefault();
            }
        }
        public List<CrackImageDBModel> GetCrackImageDBModelsByAutoId(int autoId)
        {
            lock (collisionLock)
            {
                // GetAllWithChildren loads every row with its related data before filtering in
                // memory, so the cost grows with the whole table, not with the number of matches.
                return database.GetAllWithChildren<CrackImageDBModel>().ToList().Where(x => x.AutoId == autoId).ToList();
            }
        }

        public List<CrackImageDBModel> GetCrackImageDBModelsByAutoIdandIsSync(int autoId, bool isSync)
        {
            lock (collisionLock)
            {
                // Same full load with children as above, with IsSync also filtered in memory.
                return database.GetAllWithChildren<CrackImageDBModel>().ToList().Where(x => x.AutoId == autoId && x.IsSync == isSync).ToList();
            }
        }
        /// <summary>
        /// Returns null when autoid has no images.
        /// </summary>
        public CrackImageDBModel Getlastimage(int autoid)
        {
            lock (collisionLock)
            {
                // ImageId counts up as rows are added, so the last by ImageId is the newest image.
                return database.Table<CrackImageDBModel>().Where(y => y.AutoId == autoid).OrderBy(x => x.ImageId).LastOrDefault();
            }
        }



    }
}
