/*
 * Keeps one user profile row in SQLite with the fixed Id 1. A save updates that row or inserts it
 * when none exists, a remove deletes it, and GetUserInfo reads it. Each of these runs under a
 * static lock shared by all instances of this service. UserInfos is filled once at construction
 * and is not updated by saves or removals.
 */
using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Models;
using Xamarin.Forms;

namespace FENRATRA.SqliteServices
{
    public class UserInfoDataAsccesService
    {
        private static object collisionLock = new object();
        private SQLite.SQLiteConnection database;
        /// <summary>
        /// Profile rows, loaded once at construction.
        /// </summary>
        public ObservableCollection<UserInfoDBModel> UserInfos { get; set; }
        public UserInfoDataAsccesService()
        {
            database = DependencyService.Get<IDatabaseConnection>().DbConnection();
            database.CreateTable<UserInfoDBModel>();
            UserInfos = new ObservableCollection<UserInfoDBModel>(database.Table<UserInfoDBModel>());
        }

        public UserInfoDataAsccesService(SQLite.SQLiteConnection database, ObservableCollection<UserInfoDBModel> userInfos)
        {
            this.database = database;
            UserInfos = userInfos;
        }


        public void SaveUserInfoDBModel(string fisrtname, string lastname, string mobileno, string email, string userid)
        {
            // With Id fixed at 1, saves keep at most one row, and each save replaces every field,
            // so a null argument clears the stored value.
            var model = new UserInfoDBModel
            {
                Id = 1,
                FisrtName = fisrtname,
                LastName = lastname,
                MobileNo = mobileno,
                Email = email,
                UserId = userid,
            };
            lock (collisionLock)
            {
                // The row is checked under the lock so that Update or Insert is chosen from the
                // current state; the lock taken inside GetUserInfo is reentrant.
                var modelInDB = GetUserInfo();
                if (modelInDB != null)
                {
                    database.Update(model);
                }
                else
                {
                    database.Insert(model);
                }
            }
        }

        public void RemoveUserInfo()
        {
            // Read before the lock is taken; if no profile row exists, nothing is deleted.
            var model = GetUserInfo();
            lock (collisionLock)
            {
                if (model != null)
                {
                    database.Delete(model);
                }
            }
        }

        public UserInfoDBModel GetUserInfo()
        {
            lock (collisionLock)
            {
                // Null before the first save or after RemoveUserInfo.
                return database.Table<UserInfoDBModel>().FirstOrDefault(creds => creds.Id == 1);
            }
        }

    }
}
