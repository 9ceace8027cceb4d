/*
 * Connects to SQL Server through SqlClient, using Location as the database name. It uses a SQL
 * login when DecryptFile finds stored credentials and Windows integrated security otherwise. The
 * new ADOConnection is opened once right away, so a SqlException from a bad login reaches
 * ADBConnection's retry loop. TableExists looks the name up in sysobjects.
 */
using System;

using DorleBex.ODBC;

using OblaLor;

using DorleBex.ADO;

using OblaLor.Connections.ConcreteConnections;
using DorleBex.OLE;

namespace DorleBex.Connections.ConcreteConnections
{
    class MSSQLConnection : ADBConnection
    {
        #region Properties

        public override BrataVio.DBConnectionType ConnectionType
        {
            get { return BrataVio.DBConnectionType.SQL; }
        }

        #endregion Properties

        #region Constructors

        public MSSQLConnection()
            : base()
        {

        }

        #endregion Constructors

        #region Abstract Methods Implementation

        protected override N49AbstractConnection GetNewConnection()
        {
            string strConn;
            if (this.DecryptFile())
            {
                // Login Using User and Password Credentials
                strConn = new System.Data.SqlClient.SqlConnectionStringBuilder(
                "Server=" + ConnectionInfo.Server +
                ";Database=" + Location +
                ";Trusted_Connection=False;MultipleActiveResultSets=True;Connection Timeout=10000;")
                { UserID = ConnectionInfo.UserID, Password = ConnectionInfo.Password }.ConnectionString;



            }
            else
            {
                // Login Using Windows Integrated Security
                strConn =
                "Server=" + ConnectionInfo.Server +
                ";Database=" + Location +
                ";Integrated Security=SSPI;MultipleActiveResultSets=True;Connection Timeout=10000;";
            }
            this.Connection = new ADOConnection(strConn);

            ((ADOConnection)Connection).OpenConnectionObject();
            return Connection;
        }

        public override bool TableExists(string strTableName)
        {
            IDataSet ds;

            string strQry =
                "SELECT * " +
                "FROM sysobjects Where name = '" + (strTableName ?? string.Empty).Replace("'", "''") + "' ";

            ds = this.OpenQuery(strQry);

            return ds.RecordCount > 0;
        }
        #endregion Abstract Methods Implementation
    }
}
