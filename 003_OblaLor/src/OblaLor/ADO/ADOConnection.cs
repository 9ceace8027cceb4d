/*
 * Gives a SQL Server connection built from a connection string. Data sets and read-only readers
 * use one shared SqlConnection, while plain statements each open and close a connection of their
 * own. OpenConnectionObject creates and opens the shared connection when it is first needed and
 * retries on timeouts. OpenQueryReadOnly hands that open connection to the reader it returns, and
 * Close shuts it.
 */
using System;
using BrataVio;
using System.Data.SqlClient;
using System.Data;
using OblaLor;
using System.Windows.Forms;
using OblaLor.Properties;

namespace OblaLor.ADO
{
    public class ADOConnection : N49AbstractConnection
    {
        /// <summary>
        /// Shared connection, created on first use by OpenConnectionObject and handed to each
        /// reader; Close sets it back to null only when it was open.
        /// </summary>
        private SqlConnection m_con;
        /// <summary>
        /// Command of the latest call; each call replaces it and sets it to null in its finally
        /// block, so it holds nothing between calls.
        /// </summary>
        private SqlCommand m_command;
        private const int ATTEMPTS_MAX = 5;

        /// <summary>
        /// Counts consecutive timeout retries; reset to 0 after a successful open or when the user
        /// chooses to try again.
        /// </summary>
        private int iConnectionAttempts=0;

        public ADOConnection(string strConnection)
            : base(strConnection)
        {
        }


        /// <summary>
        /// Returns the shared connection and opens it only when its state is Closed, so an open
        /// connection is reused as is. A timeout retries recursively up to ATTEMPTS_MAX times:
        /// starting from 0, five failed retries (six opens in all) lead to a Yes/No prompt, where
        /// Yes resets the count and starts another round and No rethrows. Other invalid-operation
        /// and SQL errors are rethrown; any other exception goes to Entity.HandleErrors and null is
        /// returned.
        /// </summary>
        public SqlConnection OpenConnectionObject()
        {
            try
            {
                if (m_con == null)
                {
                    m_con = new SqlConnection();
                }

                if (m_con.State == ConnectionState.Closed)
                {
                    // The connection string is copied at each open, so the current
                    // ConnectionString is used whenever the connection is reopened.
                    m_con.ConnectionString = this.ConnectionString;
                    m_con.Open();
                }

                iConnectionAttempts = 0;
                return m_con;
            }
            catch (System.InvalidOperationException Ex)
            {
                // Timeouts are recognised only by this text in the exception message.
                if (Ex.Message.Contains("Timeout expired."))
                {
                    if (iConnectionAttempts < ATTEMPTS_MAX)
                    {
                        iConnectionAttempts++;
                        return OpenConnectionObject();
                    }
                    else
                    {
                        string ERROR_MESSAGE = Resources.cERROR_DB_TIMEOUT;
                        if (MessageBox.Show(ERROR_MESSAGE, "Database Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            iConnectionAttempts = 0;
                            return OpenConnectionObject();
                        }
                        throw Ex;
                    }
                }
                throw Ex;
            }
            catch (SqlException Ex)
            {
                if (Ex.Message.Contains("Login failed for user"))
                {
                    throw Ex;
                }
                throw Ex;
            }
            catch (Exception Ex)
            {
                Entity.HandleErrors(Ex);
                return null;
            }
        }

        /// <summary>
        /// Runs a statement with no result set on a connection of its own, closed afterwards, so a
        /// reader on the shared connection stays open.
        /// </summary>
        public override void ExecuteQuery(Query qry)
        {
            // Opened outside the try, so an open failure propagates before m_command is touched;
            // the finally block closes the connection after both success and failure.
            SqlConnection con = new SqlConnection(this.ConnectionString);
            con.Open();

            m_command = new SqlCommand();
            m_command.Connection = con;            
            
            try
            {
                // The statement text is the Query's string form.
                m_command.CommandText = qry.ToString();
                m_command.ExecuteNonQuery();

            }//try
            catch (Exception Ex)
            {
                throw Ex;
            }
            finally
            {
                m_command = null;
                con.Close();
                con = null;
            }

        }

        public override IDataSet OpenQuery(string strTableName, Query qry)
        {
            return new ADODataSet(this, strTableName, qry);
        }

        public override IDataSet OpenQueryNoConstraint(string strTableName, Query qry)
        {
            // Same as OpenQuery except for the false flag passed to ADODataSet.
            return new ADODataSet(this, strTableName, qry,false);
        }

        public override IReader OpenQueryReadOnly(Query qry)
        {
            SqlConnection con = OpenConnectionObject();

            m_command = new SqlCommand();
            m_command.Connection = con;     
            
            try
            {
                m_command.CommandText = qry.ToString();

                // The reader is built on the shared connection m_con, which this method leaves
                // open.
                return new ADODataReader(m_command.ExecuteReader(), this.m_con);
            }
            catch (Exception Ex)
            {
                // Logged before rethrowing, so failures reach the log as well as the caller.
                log.LogStackInfo(Ex);
                throw Ex;
            }
            finally
            {
                m_command = null;
            }
        }

        /// <summary>
        /// Only an open connection is closed and released; a null or already closed one is left as
        /// it is.
        /// </summary>
        public override void Close()
        {
            if (m_con != null)
            {
                if (m_con.State != ConnectionState.Closed)
                {
                    m_con.Close();
                    m_con = null;
                }
            }
        }
    }
}
