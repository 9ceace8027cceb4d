/*
 * Opens an ODBC connection for a Pervasive database and stores it in Connection.
 */
using BrataVio;
using BrataVio.ConcreteConnections.AccpacConnections;

namespace OblaLor.Connections.ConcreteConnections
{
    class PervasiveOdbcConnection:PervasiveConnection
    {
        protected override N49AbstractConnection GetNewConnection()
        {
            // Location is used as the DSN name, and the user id and password are always added.
            string connectionString = "DSN=" + this.Location + ";UID=" + this.UserId + ";PWD=" + this.Password;

            Connection = new ODBC.N49ODBCConnection(connectionString);
            ((ODBC.N49ODBCConnection)Connection).OpenConnectionObject();

            return Connection;
        }
    }
}
