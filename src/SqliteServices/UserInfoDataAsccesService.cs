using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Models;
using Xamarin.Forms;

namespace FENRATRA.SqliteServices
{
    /// <summary>
    /// Holds the signed-in user's profile as a single row with Id 1.
    /// </summary>
    public class UserInfoDataAsccesService
    {
        private static object collisionLock = new object();
        private SQLite.SQLiteConnection database;
        /// <summary>
        /// Named Credentials but holds profile rows, loaded once at construction.
        /// </summary>
        public ObservableCollection<UserInfoDBModel> Credentials { get; set; }
        public UserInfoDataAsccesService()
        {
            database = DependencyService.Get<IDatabaseConnection>().DbConnection();
            database.CreateTable<UserInfoDBModel>();
            Credentials = new ObservableCollection<UserInfoDBModel>(database.Table<UserInfoDBModel>());
        }

        public UserInfoDataAsccesService(SQLite.SQLiteConnection database, ObservableCollection<UserInfoDBModel> credentials)
        {
            this.database = database;
            Credentials = credentials;
        }


        /// <summary>
        /// Replaces all profile fields at once. Any argument left null is stored as null.
        /// </summary>
        public void SaveUserInfoDBModel(string fisrtname, string lastname, string mobileno, string email, string userid)
        {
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
                var modelInDB = GetCredentials();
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

        public void RemoveCredential()
        {
            var model = GetCredentials();
            lock (collisionLock)
            {
                if (model != null)
                {
                    database.Delete(model);
                }
            }
        }

        /// <summary>
        /// Null until a profile has been saved.
        /// </summary>
        public UserInfoDBModel GetCredentials()
        {
            lock (collisionLock)
            {
                return database.Table<UserInfoDBModel>().FirstOrDefault(creds => creds.Id == 1);
            }
        }

    }
}
