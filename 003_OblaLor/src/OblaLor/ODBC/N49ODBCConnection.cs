/*
 * Exposes an ODBC data source through N49AbstractConnection. It hands out OdbcConnection objects,
 * runs commands that return no rows, builds N49OdbcDataSet objects for editable results, and wraps
 * data readers in N49ODBCDataReader. The first call to OpenConnectionObject creates and opens the
 * cached m_con; after that, every call opens and returns a separate new connection, which the
 * caller is responsible for closing. A timeout while opening is retried automatically up to
 * ATTEMPTS_MAX times, after which the user is asked whether to keep trying.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.Odbc;
using System.Windows.Forms.Design;
using BrataVio;
using OblaLor.Properties;

namespace OblaLor.ODBC
{   
   /// <summary>
   /// Summary description for N49OdbcConnection.
   /// </summary>
   public class N49ODBCConnection : N49AbstractConnection
   {
      #region Private Members --------------------
      /// <summary>
      /// Counts automatic retries over the object's whole life and is reset only when the user
      /// picks Yes. A successful open does not reset it, so once five timeouts have happened, the
      /// next one goes straight to the prompt.
      /// </summary>
      private int iConnectionAttempts = 0;
      private const int ATTEMPTS_MAX = 5;

      private OdbcCommand m_command;
      private OdbcConnection m_con;
      #endregion --------------------

      #region Constructor --------------------
      /// <summary>
      /// Default Constructor.
      /// Creates a Connection Object to the Accpac Database <c>just once</c>.
      /// </summary>
      /// <param name="strConnection">the connection string for the Accpac database.</param>            
      public N49ODBCConnection(string strConnection)
         : base(strConnection)
      {
      }

      #endregion --------------------

      #region public methods

      public OdbcConnection OpenConnectionObject()
      {
         try
         {
            // Once m_con exists, every call opens a fresh connection from the same connection
            // string instead of reusing it.
            if (m_con != null)
            {
               OdbcConnection dbNew = new OdbcConnection();
               dbNew.ConnectionString = this.ConnectionString;
               dbNew.Open();
               return dbNew;
            }

            if (m_con == null)
            {
               m_con = new OdbcConnection();
            }

            // m_con was only just created at this point, so it is always Closed here and gets
            // opened.
            if (m_con.State == ConnectionState.Closed)
            {
               m_con.ConnectionString = this.ConnectionString;
               m_con.Open();
            }

            return m_con;
         }
         catch (System.InvalidOperationException expSqlTimeout)
         {
            // Only an InvalidOperationException whose message contains "Timeout expired." is
            // retried. With ATTEMPTS_MAX = 5, counts 0 to 4 each retry recursively, and at a count
            // of 5 the prompt is shown.
            if (expSqlTimeout.Message.Contains("Timeout expired."))
            {
               if (iConnectionAttempts < ATTEMPTS_MAX)
               {
                  iConnectionAttempts++;
                  return OpenConnectionObject();
               }
               else
               {
                  string strErr = Resources.cERROR_DB_TIMEOUT;

                  DialogResult resRetryConnectionAttempts = MessageBox.Show(
                     strErr,
                     "Database Error",
                     MessageBoxButtons.YesNo);

                  if (resRetryConnectionAttempts == DialogResult.Yes)
                  {
                     // Resetting the counter grants another five automatic retries before the next
                     // prompt.
                     iConnectionAttempts = 0;

                     return OpenConnectionObject();
                  }
                  else
                  {
                     throw expSqlTimeout;
                  }
               }
            }
            else
            {
               throw expSqlTimeout;
            }
         }
         catch (System.Data.Odbc.OdbcException exp)
         {
            // Every OdbcException is logged and then rethrown, whatever its message.
            Logger.GetInstance().LogExceptionInfo(exp);

            if (exp.Message.Contains("Login failed for user"))
               throw exp;

            throw exp;
         }
      }
      //--------------------
      /// <summary>
      /// Executes a non-data query.
      /// </summary>
      /// <param name="qry">the query object to execute</param>
      public override void ExecuteQuery(Query qry)
      {
         // Whatever connection OpenConnectionObject returns is closed in the finally block,
         // including m_con when m_con is the one returned.
         OdbcConnection connection = OpenConnectionObject();
         m_command = new OdbcCommand();
         m_command.Connection = connection;
         // A CommandTimeout of 0 means ADO.NET waits for the command without a limit.
         m_command.CommandTimeout = 0; /* Indefinite time */

         try
         {
            m_command.CommandText = qry.ToString();
            m_command.ExecuteNonQuery();
         }
         catch (Exception exp)
         {
            log.LogExceptionInfo(exp);
            throw exp;
         }
         finally
         {
            m_command = null;
            connection.Close();
            connection = null;
         }
      }
      //--------------------
      /// <summary>
      /// Open a Database Query
      /// </summary>
      /// <param name="qry">the SQL query to execute</param>
      /// <remarks>
      /// This API should really only execute SELECT queries.  Execute ExecuteQuery to execute queries 
      /// that do not return data.
      /// </remarks>
      public override IDataSet OpenQuery(string strTableName, Query qry)
      {
         // The data set gets its OdbcConnection by calling OpenConnectionObject on this object in
         // InitData.
         return new N49OdbcDataSet(this, strTableName, qry);
      }
      //---------------
      public override IDataSet OpenQueryNoConstraint(string strTableName, Query qry)
      {
         // Passing false selects the variant that loads rows without enforcing constraints.
         return new N49OdbcDataSet(this, strTableName, qry, false);
      }
      //--------------------
      /// <summary>
      /// Executes a query and returns an OdbcDataReader
      /// </summary>
      /// <param name="qry">The query</param>
      /// <returns>OdbcReader</returns>
      public override IReader OpenQueryReadOnly(Query qry)
      {
         OdbcConnection connection = OpenConnectionObject();
         m_command = new OdbcCommand();
         m_command.Connection = connection;
         m_command.CommandTimeout = 0;

         try
         {
            m_command.CommandText = qry.ToString();
            // The cached m_con stays open after the reader is closed. Any other connection is
            // bound to the reader with CloseConnection, so closing the N49ODBCDataReader also
            // closes that connection.
            OdbcDataReader dbReader = m_command.ExecuteReader(
               connection == m_con ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            N49ODBCDataReader oleReader = new N49ODBCDataReader(dbReader);
            return oleReader;
         }
         catch (Exception exp)
         {
            log.LogStackInfo(exp);
            // On failure only a fresh connection is closed here; m_con is left as it is.
            if (connection != m_con)
               connection.Close();
            throw exp;
         }
         finally
         {
            m_command = null;
         }
      }
      //--------------------
      public override void Close()
      {
         // m_con is released only if it is open. Connections handed out after the first were never
         // stored, so Close does not reach them.
         if (m_con != null)
            if (m_con.State != ConnectionState.Closed)
            {
               m_con.Close();

               m_con = null;
            }
      }
      #endregion --------------------
   }
}
