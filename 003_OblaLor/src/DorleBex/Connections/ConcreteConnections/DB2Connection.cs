/*
 * Connects to DB2 through an ODBC data source named by Location, with Server passed as DBQ. The
 * user ID and password are taken from ConnectionInfo as they stand; unlike the other subclasses,
 * this one does not call DecryptFile. TableExists checks the SYSIBM.SYSTABLES catalog.
 */
using System;
using OblaLor;
using DorleBex.OLE;
using DorleBex.ODBC;
using BrataVio;
using OblaLor.Connections.ConcreteConnections;

namespace DorleBex.Connections.ConcreteConnections

{
    class DB2Connection : ADBConnection
    {
        #region Properties

        public override DBConnectionType ConnectionType
        {
            get { return DBConnectionType.SQL; }
        }

        #endregion Properties

        #region Constructors

        public DB2Connection()
            : base()
        {

        }

        #endregion Constructors

        #region Abstract Methods Implementation

        protected override N49AbstractConnection GetNewConnection()
        {
            this.Connection = new N49ODBCConnection(
                "DSN=" + this.Location +
                ";UID=" + this.ConnectionInfo.UserID +
                ";PWD=" + this.ConnectionInfo.Password + 
                ";DBQ=" + this.ConnectionInfo.Server);

            return Connection;
        }

        public override bool TableExists(string strTableName)
        {
            IDataSet ds;

            // The name comparison is case-insensitive on both sides. A null name becomes empty and
            // single quotes are doubled, so O'Hara is matched as 'O''Hara'.
            string strQry =
                "SELECT * " +
                "FROM SYSIBM.SYSTABLES Where UPPER(NAME) = UPPER('" + (strTableName ?? string.Empty).Replace("'", "''") + "') ";

            ds = this.OpenQuery(strQry);

            // Any catalog row at all means the table exists.
            return ds.RecordCount > 0;
        }
        #endregion Abstract Methods Implementation
    }
}
