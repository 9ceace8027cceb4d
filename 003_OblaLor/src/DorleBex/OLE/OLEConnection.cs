/*
 * Supplies OLE DB objects (OleDbConnection, OleDbCommand, OleDbCommandBuilder, OleDbDataAdapter)
 * to N49AbstractConnection, which does all opening, querying and writing through them. Commands
 * keep the provider's default timeout. The base gives them positional '?' parameter markers
 * because they are not SqlCommand.
 */
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using DorleBex.Connections;

namespace DorleBex.OLE
{
    public class OLEConnection : N49AbstractConnection
    {
        public OLEConnection(string strConnection)
            : base(strConnection)
        {
        }

        

        public override DbConnection GetNewConnection()
        {
            OleDbConnection cn;

            cn = new OleDbConnection();

            return (DbConnection)cn;
        }

        public override DbCommand GetNewCommand()
        {

            OleDbCommand cmd;

            cmd = new OleDbCommand();


            return (DbCommand)cmd;
        }

        public override DbCommandBuilder GetNewCommandBuilder()
        {
            OleDbCommandBuilder cmd;

            cmd = new OleDbCommandBuilder();

            return (DbCommandBuilder)cmd;
        }

        public override DbDataAdapter GetNewDataAdapter()
        {
            OleDbDataAdapter dap;

            dap = new OleDbDataAdapter();

            return (DbDataAdapter)dap;
        }



    }
}
