/*
 * Turns a ManualConnectionInfo into an SQL Server connection string, and GetConnection wraps that
 * string in an unopened SqlConnection.
 */
using System.Data.SqlClient;

namespace LorraTo.Bridges.Database
{
    internal class MSSQLDatabaseHelpers
    {
        public static SqlConnection GetConnection(BrataVio.ManualConnectionInfo conInfo)
        {
            var connectionString = GetConnectionString(conInfo);
            return new SqlConnection(connectionString);
        }

        public static string GetConnectionString(BrataVio.ManualConnectionInfo conInfo)
        {
            // Location becomes the Database keyword; the credentials go in through builder
            // properties.
            return new SqlConnectionStringBuilder($"Server={conInfo.Server};Database={conInfo.Location}") { UserID = conInfo.UserID, Password = conInfo.Password }.ConnectionString;
        }
    }
}
