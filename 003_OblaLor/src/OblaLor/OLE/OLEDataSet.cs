/*
 * Loads the results of an OLE DB query into a DataSet through an OleDbDataAdapter and an
 * OleDbCommandBuilder, for N49AbstractDataSet. Unlike the ODBC version, the shared connection is
 * left open after Fill, no table mapping or command timeouts are set, and both init methods load
 * key information. Deletions are only marked on the row and are sent when SaveDataSource calls
 * Update.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using BrataVio;
using OblaLor.Tools;

namespace OblaLor.OLE
{
	/// <summary>
	/// Summary description for OLEDataSet.
	/// </summary>
	public class OLEDataSet : N49AbstractDataSet
	{
      #region Private Members --------------------
      /// <summary>
      /// The connection this data set was initialised with; it is assigned in both init methods.
      /// </summary>
      OLEConnection conTemp;
      #endregion --------------------

      #region Constructor --------------------

      /// <summary>
      /// Opens the connection, creates a dataset.
      /// </summary>
      /// <param name="con"> the db connection.</param>
      /// <param name="strTableName">the table name in the db. </param>
      /// <param name="qry"> the query. </param>
      public OLEDataSet(OLEConnection con, string strTableName, Query qry) : 
         base(con, strTableName, qry)
      {
      }
      public OLEDataSet(OLEConnection con, string strTableName, Query qry, Boolean bEnforceConstraints) :
         base(con, strTableName, qry, bEnforceConstraints)
      {
      }
      /// <summary>
      /// The finalizer only drops the adapter reference.
      /// </summary>
      ~OLEDataSet()
      {
         m_daGen = null;
      }
      #endregion --------------------

      #region Public Methods --------------------

      protected override void InitData(N49AbstractConnection con, string strTableName, Query qry)
      {         
         m_strTableName = strTableName;

         conTemp = (OLEConnection)con;

         // The shared m_con; it is not closed after Fill.
         OleDbConnection dbCon = ((OLEConnection)con).OpenConnectionObject();         

         // Create a DataSet.
         m_dsGen = new DataSet();
         m_dsGen.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
        
         // Create the data adapter to create/retreive the dataset.
         m_daGen = new OleDbDataAdapter(qry.ToString(), dbCon);         
         // AddWithKey supplies the primary key the command builder needs for update and delete
         // statements.
         m_daGen.MissingSchemaAction = System.Data.MissingSchemaAction.AddWithKey;
         m_cmdBldr = new OleDbCommandBuilder((OleDbDataAdapter)m_daGen);
                    
         // Fill the dataset.
         m_daGen.Fill(m_dsGen, m_strTableName);
	      
         // Set only for Accpac queries and never cleared here.
         if (qry.IsAccpacQuery)
            m_bContainsAuditInfo = true;

         m_iIndex = 0;
      }
      //--------------------
      protected override void InitDataNoConstraint(BrataVio.N49AbstractConnection con, string strTableName, Query qry)
      {         
         m_strTableName = strTableName;

         conTemp = (OLEConnection)con;

         OleDbConnection dbCon = ((OLEConnection)con).OpenConnectionObject();         

         // Create a DataSet.
         m_dsGen = new DataSet();
         // Constraint enforcement is turned off, but key information is still loaded through
         // AddWithKey, unlike the ODBC no-constraint variant.
         m_dsGen.EnforceConstraints = false;
         m_dsGen.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;

         // Create the data adapter to create/retreive the dataset.
         m_daGen = new OleDbDataAdapter(qry.ToString(), dbCon);
         m_daGen.MissingSchemaAction = System.Data.MissingSchemaAction.AddWithKey;
         m_cmdBldr = new OleDbCommandBuilder((OleDbDataAdapter)m_daGen);

         // Fill the dataset.
         m_daGen.Fill(m_dsGen, m_strTableName);

         if (qry.IsAccpacQuery)
            m_bContainsAuditInfo = true;

         m_iIndex = 0;
      }
      //--------------------
      protected override bool SaveDataSource()
      {
         // False when Update wrote no rows, including when there were no pending changes.
         return (m_daGen.Update(m_dsGen, m_strTableName) != 0);
      }
      //--------------------
      protected override bool RemoveRowEx(IDataRow row)
      {
         int iAffectedRows = 0;

         /* delete this row */
         ((AccpacDataRow)row).m_row.Delete();

         /* this data set is dirty */
         Dirty = true;

         // iAffectedRows stays 0, so this returns false every time; the row is only marked, and
         // the DELETE is sent on SaveDataSource.
         return (iAffectedRows != 0);
      }
      //--------------------

      protected override string GetSelectCommand()
      {
         // An empty string until InitData has created the adapter.
         if (m_daGen == null)
         {
            return string.Empty;
         }

         return m_daGen.SelectCommand.CommandText;
      }
      #endregion --------------------
      #region Private Constructor --------------------
      /// <summary>
      /// Runs no query; used by GetNewInstance to create a blank instance.
      /// </summary>
      private OLEDataSet() { }
      #endregion --------------------
      #region Overrides --------------------
      protected override N49AbstractDataSet GetNewInstance()
      {
         return new OLEDataSet();
      }
      #endregion --------------------
   }
}
