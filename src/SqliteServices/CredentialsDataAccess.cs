using System.Collections.ObjectModel;
using System.Linq;
using FENRATRA.Models;
using Xamarin.Forms;

namespace FENRATRA.SqliteServices
{
    /// <summary>
    /// Stores the signed-in user's login as a single row, always with Id 1.
    /// </summary>
    public class CredentialsDataAccess
    {
        private static object collisionLock = new object();
        private SQLite.SQLiteConnection database;
        public ObservableCollection<CredentialModel> Credentials { get; set; }
        public CredentialsDataAccess()
        {
            database = DependencyService.Get<IDatabaseConnection>().DbConnection();
            database.CreateTable<CredentialModel>();
            Credentials = new ObservableCollection<CredentialModel>(database.Table<CredentialModel>());
        }

        public CredentialsDataAccess(SQLite.SQLiteConnection database, ObservableCollection<CredentialModel> credentials)
        {
            this.database = database;
            Credentials = credentials;
        }


        /// <summary>
        /// Overwrites the whole row. For example, passing null for token clears any stored token.
        /// The password is kept only when rememberme is set, the one case that reads it back.
        /// </summary>
        public void RememberCredential(string un, string pass,string token,string expirydate,string role, bool rememberme)
        {
            var model = new CredentialModel
            {
                Id = 1,
                UserName = un,
                Password = rememberme ? pass : null,
                token= token,
                expirydate= expirydate,
                Role=role,
                RememberMe = rememberme
            };
            lock (collisionLock)
            {
                var modelInDB = GetCredentials();
                if (modelInDB != null)
                {
                    // Update replaces every column of row 1 with this model's values.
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
        /// Same single-row write as RememberCredential, but RememberMe is left at its default value
        /// in the model, so any stored value is overwritten, and the password is not kept.
        /// </summary>
        public void RemoveToken(string un,string pass ,string token, string expirydate, string role)
        {
            var model = new CredentialModel
            {
                Id = 1,
                UserName = un,
                Password = null,
                token = token,
                expirydate = expirydate,
                Role = role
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
        /// <summary>
        /// Returns null when nobody has been remembered yet.
        /// </summary>
        public CredentialModel GetCredentials()
        {
            lock (collisionLock)
            {
                return database.Table<CredentialModel>().FirstOrDefault(creds => creds.Id == 1);
            }
        }
    }
}
