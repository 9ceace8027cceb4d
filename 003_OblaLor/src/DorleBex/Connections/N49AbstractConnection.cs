/*
 * Provider-neutral data access core: subclasses supply only factory methods for a connection,
 * command, command builder and data adapter, and this class does the rest with the stored
 * connection string. Each operation opens its own connection through OpenConnectionObject and
 * closes it when done, except ExecuteQueryReader, which leaves closing to the reader.
 * AdjustDirectQuery writes a FieldList as a row by trying an INSERT and then an UPDATE keyed on
 * the fields marked KeyField. Both statements, like DeleteByFieldList, pass values as command
 * parameters rather than as SQL text.
 */
using System;
using System.Data.Common;

using OblaLor;
using DorleBex.ODBC;
using DorleBex.ADO;

using System.Windows.Forms;

namespace DorleBex.Connections
{
    public abstract class N49AbstractConnection
    {
        #region Member Variables

        private string m_strConnection;

        #endregion Member Variables

        #region Abstract Methods

        /// <summary>
        /// Each factory returns a new, unconfigured provider object; the base sets the connection
        /// string, connection and command text itself.
        /// </summary>
        public abstract DbConnection GetNewConnection();

        public abstract DbCommand GetNewCommand();

        public abstract DbCommandBuilder GetNewCommandBuilder();

        public abstract DbDataAdapter GetNewDataAdapter();

        /// <summary>
        /// Read by OpenConnectionObject on every open, so a change applies from the next operation
        /// on.
        /// </summary>
        public string ConnectionString
        {
            set { m_strConnection = value; }
            get { return m_strConnection; }
        }

        #endregion Abstract Methods

        #region Constructors

        public N49AbstractConnection(string strConnection)
        {
            m_strConnection = strConnection;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Ends the process with exit code 49, the same code ADBConnection uses for a refused
        /// login.
        /// </summary>
        protected void HandleFailedLogin()
        {
            MessageBox.Show("Login failed.  Windows Authentication rejected");
            System.Environment.Exit(49);
        }

        /// <summary>
        /// Creates a provider connection, applies ConnectionString and opens it. A SqlException is
        /// rethrown to the caller, which is how SQL Server login failures reach
        /// ADBConnection.Connect. Any other exception, including OdbcException and OleDbException,
        /// is shown in the ErrorManager form, and null is returned instead.
        /// </summary>
        public DbConnection OpenConnectionObject()
        {

            DbConnection _MyRetValue;
            DbConnection cn;

            try
            {


                cn = this.GetNewConnection();

                cn.ConnectionString = ConnectionString;
                cn.Open();

                _MyRetValue = cn;

            }
            catch (System.Data.SqlClient.SqlException ex)
            {

                if (ex.Message.Contains("Login failed for user"))
                {
                    throw ex;
                }

                throw ex;
            }
            catch (Exception ex)
            {
                OblaLor.ErrorHandler.ErrorManager err = new OblaLor.ErrorHandler.ErrorManager();
                err.AddError(ex);
                err.ShowForm(true);

                _MyRetValue = null;
            }
            return _MyRetValue;
        }

        public void ExecuteQuery(string qry)
        {
            DbConnection cn;
            DbCommand cmd;
            // A new connection is opened for each call and closed in the finally block, whether
            // the command succeeds or throws.
            cn = OpenConnectionObject();

            cmd = this.GetNewCommand();
            cmd.Connection = cn;

            try
            {
                cmd.CommandText = qry.ToString();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                }
            }
        }

        /// <summary>
        /// Retreive the underlying DataReader for use in stored procedure execution where no table is
        /// returned.
        /// </summary>
        /// <param name="qry">Query to execute</param>
        /// <returns>Underlying DataReader</returns>
        public DbDataReader ExecuteQueryReader(string qry)
        {
            DbConnection cn;
            DbCommand cmd;
            // The connection stays open for the returned reader and is closed when the caller
            // disposes the reader.
            cn = OpenConnectionObject();

            cmd = this.GetNewCommand();
            cmd.Connection = cn;

            try
            {
                cmd.CommandText = qry.ToString();
                return cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            }
            catch (Exception ex)
            {
                if (cn != null)
                {
                    cn.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Create a readable, but not editable dataset 
        /// </summary>
        /// <param name="qry"></param>
        /// <returns></returns>
        public IDataSet OpenQuery(Query qry)
        {
            // The data set receives this connection and does its own querying through it.
            return new N49WindowedDataSet(this, qry);
        }

        public bool AdjustDirectQuery(string strTableName, FieldList fields)
        {
            bool success = true;

            // Audit fields are adjusted on the list before either statement is built, so INSERT
            // and UPDATE send the same values.
            fields.AdjustAuditInfo();

            // INSERT is tried first, and any failure leads to the UPDATE attempt. The method
            // returns true if either statement ran without error.
            success = this.InsertIntoTable(strTableName, fields);

            if (!success)
            {
                success = this.UpdateTable(strTableName, fields);
            }

            if (!success)
            {
                // Needs at least one field, since fields[0] is read for the debug message.
                System.Diagnostics.Debug.Print("Cannot Adjust Row {" + fields[0].FieldValue.ToString() + "} in Table " + strTableName);
            }

            return success;
        }

        /// <summary>
        /// Attaches a freshly opened connection to a prepared command and closes it afterwards;
        /// exceptions still propagate to the caller.
        /// </summary>
        private void ExecuteCommand(DbCommand cmd)
        {
            DbConnection cn = OpenConnectionObject();
            cmd.Connection = cn;

            try
            {
                cmd.ExecuteNonQuery();
            }
            finally
            {
                if (cn != null)
                {
                    cn.Close();
                }
            }
        }

        private static string AddParameter(DbCommand cmd, object value)
        {
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = "@p" + cmd.Parameters.Count;
            param.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(param);
            return cmd is System.Data.SqlClient.SqlCommand ? param.ParameterName : "?";
        }

        private bool InsertIntoTable(string strTableName, FieldList fields)
        {

            bool success = true;
            string strField;
            string strValue = " VALUES(";
            string strStart;
            DbCommand cmd = this.GetNewCommand();

            strStart = "INSERT INTO " + strTableName + " (";

            foreach (Field nextField in fields)
            {
                // FieldValue is converted to text outside the try block, so a null FieldValue
                // throws out of this method instead of returning false.
                strField = nextField.FieldValue.ToString().TrimEnd();

                // A field named exactly rnum (case-sensitive) is left out of the INSERT.
                if (!nextField.FieldName.Equals("rnum"))
                {
                    if (nextField.FieldType.Equals(TypeCode.String))
                    {
                        // String values are sent with trailing whitespace removed.
                        strValue = strValue + AddParameter(cmd, strField) + ", ";
                    }
                    else
                    {
                        // A non-string field whose text is empty is inserted as 0; otherwise the
                        // original typed value is sent, not its text.
                        if (strField.Equals(string.Empty))
                        {
                            strValue = strValue + AddParameter(cmd, 0) + ", ";
                        }
                        else
                        {
                            strValue = strValue + AddParameter(cmd, nextField.FieldValue) + ", ";
                        }
                    }

                    strStart = strStart + nextField.FieldName + ", ";
                }
            }
            // TrimEnd drops the trailing ', ' left by the loop. With fields a and b the result is
            // INSERT INTO T (a, b) VALUES(@p0, @p1) for SQL Server, or the same with ? markers for
            // other providers.
            strValue = strValue.TrimEnd(", ".ToCharArray());
            strValue += ")";

            strStart = strStart.TrimEnd(", ".ToCharArray());
            strStart += ")";

            strStart += strValue;

            try
            {
                cmd.CommandText = strStart;
                this.ExecuteCommand(cmd);
            }
            catch (Exception)
            {
                // Any execution failure is reported as false and not rethrown.
                success = false;
            }

            return success;

        }

        private bool UpdateTable(string strTableName, FieldList fields)
        {

            bool success = true;
            bool whereExists = false;
            string strField;
            string strWhere;
            string strUpdate;

            DbCommand cmd = this.GetNewCommand();

            strWhere = "WHERE ";
            strUpdate = "UPDATE " + strTableName + " SET ";

            // Every field, key fields and rnum included, goes into the SET list. Its parameters
            // are added before the WHERE parameters, which keeps positional '?' markers in order.
            foreach (Field nextField in fields)
            {

                strField = nextField.FieldValue.ToString().TrimEnd();
                strUpdate = strUpdate + nextField.FieldName + " = ";

                if (nextField.FieldType.Equals(TypeCode.String))
                {
                    strUpdate = strUpdate + AddParameter(cmd, strField) + " ";
                }
                else
                {
                    // Unlike InsertIntoTable, an empty non-string value is not replaced by 0 here.
                    strUpdate = strUpdate + AddParameter(cmd, nextField.FieldValue) + " ";
                }
                strUpdate += ", ";
            }

            foreach (Field nextField in fields)
            {
                if (nextField.KeyField)
                {
                    if (whereExists)
                    {
                        strWhere += "AND ";
                    }
                    whereExists = true;

                    strField = nextField.FieldValue.ToString().TrimEnd();
                    // Several key fields are joined with AND, giving "WHERE a = @p0 AND b = @p1".
                    strWhere = strWhere + nextField.FieldName + " = ";

                    if (nextField.FieldType.Equals(TypeCode.String))
                    {
                        strWhere = strWhere + AddParameter(cmd, strField) + " ";
                    }
                    else
                    {
                        strWhere = strWhere + AddParameter(cmd, nextField.FieldValue) + " ";
                    }
                }
            }
            // Worked example: key Id = 5 and Name = 'Bob  ' give UPDATE T SET Id = @p0 , Name =
            // @p1 WHERE Id = @p2 with parameters 5, Bob, 5.
            strUpdate = strUpdate.TrimEnd(", ".ToCharArray());

            // When no field is a key field, no row can be identified and the UPDATE is not run.
            if (whereExists)
            {
                strUpdate = strUpdate + " " + strWhere;
            }
            else
            {
                return false;
            }

            try
            {
                cmd.CommandText = strUpdate;
                this.ExecuteCommand(cmd);
            }
            catch (Exception)
            {
                success = false;
            }

            return success;

        }

        /// <summary>
        /// Deletes rows that match all KeyField fields, joined with AND. Returns false without
        /// running anything when no field is a key field, and false when execution throws.
        /// </summary>
        public bool DeleteByFieldList(string strTableName, FieldList fields)
        {

            bool success = true;
            bool whereExists = false;
            string strWhere;
            string strDelete;

            DbCommand cmd = this.GetNewCommand();

            strWhere = "WHERE ";
            strDelete = "DELETE FROM " + strTableName + " ";

            foreach (Field nextField in fields)
            {
                if (nextField.KeyField)
                {
                    if (whereExists)
                    {
                        strWhere += "AND ";
                    }
                    whereExists = true;

                    strWhere = strWhere + nextField.FieldName + " = ";

                    if (nextField.FieldType.Equals(TypeCode.String))
                    {
                        // Convert.ToString turns a null value into an empty string; unlike the
                        // UPDATE path, strings are not trimmed.
                        strWhere = strWhere + AddParameter(cmd, Convert.ToString(nextField.FieldValue)) + " ";
                    }
                    else
                    {
                        strWhere = strWhere + AddParameter(cmd, nextField.FieldValue) + " ";
                    }
                }
            }
            // Only removes the space after the table name, since this statement never ends in a
            // comma.
            strDelete = strDelete.TrimEnd(", ".ToCharArray());

            // When no field is a key field, no row can be identified and the DELETE is not run.
            if (whereExists)
            {
                strDelete = strDelete + " " + strWhere;
            }
            else
            {
                return false;
            }

            try
            {
                cmd.CommandText = strDelete;
                this.ExecuteCommand(cmd);
            }
            catch (Exception)
            {
                success = false;
            }

            return success;

        }


        /// <summary>
        /// The class keeps no connection between calls, so this body is empty; ADBConnection.Close
        /// calls it.
        /// </summary>
        public void Close()
        {

        }
        #endregion Public Methods


    }
}
