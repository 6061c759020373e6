/*
 * Hands out a connection to the app's database; SQLiteDb registers itself as the implementation.
 */
using SQLite;

namespace iReports360.Sqlite
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
