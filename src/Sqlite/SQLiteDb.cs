/*
 * Registered with the dependency service, this opens a new connection to iReports360.db3 in the
 * documents folder on every call; the caller owns that connection.
 */
using System;
using System.IO;
using iReports360.Sqlite;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteDb))]

namespace iReports360.Sqlite
{
    public class SQLiteDb : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "iReports360.db3"));
        }
    }
}
