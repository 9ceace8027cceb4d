/*
 * Opens a SQL Server connection through ADO, using the server and location from ConnectionInfo. It
 * uses SQL logins when a user and password are known, and Windows integrated security otherwise.
 * Table checks look up the name in sysobjects.
 */
using OblaLor;
using OblaLor.ADO;
using System;
using System.Data.Odbc;
using System.Data.SqlClient;

namespace BrataVio.ConcreteConnections.AccpacConnections
{
    class MSSQLConnection : ADBConnection
    {
        public override DBConnectionType ConnectionType
        {
            get
            {
                return DBConnectionType.SQL;
            }
        }

        public MSSQLConnection()
        {
        }

        protected override N49AbstractConnection GetNewConnection()
        {
            String connect;
            // Explicit credentials only count when both the user and the password are non-empty.
            if (!String.IsNullOrEmpty(ConnectionInfo.UserID) && !String.IsNullOrEmpty(ConnectionInfo.Password))
            {
                // The builder sets UserID and Password through its properties, so characters like
                // ';' in them are escaped rather than splitting the string.
                connect = new System.Data.SqlClient.SqlConnectionStringBuilder("Server=" + this.ConnectionInfo.Server + ";Database=" + this.Location
                            + ";Trusted_Connection=False;MultipleActiveResultSets=True;") { UserID = this.ConnectionInfo.UserID, Password = this.ConnectionInfo.Password }.ConnectionString;
            }
            else
            {
                // When DecryptFile returns false, the connection falls back to integrated security
                // with a 100-second connection timeout.
                if (!DecryptFile())
                {
                    connect = "Server=" + this.ConnectionInfo.Server + ";Database=" + this.Location + ";Integrated Security=SSPI;MultipleActiveResultSets=True;"
                            + "Connection Timeout=100;";
                }
                else
                {
                    // This branch reads ConnectionInfo.UserID and Password again after DecryptFile
                    // has returned true.
                    connect = new System.Data.SqlClient.SqlConnectionStringBuilder("Server=" + this.ConnectionInfo.Server + ";Database=" + this.Location
                              + ";Trusted_Connection=False;MultipleActiveResultSets=True;") { UserID = this.ConnectionInfo.UserID, Password = this.ConnectionInfo.Password }.ConnectionString;
                }
            }
            Connection = new ADOConnection(connect);
            ((ADOConnection)Connection).OpenConnectionObject();
            return this.Connection;
        }

        public override bool TableExists(String strTableName)
        {
            IDataSet dSet;

            // This is an exact name match on sysobjects. A null name becomes empty, and quotes are
            // doubled.
            String strQuery = "SELECT * FROM sysobjects Where name = '" + (strTableName ?? String.Empty).Replace("'", "''") + "' ";
            dSet = this.OpenQuery(strQuery);
            return (dSet.RecordCount > 0);
        }
    }
}
