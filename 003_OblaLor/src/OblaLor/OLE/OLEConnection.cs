/*
 * Exposes an OLE DB data source through N49AbstractConnection, with a single cached
 * OleDbConnection that is reopened whenever it is found closed and returned to every caller.
 * Opening retries after a timeout in the same way as the ODBC connection, up to ATTEMPTS_MAX
 * automatic tries followed by a prompt. ExecuteQuery runs on its own short-lived connection, while
 * readers and OLEDataSet objects use the shared one.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Windows.Forms.Design;
using BrataVio;
using OblaLor.Properties;

namespace OblaLor.OLE
{   
   /// <summary>
	/// Summary description for OLEConnection.
	/// </summary>
	public class OLEConnection : N49AbstractConnection
	{
      #region Private Members --------------------
      /// <summary>
      /// Lifetime retry counter, reset only when the user answers Yes to the prompt.
      /// </summary>
      private int iConnectionAttempts = 0;
      private const int ATTEMPTS_MAX = 5;

      private OleDbCommand m_command;
      private OleDbConnection m_con;
      #endregion --------------------

      #region Constructor --------------------
      /// <summary>
      /// Default Constructor.
      /// Creates a Connection Object to the Accpac Database <c>just once</c>.
      /// </summary>
      /// <param name="strConnection">the connection string for the Accpac database.</param>            
      public OLEConnection(string strConnection) : base(strConnection)
      {         
      }

      #endregion --------------------

      #region public methods

      public OleDbConnection OpenConnectionObject()
      {
         try
         {
            if (m_con == null)
            {
               m_con = new OleDbConnection();
            }

            // Every caller gets the same m_con, so if one caller closes it, the next call here
            // reopens it for everyone.
            if (m_con.State == ConnectionState.Closed)
            {
               m_con.ConnectionString = this.ConnectionString;
               m_con.Open();
            }

            return m_con;
         }
         catch(System.InvalidOperationException expSqlTimeout)
         {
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
         catch (System.Data.OleDb.OleDbException exp)
         {
            // Every OleDbException is shown in a message box and then rethrown; nothing is logged.
            MessageBox.Show("Connection Failed : " + exp.Message);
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
         // A separate connection built from the connection string, independent of m_con and closed
         // in finally. No CommandTimeout is set, so the OleDbCommand default of 30 seconds
         // applies.
         OleDbConnection connection = new OleDbConnection(this.ConnectionString);
         connection.Open();
			m_command = new OleDbCommand();
			m_command.Connection = connection;
			
			try
			{
				m_command.CommandText = qry.ToString();
				m_command.ExecuteNonQuery();
			}
			catch (Exception exp)
			{
				log.LogStackInfo(exp);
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
         return new OLEDataSet(this, strTableName, qry);
      }

      public override IDataSet OpenQueryNoConstraint(string strTableName, Query qry)
      {
         return new OLEDataSet(this, strTableName, qry, false);
      }
      //--------------------
		/// <summary>
		/// Executes a query and returns an OleDbDataReader
		/// </summary>
		/// <param name="qry">The query</param>
		/// <returns>OleDbReader</returns>
		public override IReader OpenQueryReadOnly(Query qry)
		{
         OleDbConnection connection = OpenConnectionObject();
			m_command = new OleDbCommand();
			m_command.Connection = connection;

         try
         {
            m_command.CommandText = qry.ToString();
            // The reader runs on the shared m_con with the default behavior, so closing the
            // OLEDataReader leaves m_con open.
            OLEDataReader oleReader = new OLEDataReader(m_command.ExecuteReader());
            return oleReader;
         }
         catch(Exception exp)
         {
            log.LogStackInfo(exp);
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
         // m_con is closed and released only if it is open; a closed m_con stays referenced and is
         // reopened by OpenConnectionObject.
         if(m_con != null)
            if (m_con.State != ConnectionState.Closed)
            {
               m_con.Close();
               
               m_con = null;
            }
      }
      #endregion --------------------
   }
}
