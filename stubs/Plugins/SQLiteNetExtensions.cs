// Stand-in for SQLiteNetExtensions, which no registry serves here: GetAllWithChildren reads the
// whole table (the app's tables have no relations for it to fill).
using System.Collections.Generic;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection connection) where T : new()
        {
            return connection.Table<T>().ToList();
        }
    }
}
