/*
 * Opens a Pervasive ODBC connection, first using the last path segment of Location as the DSN. If
 * that fails, it retries with Server as the DSN and that segment as the database. Credentials are
 * added only when DecryptFile reports success. Table checks simply try a query.
 */
using OblaLor;
using OblaLor.ODBC;
using System;

namespace BrataVio.ConcreteConnections.AccpacConnections
{
    class PervasiveConnection : ADBConnection
    {
        public override DBConnectionType ConnectionType
        {
            get
            {
                return DBConnectionType.ODBC;
            }
        }

        public PervasiveConnection() { }

        protected override N49AbstractConnection GetNewConnection()
        {
            try
            {
                String[] strLocation = Location.Split('\\');
                // For a Location of "C:\data\SAMLTD", the DSN becomes "SAMLTD".
                String strConnection = "DSN=" + strLocation[strLocation.Length - 1] + ";MARS_Connection=yes;ConnectionTimeout=50000";
                if (DecryptFile())
                {
                    // These credentials come from this.UserId and this.Password, not from
                    // ConnectionInfo as in the other connection classes.
                    strConnection += ";UID=" + this.UserId + ";PWD=" + this.Password;
                }

                Connection = new N49ODBCConnection(strConnection);
                ((N49ODBCConnection)Connection).OpenConnectionObject();
                
            }
            catch (Exception ex)
            {
                // Any failure of the first attempt is logged and then retried. If the second
                // attempt also throws, that exception reaches the caller.
                Logger.GetInstance().LogExceptionInfo(ex);

                String[] strLocation = Location.Split('\\');
                String strConnection = "DSN=" + Server + ";Database=" + strLocation[strLocation.Length - 1] + ";MARS_Connection=yes;ConnectionTimeout=50000";
                if (DecryptFile())
                {
                    strConnection += ";UID=" + this.UserId + ";PWD=" + this.Password;
                }

                Connection = new N49ODBCConnection(strConnection);
                ((N49ODBCConnection)Connection).OpenConnectionObject();


            }
            return this.Connection;
        }

        public override bool TableExists(String strTableName)
        {
            IDataSet dSet;

            try
            {
                // Success of the query alone means the table exists. The name is placed into the
                // query as written, and any exception, whatever its cause, returns false.
                String strQuery = "SELECT Top 1 * FROM " + strTableName;
                dSet = this.OpenQuery(strQuery);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
