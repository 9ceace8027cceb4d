/*
 * Loads the results of an ODBC query into an ADO.NET DataSet and writes changes back through an
 * OdbcDataAdapter with an OdbcCommandBuilder, filling in the storage fields of N49AbstractDataSet.
 * The connection is opened, used for Fill and closed straight away, so the rows are worked on
 * disconnected and Update opens the connection again when saving. InitDataNoConstraint differs
 * from InitData by turning off constraint enforcement and not loading key information. Rows
 * removed with RemoveRowEx are only marked as deleted until SaveDataSource runs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using BrataVio;
using OblaLor.Tools;

namespace OblaLor.ODBC
{
	/// <summary>
	/// Summary description for OdbcDataSet.
	/// </summary>
   public class N49OdbcDataSet : N49AbstractDataSet
	{
      #region Constructor --------------------
      /// <summary>
      /// Opens the connection, creates a dataset.
      /// </summary>
      /// <param name="con"> the db connection.</param>
      /// <param name="strTableName">the table name in the db. </param>
      /// <param name="qry"> the query. </param>
      public N49OdbcDataSet(N49ODBCConnection con, string strTableName, Query qry) : base(con, strTableName, qry)
      {        
      }
      //--------------------
      public N49OdbcDataSet(N49ODBCConnection con, string strTableName, Query qry, Boolean bEnforceConstraints) : base(con, strTableName, qry, bEnforceConstraints)
      {         
      }
      //--------------------
      ~N49OdbcDataSet()
      {
         // The finalizer drops the adapter and DataSet references and forces a full garbage
         // collection.
         m_daGen = null;
         m_dsGen = null;
         GC.Collect();         
      }
      #endregion --------------------

      #region Implementation

      protected override void InitData(N49AbstractConnection con, string strTableName, Query qry)
      {
         m_strTableName = strTableName;

         // The connection is either the cached one or a fresh one; both are closed in the finally
         // block after Fill.
         OdbcConnection dbCon = ((N49ODBCConnection)con).OpenConnectionObject();         

         // Create a DataSet.
         m_dsGen = new DataSet();
         // IncludeSchema keeps the full schema when the DataSet is serialized.
         m_dsGen.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;

         // Create the data adapter to create/retreive the dataset.
         m_daGen = new OdbcDataAdapter(qry.ToString(), dbCon);
         // AddWithKey loads primary key information into the table, which the command builder uses
         // to generate update and delete statements.
         m_daGen.MissingSchemaAction = System.Data.MissingSchemaAction.AddWithKey;
         // Maps the source table name to a DataTable of the same name, so Fill and Update both
         // work on strTableName.
         m_daGen.TableMappings.Add(new System.Data.Common.DataTableMapping(strTableName, strTableName));
         // The builder generates insert, update and delete commands from the select query when
         // Update needs them.
         m_cmdBldr = new OdbcCommandBuilder((OdbcDataAdapter)m_daGen);

         /* Setup the command timeout to infinite */
         if (m_daGen.DeleteCommand != null)
         {
            m_daGen.DeleteCommand.CommandTimeout = 0;
         }

         if (m_daGen.InsertCommand != null)
         {
            m_daGen.InsertCommand.CommandTimeout = 0;
         }

         if (m_daGen.SelectCommand != null)
         {
            // Only commands already set on the adapter get the unlimited timeout; the select
            // command was created by the adapter constructor from qry.
            m_daGen.SelectCommand.CommandTimeout = 0;
         }

         // Fill the dataset.
         try
         {
            // Fill runs on the already-open connection; the finally block closes it even if Fill
            // throws.
            m_daGen.Fill(m_dsGen, m_strTableName);
         }
         finally
         {
            dbCon.Close();
         }

         // The audit flag is only ever set here, never cleared, and only for Accpac queries.
         if (qry.IsAccpacQuery)
            m_bContainsAuditInfo = true;

         // The row cursor starts at the first row.
         m_iIndex = 0;
      }
      //--------------------
      protected override void InitDataNoConstraint(N49AbstractConnection con, string strTableName, Query qry)
      {
         m_strTableName = strTableName;

         OdbcConnection dbCon = ((N49ODBCConnection)con).OpenConnectionObject();         

         // Create a DataSet.
         m_dsGen = new DataSet();
         // With enforcement off, rows that break unique or foreign-key rules still load; this
         // variant also skips AddWithKey, so no key information is loaded.
         m_dsGen.EnforceConstraints = false;
         m_dsGen.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;

         // Create the data adapter to create/retreive the dataset.
         m_daGen = new OdbcDataAdapter(qry.ToString(), dbCon);
         m_daGen.TableMappings.Add(new System.Data.Common.DataTableMapping(strTableName, strTableName));
         m_cmdBldr = new OdbcCommandBuilder((OdbcDataAdapter)m_daGen);

         /* Setup the command timeout to infinite */
         if (m_daGen.DeleteCommand != null)
         {
            m_daGen.DeleteCommand.CommandTimeout = 0;
         }

         if (m_daGen.InsertCommand != null)
         {
            m_daGen.InsertCommand.CommandTimeout = 0;
         }

         if (m_daGen.SelectCommand != null)
         {
            m_daGen.SelectCommand.CommandTimeout = 0;
         }

         // Fill the dataset.
         try
         {
            m_daGen.Fill(m_dsGen, m_strTableName);
         }
         finally
         {
            dbCon.Close();
         }

         if (qry.IsAccpacQuery)
            m_bContainsAuditInfo = true;

         m_iIndex = 0;
      }
      //--------------------
      protected override bool SaveDataSource()
      {
         // Update returns the number of rows written, so this is false when nothing was saved,
         // including when there were no pending changes.
         return (m_daGen.Update(m_dsGen, m_strTableName) != 0);
      }
      //--------------------
      protected override bool RemoveRowEx(IDataRow row)
      {
         /* mark this row as deleted */
         ((OblaLor.Tools.AccpacDataRow)row).m_row.Delete();
         /* this data set is dirty */
         Dirty = true;

         // Always reports success: Delete only marks the row (or drops it if it was newly added),
         // and the DELETE is sent when SaveDataSource calls Update. The row must be an
         // AccpacDataRow.
         return true;
      }
      //--------------------

      protected override string GetSelectCommand()
      {
         // Before InitData has run there is no adapter, so an empty string is returned.
         if (m_daGen == null)
         {
            return string.Empty;
         }

         return m_daGen.SelectCommand.CommandText;
      }
      #endregion --------------------
      #region Private Constructor --------------------
      /// <summary>
      /// A parameterless constructor that runs no query, used by GetNewInstance to create a blank
      /// instance.
      /// </summary>
      private N49OdbcDataSet() { }
      #endregion --------------------
      #region Overrides --------------------
      protected override N49AbstractDataSet GetNewInstance()
      {
         return new N49OdbcDataSet();
      }
      #endregion --------------------
   }
}
