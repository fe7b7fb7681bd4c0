/*
 * Declares one member that returns a SQLite.SQLiteConnection, leaving how it is obtained to
 * implementers.
 */
namespace JaldeRia.Interfaces
{
    public interface ISQLite
    {
        SQLite.SQLiteConnection GetConnection();
    }
}
