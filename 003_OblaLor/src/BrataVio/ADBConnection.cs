/*
 * Wraps an inner N49AbstractConnection and a shared AConnectionInfo, and forwards query, execute,
 * close and direct table calls to the inner connection. Subclasses supply GetNewConnection,
 * TableExists and ConnectionType. Connect and ReadUserPassword call GetNewConnection in a loop,
 * and after each failure they offer a password dialog built around the same ConnectionInfo.
 * DecryptFile can fill that ConnectionInfo from an encrypted file. Connection and ConnectionInfo
 * must be set before the forwarding members and properties are used, because these dereference
 * them without checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OblaLor;
using OblaLor.Connections.ConcreteConnections;
using System.Windows.Forms;
using System.IO;

namespace BrataVio
{
    internal abstract class ADBConnection : N49Connection
    {
        /// <summary>
        /// Connect and ReadUserPassword call this once per attempt. A thrown exception counts as a
        /// failed login and starts the retry prompt, while a normal return ends the loop.
        /// </summary>
        protected abstract N49AbstractConnection GetNewConnection();
        public abstract bool TableExists(string strTableName);

        #region Constants

        private const string PERVASIVE_DB_NAME = "Pervasive ODBC Client Interface";
        private const string MSSQL_DB_NAME = "SQLOLEDB.1";

        #endregion

        #region Datamembers

        private N49AbstractConnection mConnection = null;
        private AConnectionInfo mConnectionInfo;
        protected DBConnectionType mConnectionType;
        protected OblaLor.Tools.Encryptor mEncryptor = new OblaLor.Tools.Encryptor();

        #endregion

        #region Constructor / Destructor
        
        public ADBConnection()
        {

        }

        ~ADBConnection()
        {
        }

        #endregion

        #region To Write Encrypted File

        /// <summary>
        /// Reads the connect file as two BinaryReader length-prefixed strings, user id first and
        /// password second, then decrypts each into ConnectionInfo. Returns false when the file is
        /// absent or when any step throws, and the exception is logged. If only the password step
        /// fails, ConnectionInfo already holds the new user id.
        /// </summary>
        protected bool DecryptFile()
        {
            bool result;
            try
            {
                if (File.Exists(AConnectionInfo.cCONNECTFULLPATH))
                {
                    using (FileStream fs = new FileStream(AConnectionInfo.cCONNECTFULLPATH, FileMode.Open, FileAccess.Read))
                    {
                        BinaryReader reader = new BinaryReader(fs);
                        string userid = reader.ReadString();
                        string password = reader.ReadString();

                        ConnectionInfo.UserID = mEncryptor.Decrypt(userid);
                        ConnectionInfo.Password = mEncryptor.Decrypt(password);
                        reader.Close();
                        result = true;
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                OblaLor.Logger.GetInstance().LogExceptionInfo(ex);
                result = false;
            }
            return result;
        }

        #endregion

        #region Login Failed Operations

        protected void RetryConnection(string strConnection)
        {
            // Passes an empty comment, so the password masking below has nothing to do.
            RetryConnection(strConnection, string.Empty);
        }

        protected void RetryConnection(string strConnection, Exception ex)
        {
            // A null exception is replaced so the comment still builds; it then carries the
            // default Exception message.
            if (ex == null)
            {
                ex = new Exception();
            }

            // The comment embeds the full connection string, so the string overload masks its Pwd=
            // value before showing the dialog.
            RetryConnection(strConnection, "Connection String: " + strConnection +
                "\r\nException stuff : " + ex.Message);
        }

        protected void RetryConnection(string strConnection, string strComment)
        {
            string strCommentTemp = strComment;
            try
            {
                // Masks only the first Pwd= value; it ends at the first ';' on that line, else at
                // the line end. Example: 'Server=s;Pwd=abc;Db=d\r\nException stuff : x' gives
                // start 13 and end 16, so length is 3 and the text becomes
                // 'Server=s;Pwd=***;Db=d...'.
                if (strComment.Contains("Pwd="))
                {
                    int pwdPosStart = strComment.IndexOf("Pwd=") + 4;
                    int lineEnd = strComment.IndexOf("\r\n", pwdPosStart);
                    if (lineEnd < 0) lineEnd = strComment.Length;
                    // The count argument keeps the ';' search on the current line, so a ';' after
                    // the line break is never taken as the end.
                    int pwdPosEnd = strComment.IndexOf(";", pwdPosStart, lineEnd - pwdPosStart);
                    if (pwdPosEnd < 0) pwdPosEnd = lineEnd;

                    int pwdLength = pwdPosEnd - pwdPosStart;

                    strComment = strComment.Remove(pwdPosStart, pwdPosEnd - pwdPosStart);
                    for (int ctr = 0; ctr < pwdLength; ctr++)
                    {
                        strComment = strComment.Insert(pwdPosStart, "*");
                    }
                }
            }
            catch
            {
                // Any failure while masking, such as a null comment, falls back to the comment as
                // it was passed in.
                strComment = strCommentTemp;
            }
            // The dialog receives the shared ConnectionInfo and the connect file path. When it
            // reports false, the process ends with exit code 49, so callers only continue after
            // the dialog succeeded.
            frmPasswordInput frmPwdInput = new frmPasswordInput(ConnectionInfo, strComment, AConnectionInfo.cCONNECTFULLPATH);
            frmPwdInput.ShowDialog();
            if (!frmPwdInput.ReturnValue)
            {
                MessageBox.Show("Login failed.");
                System.Environment.Exit(49);
            }
            frmPwdInput = null;
        }

        #endregion

        #region Database Connection Operations

        #region Connect

        /// <summary>
        /// Repeats GetNewConnection until it returns without throwing. After a failure, Yes shows
        /// the password dialog and loops again, and No shows a message and returns false. Because
        /// the dialog can end the process, a false result comes only from choosing No.
        /// </summary>
        public bool Connect()
        {
            bool bRetval = false;
            bool bRetry = false;

            while (!bRetval)
            {
                try
                {
                    GetNewConnection();
                    bRetval = true;
                }
                catch (Exception ex)
                {
                    bRetry = (MessageBox.Show("Connection Failed. Would you like to try another account id and password?",
                                                   "Error.",
                                                   MessageBoxButtons.YesNo) == DialogResult.Yes) ? true : false;
                    if (bRetry)
                    {
                        // While Connection is still null, the comment shows an empty connection
                        // string followed by the exception message.
                        RetryConnection(Connection != null ? Connection.ConnectionString : string.Empty, ex);
                    }
                    else
                    {
                        MessageBox.Show("Login failed.");
                        break;
                    }
                }
            }
            return bRetval;

        }

        #endregion

        #region Open Database 

        #region Open Query
        public OblaLor.IDataSet OpenQuery(string strTableName, Query qry)
        {
            OblaLor.IDataSet dataSet = mConnection.OpenQuery(strTableName, qry);
            dataSet.MoveFirst();
            return dataSet;
        }

        public OblaLor.IDataSet OpenQuery(Query qry)
        {
            // An empty table name is replaced by N49DEFAULT on the caller's own Query object, so
            // the change remains after the call. A null TableName throws here.
            if (qry.TableName.Equals(string.Empty))
            {
                qry.TableName = "N49DEFAULT";
            }
            OblaLor.IDataSet dataSet = mConnection.OpenQuery(qry.TableName, qry);
            dataSet.MoveFirst();
            return dataSet;
        }

        #endregion
        
        #region Open Query No Constraint
        
        /// <summary>
        /// Unlike the Query-only overload, this returns the set without calling MoveFirst.
        /// </summary>
        public OblaLor.IDataSet OpenQueryNoConstraint(string strTableName, Query qry)
        {
            return mConnection.OpenQueryNoConstraint(strTableName, qry);
        }

        public OblaLor.IDataSet OpenQueryNoConstraint(Query qry)
        {
            if (qry.TableName.Equals(string.Empty))
            {
                qry.TableName = "N49DEFAULT";
            }
            OblaLor.IDataSet dataSet = mConnection.OpenQueryNoConstraint(qry.TableName, qry);
            dataSet.MoveFirst();
            return dataSet;
        }

        #endregion

        #region Open Query Read Only

        public OblaLor.IReader OpenQueryReadOnly(Query qry)
        {
            OblaLor.IReader reader = mConnection.OpenQueryReadOnly(qry);
            return reader;
        }

        #endregion

        #endregion

        #region Execute Query

        public void ExecuteQuery(Query qry)
        {
            mConnection.ExecuteQuery(qry);
        }

        #endregion

        #region Close

        public void Close()
        {
            mConnection.Close();
        }

        #endregion

        #endregion

        #region Properties

        public OblaLor.Connections.ConcreteConnections.AConnectionInfo ConnectionInfo
        {
            get { return mConnectionInfo; }
            set { mConnectionInfo = value; }
        }

        public N49AbstractConnection Connection
        {
            get { return mConnection; }
            set { mConnection = value; }
        }

        public string ConnectionString
        {
            get { return mConnection.ConnectionString; }
        }

        public abstract DBConnectionType ConnectionType
        {
            get;
        }

        public DatabaseType DBType
        {
            get { return mConnectionInfo.DBType; }
        }

        public string DBName
        {
            get { return mConnectionInfo.DBName; }
        }

        public string Location
        {
            get { return mConnectionInfo.Location; }
        }

        public string Server
        {
            get { return mConnectionInfo.Server; }
        }

        public string UserId
        {
            get { return mConnectionInfo.UserID; }
        }

        public string Password
        {
            get { return mConnectionInfo.Password; }
        }

        #endregion

        /// <summary>
        /// Shows the password dialog before the first attempt and then acts like Connect. The
        /// difference is that choosing No ends the process with exit code 49, so a normal return
        /// means GetNewConnection succeeded.
        /// </summary>
        public void ReadUserPassword(string strComment)
        {
            bool bRetval = false;
            while (!bRetval)
            {
                // Each pass shows the dialog here, so after a failure answered Yes the user sees
                // it twice: first with the exception text, then with strComment.
                RetryConnection(Connection != null ? Connection.ConnectionString : string.Empty, strComment);
                try
                {
                    GetNewConnection();
                    bRetval = true;
                }
                catch (Exception ex)
                {
                    bool bRetry = (MessageBox.Show("Connection Failed. Would you like to try another account id and password?",
                                                   "Error.",
                                                   MessageBoxButtons.YesNo) == DialogResult.Yes) ? true : false;
                    if (bRetry)
                    {
                        RetryConnection(Connection != null ? Connection.ConnectionString : string.Empty, ex);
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

        public bool AdjustDirectQuery(string tableName, OblaLor.FieldList fldLst)
        {
            return Connection.AdjustDirectQuery(tableName, fldLst);
        }

        public bool Exists(string tableName, OblaLor.FieldList fldLst)
        {
            return Connection.Exists(tableName, fldLst);
        }

        public bool InsertDirectQuery(string tableName, OblaLor.FieldList fldLst)
        {
            return Connection.InsertIntoTable(tableName, fldLst);
        }

        public bool UpdateDirectQuery(string tableName, OblaLor.FieldList fldLst)
        {
            return Connection.UpdateTable(tableName, fldLst);
        }
    }
}
