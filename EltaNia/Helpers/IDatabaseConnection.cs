/*
 * Declares a contract that returns a SQLite connection.
 */
using SQLite;

namespace EltaNia.Helpers
{
    public interface IDatabaseConnection
    {
        SQLiteConnection DbConnection();
    }
}
