/*
 * Wraps one database login for a chosen back end. Subclasses build a provider connection in
 * GetNewConnection, and this base keeps it in Connection and forwards queries and writes to it.
 * Connect and ReadUserPassword loop on GetNewConnection; after each failure they ask through
 * message boxes whether to enter another account, and a No answer or a refused password dialog
 * ends the process with exit code 49. Credentials come from an encrypted file that DecryptFile
 * reads into ConnectionInfo. ConnectionInfo must be assigned before connecting, because the
 * subclasses read Server, Location and the credentials from it.
 */
using System;
using System.Windows.Forms;
using OblaLor;
using System.IO;
using DorleBex;
using DorleBex.Connections;
using DorleBex.Connections.ConcreteConnections;
using DorleBex.ODBC;

using OblaLor.Tools;
using BrataVio;
using OblaLor.Connections;
using OblaLor.Connections.ConcreteConnections;
using DorleBex.ADO;
using DorleBex.OLE;

namespace DorleBex.Connections
{
    /// <summary>
    /// Concrete subclasses differ only in how GetNewConnection forms its connection string and how
    /// TableExists probes for a table.
    /// </summary>
    abstract class ADBConnection : BrataVio.N49Connection
    {
        #region Constants

        private const string PERVASIVE_DB_NAME = "Pervasive ODBC Client Interface";
        private const string MSSQL_DB_NAME = "SQLOLEDB.1";

        #endregion Constants

        #region Members

        /// <summary>
        /// Set by each GetNewConnection; the forwarding methods below dereference it, so they need
        /// a successful connect first.
        /// </summary>
        private N49AbstractConnection mConnection;
        private AConnectionInfo mConnectionInfo;
        /// <summary>
        /// Used by DecryptFile to turn the stored strings back into a plain user ID and password.
        /// </summary>
        protected Encryptor mEncryptor = new Encryptor();

        /// <summary>
        /// The shown subclasses all report DBConnectionType.SQL.
        /// </summary>
        public abstract DBConnectionType ConnectionType { get; }
        #endregion Members

        #region Accessors

        public AConnectionInfo ConnectionInfo
        {
            get { return this.mConnectionInfo; }
            set { this.mConnectionInfo = value; }
        }

        public N49AbstractConnection Connection
        {
            get { return this.mConnection; }
            set { this.mConnection = value; }
        }

        #endregion Accessors

        #region Methods

        public ADBConnection()
        {
        }

        #region Abstract Methods

        /// <summary>
        /// Builds the provider connection and assigns Connection; an exception thrown here is what
        /// Connect and ReadUserPassword treat as a failed login.
        /// </summary>
        protected abstract N49AbstractConnection GetNewConnection();

        /// <summary>
        /// Each subclass answers with its own catalog query or probe.
        /// </summary>
        public abstract bool TableExists(string strTableName);
        #endregion Abstract Methods

        #region User Authentication

        /// <summary>
        /// Reads two BinaryReader strings, user ID then password, from the file at
        /// AConnectionInfo.cCONNECTFULLPATH and stores their decrypted values in ConnectionInfo.
        /// Returns false when the file is missing, or when reading, decrypting or assigning throws
        /// (including a null ConnectionInfo); subclasses take false as the cue to use Windows
        /// login. The file is read again on every call, so each connection attempt uses whatever
        /// the file holds at that moment.
        /// </summary>
        protected bool DecryptFile()
        {
                try
                {
                    if (File.Exists(AConnectionInfo.cCONNECTFULLPATH))
                    {
                        using (FileStream fs = new FileStream(AConnectionInfo.cCONNECTFULLPATH,
                            FileMode.Open, FileAccess.ReadWrite))
                        {
                            BinaryReader br = new BinaryReader(fs);

                            string varUserId = br.ReadString();
                            string varPassword = br.ReadString();

                            // Decrypt User and Pass
                            this.ConnectionInfo.UserID = this.mEncryptor.Decrypt(varUserId);
                            this.ConnectionInfo.Password = this.mEncryptor.Decrypt(varPassword);
                            br.Close();
                            return true;
                        }
                    }
                    else
                    {
                        // Use windows Login
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
        }

        /// <summary>
        /// Shows the password dialog with no comment text.
        /// </summary>
        protected void RetryConnection(string strConnection)
        {
            this.RetryConnection(strConnection, string.Empty);
        }
        protected void RetryConnection(string strConnection, Exception ex)
        {
            // Null is replaced by a blank Exception so the Message read below never dereferences
            // null.
            if (ex == null)
            {
                ex = new Exception();
            }
            // The dialog's comment carries the connection string and the exception message on two
            // lines.
            this.RetryConnection(strConnection, "Connection String: " + strConnection + "\r\nException stuff : " + ex.Message);
        }
        protected void RetryConnection(string strConnection, string strComment)
        {
            // The dialog receives the live ConnectionInfo and the credentials file path. A false
            // ReturnValue shows a message and exits with code 49, so callers only continue after a
            // positive result.
            frmPasswordInput pwd = new frmPasswordInput(this.ConnectionInfo, strComment, AConnectionInfo.cCONNECTFULLPATH);
            pwd.ShowDialog();
            if (!pwd.ReturnValue)
            {
                MessageBox.Show("Login failed.");
                System.Environment.Exit(49);
            }

            pwd = null;



        }

        /// <summary>
        /// Calls GetNewConnection until it succeeds. On each failure it asks Yes/No: Yes shows the
        /// password dialog with the error and loops, No exits with code 49. Because every failure
        /// either loops or exits, this method can only return true.
        /// </summary>
        public bool Connect()
        {
            bool success = false;
            while (!success)
            {
                try
                {
                    this.GetNewConnection();
                    success = true;
                }
                catch (Exception ex)
                {
                    bool bRet = (MessageBox.Show("Connection Failed. Would you like to try another account id and password?", "Error.", MessageBoxButtons.YesNo) == DialogResult.Yes);
                    if (bRet)
                    {
                        // Connection may still be null when the first attempt failed before
                        // assigning it, so an empty string is passed instead.
                        this.RetryConnection(Connection != null ? Connection.ConnectionString : string.Empty, ex);

                    }
                    else
                    {
                        MessageBox.Show("Login failed.");
                        System.Environment.Exit(49);
                    }
                }
            }
            return success;
        }
        #endregion User Authentication

        #endregion Methods

        #region Database Independence






        #region IDBCOnnectionInterface Members





        /// <summary>
        /// Forwards to the provider connection built by GetNewConnection.
        /// </summary>
        public IDataSet OpenQuery(Query qry)
        {
            return mConnection.OpenQuery(qry);
        }

        #endregion


        #region IDBCOnnectionInterface Members

        public void ExecuteQuery(string qry)
        {
            this.mConnection.ExecuteQuery(qry);
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public bool AdjustDirectQuery(string strTableName, FieldList fields)
        {
            return this.mConnection.AdjustDirectQuery(strTableName, fields);
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public void Close()
        {
            this.mConnection.Close();
        }

        #endregion

        #endregion

        
        #region IDBCOnnectionInterface Members


        /// <summary>
        /// These descriptive properties read from ConnectionInfo on every access, so they follow
        /// later edits to it.
        /// </summary>
        public BrataVio.DatabaseType DBType
        {
            get
            {
                return this.ConnectionInfo.DBType;
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public string DBName
        {
            get
            {
                return this.ConnectionInfo.DBName;
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public string Location
        {
            get
            {
                return this.ConnectionInfo.Location;
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public string Server
        {
            get
            {
                return this.ConnectionInfo.Server;
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public string UserId
        {
            get
            {
                return this.ConnectionInfo.UserID;
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public string Password
        {
            get
            {
                return this.ConnectionInfo.Password;
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members

        /// <summary>
        /// Unlike Connect, this shows the password dialog with strComment before each attempt, so
        /// the user is prompted even when the stored credentials would work. Failures then follow
        /// the same Yes/No and exit path as Connect.
        /// </summary>
        public void ReadUserPassword(string strComment)
        {
            bool success = false;
            while (!success)
            {
                this.RetryConnection(Connection != null ? Connection.ConnectionString : string.Empty, strComment);

                try
                {
                    this.GetNewConnection();
                    success = true;
                }
                catch (Exception ex)
                {
                    bool bRet = (MessageBox.Show("Connection Failed. Would you like to try another account id and password?", "Error.", MessageBoxButtons.YesNo) == DialogResult.Yes);
                    if (bRet)
                    {
                        this.RetryConnection(Connection != null ? Connection.ConnectionString : string.Empty, ex);
                        
                    }
                    else
                    {
                        MessageBox.Show("Login failed.");
                        System.Environment.Exit(49);
                    }
                }
            }
            
        }

        public void ReadUserPassword()
        {
            ReadUserPassword(string.Empty);
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public string ConnectionString
        {
            get {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion

        #region IDBCOnnectionInterface Members


        /// <summary>
        /// Sends the query's ToString text, the same path as ExecuteQuery(string).
        /// </summary>
        public void ExecuteQuery(Query qry)
        {
            this.mConnection.ExecuteQuery(qry.ToString());
        }

        #endregion

        #region IDBCOnnectionInterface Members

        /// <summary>
        /// Create an editable dataset 
        /// </summary>
        /// <param name="strQuery"></param>
        /// <returns></returns>
        public IDataSet OpenQuery(string strQuery)
        {
            // Wraps raw SQL in a Query so it takes the same windowed data set path as
            // OpenQuery(Query).
            Query qry = new Query(strQuery);
            return this.OpenQuery(qry);
        }

        #endregion

        #region IDBCOnnectionInterface Members

        public IDataSet OpenQuery(string strTableName, Query qry)
        {
            // Sets TableName on the caller's own Query object, so the change is still visible to
            // the caller after return.
            qry.TableName = strTableName;

            IDataSet _MyRetValue;

            _MyRetValue = this.OpenQuery(qry);
            return _MyRetValue;
        }

        #endregion

        #region IDBCOnnectionInterface Members


        public IDataSet OpenQueryNoConstraint(Query qry)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        #endregion

        #region IDBCOnnectionInterface Members


        public IDataSet OpenQueryNoConstraint(string strTableName, Query qry)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        #endregion

        #region IDBCOnnectionInterface Members


        public IReader OpenQueryReadOnly(Query qry)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        #endregion

        #region IDBCOnnectionInterface Members


        public bool Exists(string tableName, FieldList fldLst)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        #endregion

        #region IDBCOnnectionInterface Members


        public bool InsertDirectQuery(string tableName, FieldList fldLst)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        #endregion

        #region IDBCOnnectionInterface Members


        public bool UpdateDirectQuery(string tableName, FieldList fldLst)
        {
            throw new Exception ("The method or operation is not implemented.");
        }

        #endregion
    }
}
