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
            return $"Server={conInfo.Server};Database={conInfo.Location};User Id={conInfo.UserID};Password={conInfo.Password}";
        }
    }
}
