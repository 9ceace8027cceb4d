/*
 * Builds an ODBC connection string for a SQL Server data source from the DSN name, a database name
 * taken from Location and, when DecryptFile succeeds, a user id and password, then opens the
 * connection.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using BrataVio.ConcreteConnections.AccpacConnections;
using System.Windows.Forms;
using BrataVio;

namespace OblaLor.Connections.ConcreteConnections
{
    internal class MSSQLODBCConnection:MSSQLConnection 
    {
        public override DBConnectionType ConnectionType
        {
            get
            {
                return DBConnectionType.ODBC;
            }
        }

        protected override N49AbstractConnection GetNewConnection()
        {
            // Only the part after the last backslash is the database: "SRV1\DB1" gives "DB1", and
            // a Location with no backslash is used whole.
            string[] database = Location.Split("\\".ToCharArray());
            string connectionString =
                "DSN=" + this.ConnectionInfo.DSNName + ";Database=" + database[database.Length - 1] + ";MARS_Connection=yes;"; //added MARS_Connection=yes for ADO Recordsets

            // Credentials are added only when DecryptFile returns true; otherwise the string
            // carries only the DSN, database and MARS settings.
            if (DecryptFile())
            {
                connectionString += ";UID=" + UserId + ";PWD=" + Password;
            }

            Connection = new ODBC.N49ODBCConnection(connectionString);
            ((ODBC.N49ODBCConnection)Connection).OpenConnectionObject();
            return Connection;
        }

    }
}
