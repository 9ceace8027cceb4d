/*
 * Loads one table from SQL Server into a DataSet through a SqlDataAdapter and writes pending
 * changes back with commands a SqlCommandBuilder derives from the select text. The base class
 * picks InitData or InitDataNoConstraint; both open the connection, fill m_dsGen under
 * m_strTableName and reset m_iIndex, and that state is shared with SaveDataSource, RemoveRowEx and
 * GetSelectCommand. Rows are removed by marking them deleted and setting Dirty, so nothing reaches
 * the database until SaveDataSource runs Update. GetNewInstance goes through a private empty
 * constructor and so returns an instance with no data loaded.
 */
using System;
using System.Web;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.Common;
using OblaLor.Tools;
using BrataVio;


namespace OblaLor.ADO
{
    public class ADODataSet : N49AbstractDataSet
    {
        public ADODataSet(ADOConnection con, string strTableName, Query qry)
            : base(con, strTableName, qry)
        {
        }
        public ADODataSet(ADOConnection con, string strTableName, Query qry, bool bEnforceConstraints)
            : base(con, strTableName, qry, bEnforceConstraints)
        {
        }

        /// <summary>
        /// Only the adapter reference is dropped here; the DataSet and command builder are left as
        /// they are.
        /// </summary>
        ~ADODataSet()
        {
            m_daGen = null;
        }

        #region Abstract Overrides

        /// <summary>
        /// The connection must be an ADOConnection, or the cast throws. AddWithKey makes Fill bring
        /// in primary key information, which the builder and row lookups rely on.
        /// </summary>
        protected override void InitData(N49AbstractConnection con, string strTableName, Query qry)
        {
            m_strTableName = strTableName;
            try
            {
                SqlConnection sqlCon = ((ADOConnection)con).OpenConnectionObject();

                m_dsGen = new DataSet();
                m_dsGen.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
                m_daGen = new SqlDataAdapter(); 
                m_daGen.MissingSchemaAction = MissingSchemaAction.AddWithKey; 
                m_daGen.SelectCommand = new SqlCommand(qry.ToString(), sqlCon);
                // On SqlCommand a timeout of 0 means the select waits without limit.
                m_daGen.SelectCommand.CommandTimeout = 0;
                // Each Get call sits in its own try because the builder throws when it cannot
                // derive that command, for example when no key column is returned. A failed call
                // leaves that command unset, so saving that kind of change fails later.
                m_cmdBldr = new SqlCommandBuilder(((SqlDataAdapter)m_daGen)); //used for generating update insert delete commands
                try { m_daGen.UpdateCommand = m_cmdBldr.GetUpdateCommand(); }
                catch { }
                try { m_daGen.DeleteCommand = m_cmdBldr.GetDeleteCommand(); }
                catch { }
                try { m_daGen.InsertCommand = m_cmdBldr.GetInsertCommand(); }
                catch { }

                m_daGen.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                // Mapping the source table to the same name keeps Fill and Update working on
                // m_strTableName.
                m_daGen.TableMappings.Add(new DataTableMapping(strTableName, strTableName));

                // Queries flagged this way mark the set as holding audit columns; here the flag is
                // set before Fill.
                if (qry.IsAccpacQuery)
                {
                    m_bContainsAuditInfo = true;
                }
                m_daGen.Fill(m_dsGen, m_strTableName);
                m_iIndex = 0;
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same as InitData, but constraints are off so rows breaking keys or unique rules still
        /// load. Errors are thrown, as in InitData.
        /// </summary>
        protected override void InitDataNoConstraint(N49AbstractConnection con, string strTableName, Query qry)
        {
            m_strTableName = strTableName;
            try
            {
                SqlConnection sqlCon = ((ADOConnection)con).OpenConnectionObject();

                m_dsGen = new DataSet();
                // Constraints are switched off before Fill so rows that would break keys still
                // load. No CommandTimeout is set on this path, so the provider default applies.
                m_dsGen.EnforceConstraints = false;
                m_dsGen.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
                m_daGen = new SqlDataAdapter();
                m_daGen.SelectCommand = new SqlCommand(qry.ToString(), sqlCon);
                m_cmdBldr = new SqlCommandBuilder(((SqlDataAdapter)m_daGen)); //used for generating update insert delete commands
                try { m_daGen.UpdateCommand = m_cmdBldr.GetUpdateCommand(); }
                catch { }
                try { m_daGen.DeleteCommand = m_cmdBldr.GetDeleteCommand(); }
                catch { }
                try { m_daGen.InsertCommand = m_cmdBldr.GetInsertCommand(); }
                catch { }
                m_daGen.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                m_daGen.TableMappings.Add(new DataTableMapping(strTableName, strTableName));

                m_daGen.Fill(m_dsGen, m_strTableName);
                // On this path the audit flag is set after Fill, so it stays false if Fill throws.
                if (qry.IsAccpacQuery)
                {
                    m_bContainsAuditInfo = true;
                }

                m_iIndex = 0;

            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// SaveDataSource. 
        /// </summary>
        protected override bool SaveDataSource()
        {
            // Update returns the number of rows it changed, so a save with no pending changes also
            // reports false. An exception is shown in a message box and reported as false instead
            // of being passed on.
            bool bRes = true;
            try
            {
                bRes = m_daGen.Update(m_dsGen, m_strTableName) != 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                bRes = false;
            }
            return bRes;
        }

        /// <summary>
        /// The row must be an AccpacDataRow or the cast throws. DataRow.Delete only marks a loaded
        /// row as deleted, so the DELETE is sent by the next SaveDataSource; Dirty records that a
        /// save is needed.
        /// </summary>
        protected override bool RemoveRowEx(IDataRow row)
            {
                ((AccpacDataRow)row).m_row.Delete();
                Dirty = true;
                return true;                
            }

        protected override string GetSelectCommand()
        {
            // Before any InitData has run there is no adapter, so an empty command text is
            // returned.
            if (m_daGen == null) { return string.Empty; }
            return m_daGen.SelectCommand.CommandText;
        }

        #endregion

        /// <summary>
        /// Used only by GetNewInstance, so the blank instance is built without a connection or
        /// query.
        /// </summary>
        private ADODataSet(){}
        protected override N49AbstractDataSet GetNewInstance() 
        {
            return new ADODataSet();
        }


    }
}
