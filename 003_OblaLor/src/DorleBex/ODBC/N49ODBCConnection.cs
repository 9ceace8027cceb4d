/*
 * Supplies ODBC objects to N49AbstractConnection, so the DSN-based back ends (DB2, Pervasive and
 * SQL Server over ODBC) share the base's open, query and write logic. Because these commands are
 * not SqlCommand, the base uses positional '?' parameter markers with them.
 */
using System.Data.Common;
using System.Data.SqlClient;
using DorleBex.Connections;
using System.Data.Odbc;

namespace DorleBex.ODBC
{
    public class N49ODBCConnection : N49AbstractConnection
    {
        public N49ODBCConnection(string strConnection)
            : base(strConnection)
        {
        }

        

        public override DbConnection GetNewConnection()
        {
            OdbcConnection cn;
            cn = new OdbcConnection();

            return (DbConnection)cn;
        }

        public override DbCommand GetNewCommand()
        {

            OdbcCommand cmd;
            cmd = new OdbcCommand();
            // A timeout of zero means no limit, so statements wait until they finish instead of
            // failing after the provider's default timeout.
            cmd.CommandTimeout = 0;
            return (DbCommand)cmd;
        }

        public override DbCommandBuilder GetNewCommandBuilder()
        {
            OdbcCommandBuilder cmd;
            cmd = new OdbcCommandBuilder();

            return (DbCommandBuilder)cmd;
        }

        public override DbDataAdapter GetNewDataAdapter()
        {
            OdbcDataAdapter dap;

            dap = new OdbcDataAdapter();

            return (DbDataAdapter)dap;
        }



    }
}
