/*
 * An empty internal class with only a parameterless constructor.
 */
namespace FENRATRA.SqliteServices
{
    internal class ISqliteService
    {
        public ISqliteService()
        {
        }
    }
}
