using System;
using System.IO;
using FENRATRA;
using Xamarin.Forms;

[assembly: Dependency(typeof(DatabaseConnection))]
namespace FENRATRA
{
    /// <summary>
    /// The app's one SQLite file, in the local application data folder.
    /// </summary>
    public class DatabaseConnection : IDatabaseConnection
    {
        public SQLite.SQLiteConnection DbConnection()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(folder);
            return new SQLite.SQLiteConnection(Path.Combine(folder, "FENRATRA.db3"));
        }
    }
}
