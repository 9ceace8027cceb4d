/*
 * Opens a Pervasive database over ODBC. The first attempt uses the last backslash-separated part
 * of Location as the DSN. If building that connection throws, it retries with Server as the DSN
 * and that same part as the database. Stored credentials from DecryptFile are appended to either
 * string when present. TableExists probes by selecting from the table and treats any error as
 * absence.
 */
using System;
using OblaLor;
using DorleBex.OLE;
using DorleBex.ODBC;
using BrataVio;
using OblaLor.Connections.ConcreteConnections;

namespace DorleBex.Connections.ConcreteConnections
{
    class PervasiveConnection : ADBConnection
    {
        #region Properties

        public override DBConnectionType ConnectionType
        {
            get { return DBConnectionType.SQL; }
        }

        #endregion Properties

        #region Constructors

        public PervasiveConnection()
            : base()
        {

        }

        #endregion Constructors

        #region Abstract Methods Implementation

        protected override N49AbstractConnection GetNewConnection()
        {
                try
                {
                    // For a Location of C:\Data\Acct, the first attempt uses DSN=Acct.
                    string[] split = this.Location.Split("\\".ToCharArray());
                    string strConn = "DSN=" + split[split.Length - 1] +";MARS_Connection=yes;";

                    if (this.DecryptFile())
                    {
                        strConn += ";UID=" + UserId + ";PWD=" + Password;
                    }

                    this.Connection = new N49ODBCConnection(strConn);
                    ((N49ODBCConnection)Connection).OpenConnectionObject();
                }
                catch
                {

                    // The fallback turns the same Location into DSN=<Server>;Database=Acct. An
                    // exception from this second attempt is not caught here.
                    string[] split = this.Location.Split("\\".ToCharArray());
                    string strConn = "DSN=" + this.Server + ";Database=" + split[split.Length - 1] + ";MARS_Connection=yes;" ;


                    if (this.DecryptFile())
                    {
                        strConn += ";UID=" + UserId + ";PWD=" + Password;
                    }

                    this.Connection = new N49ODBCConnection(strConn);
                    ((N49ODBCConnection)Connection).OpenConnectionObject();
                }
            return Connection;
        }

        public override bool TableExists(string strTableName)
        {

            try
            {
                IDataSet ds;

                // Selects at most one row; only whether the query runs decides the answer, and the
                // returned rows are not inspected.
                string strQry =
                    "SELECT Top 1 * " +
                    "FROM " + strTableName;



                ds = this.OpenQuery(strQry);

            }
            catch (Exception ex)
            {
                // Any failure, such as an unknown table, yields false.
                return false;
            }
            return true;
        }
        #endregion Abstract Methods Implementation
    }
}
