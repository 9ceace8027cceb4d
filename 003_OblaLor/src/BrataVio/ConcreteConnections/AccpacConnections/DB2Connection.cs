/*
 * Builds an ODBC connection to DB2 from the location used as the DSN, plus the user, password and
 * server taken from ConnectionInfo. Table checks query the DB2 catalog.
 */
using OblaLor;
using OblaLor.ODBC;
using ODBCMngr;
using System;

namespace BrataVio.ConcreteConnections.AccpacConnections
{
    class DB2Connection : ADBConnection
    {

        public DB2Connection()
        {
        }

        protected override N49AbstractConnection GetNewConnection()
        {
            // Location is the DSN name and Server is passed as DBQ. Nothing opens the connection
            // here.
            Connection = new N49ODBCConnection("DSN=" + this.Location + ";UID=" + this.ConnectionInfo.UserID + ";PWD=" + this.ConnectionInfo.Password + ";DBQ=" + this.ConnectionInfo.Server);
            return Connection;
        }

        public override bool TableExists(String strTableName)
        {
            IDataSet dSet;

            // Matches names case-insensitively with UPPER on both sides. A null name becomes an
            // empty one, and single quotes are doubled.
            String strQuery = "SELECT * FROM SYSIBM.SYSTABLES Where UPPER(NAME) = UPPER('" + (strTableName ?? String.Empty).Replace("'", "''") + "') ";
            dSet = this.OpenQuery(strQuery);
            return (dSet.RecordCount > 0);
        }

        public override DBConnectionType ConnectionType
        {
            get
            {
                return DBConnectionType.ODBC;
            }
        }
    }
}
