/*
 * Implemented by DatabaseConnection, which is registered with the Xamarin.Forms DependencyService.
 */
namespace FENRATRA
{
    public interface IDatabaseConnection
    {
        SQLite.SQLiteConnection DbConnection();
    }
}
