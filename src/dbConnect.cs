/*
 * Supplies the server, database, user name and password stored in the application's
 * Settings.Default, reading the current value on each call.
 */
using FENRATRA.Properties;

namespace FENRATRA
{
    class dbConnect
    {
        /// <summary>
        /// The OleDbConnection is created with no connection string when a dbConnect is
        /// constructed.
        /// </summary>
        System.Data.OleDb.OleDbConnection _OleDbConn = new System.Data.OleDb.OleDbConnection();

        public string strDataSource()
        {
            return Settings.Default.ServerName;
        }
        public string strDatabaseName()
        {
            return Settings.Default.DatabaseName;
        }
        public string strUsername()
        {
            return Settings.Default.UserName;
        }
        public string strPassword()
        {
            return Settings.Default.Password;
        }
    }
}
