/*
 * Supplies SQL Server client objects (SqlConnection, SqlCommand, SqlCommandBuilder,
 * SqlDataAdapter) to N49AbstractConnection. The base class does all of its opening, querying and
 * writing through these four factory methods. MSSQLConnection builds one of these with a SQL
 * Server connection string, and each call returns a new, unconnected object.
 */
using System.Data.Common;
using System.Data.SqlClient;
using DorleBex.Connections;

namespace DorleBex.ADO
{
    public class ADOConnection : N49AbstractConnection
    {
        public ADOConnection(string strConnection)
            : base(strConnection)
        {
        }

     

        public override DbConnection GetNewConnection()
        {
            SqlConnection cn;

            cn = new SqlConnection();

            return (DbConnection) cn;
        }

        public override DbCommand GetNewCommand()
        {
            
            SqlCommand cmd;

            cmd = new SqlCommand();

             
            // Returning a SqlCommand is what makes AddParameter in the base use named @p
            // placeholders instead of '?'.
            return (DbCommand)cmd;
        }

        public override DbCommandBuilder GetNewCommandBuilder()
        {
            SqlCommandBuilder cmd;

            cmd = new SqlCommandBuilder();

            return (DbCommandBuilder)cmd;
        }

        public override DbDataAdapter GetNewDataAdapter()
        {
            SqlDataAdapter dap;

            dap = new SqlDataAdapter();

            return (DbDataAdapter)dap;
        }

        
    }
}
