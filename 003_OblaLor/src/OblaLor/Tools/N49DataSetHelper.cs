/*
 * Copies the first table of an IDataSet into a database table by building SQL text for an
 * N49Connection. WriteDataSetToTable creates the table when TableExists reports it missing, then
 * AdjustTable tries an INSERT for each row and falls back to an UPDATE keyed on the row's unique
 * columns. Row failures are logged rather than thrown; errors from CREATE TABLE still propagate.
 */
using System;
using System.Data;
using System.Globalization;

namespace OblaLor.Tools
{
    public class N49DataSetHelper : Entity
    {

        /// <summary>
        /// Only DataSet.Tables[0] of this source is read.
        /// </summary>
        private IDataSet m_dsSource;

        public N49DataSetHelper(IDataSet dsSource)
        {
            m_dsSource = dsSource;
        }

        /// <summary>
        /// The method simulates writing the contents of a dataset to a database table. This is used in 
        /// cases where a mini-version of a database is needed.
        /// </summary>
        /// <param name="m_con"></param>
        /// <param name="strTableName"></param>
        /// <returns></returns>
        public bool CreateTableFromDataSet(BrataVio.N49Connection m_con, string strTableName)
        {
            // Errors from the drop, such as a table that does not exist yet, are ignored.
            try
            {
                string strQry1 = "DROP TABLE " + strTableName;
                m_con.ExecuteQuery((Query)strQry1);
            }
            catch { }
            string strQry = "CREATE TABLE " + strTableName + " (";
            foreach (DataColumn col in m_dsSource.DataSet.Tables[0].Columns)
            {
                strQry += " \"" + col.ColumnName + "\" ";

                // Only String and Decimal columns get a type. Example: ID (String, unique, not
                // null) and AMT (Decimal) give CREATE TABLE T ( "ID" CHAR(60) UNIQUE NOT NULL,
                // "AMT" DECIMAL(16,6) ).
                if (col.DataType.Name.Equals("String"))
                    strQry += "CHAR(60) ";
                else if (col.DataType.Name.Equals("Decimal"))
                    strQry += "DECIMAL(16,6) ";

                if (col.Unique)
                    strQry += "UNIQUE ";

                if (!col.AllowDBNull)
                    strQry += "NOT NULL, ";
                else
                    strQry += ", ";
            }
            // TrimEnd with a set of characters strips the last comma and any spaces.
            strQry = strQry.TrimEnd(", ".ToCharArray());
            strQry += ")";
            m_con.ExecuteQuery((Query)strQry);
            return true;
        }

        public void WriteDataSetToTable(BrataVio.N49Connection m_con, string strTableName)
        {
            if (!m_con.TableExists(strTableName))
                CreateTableFromDataSet(m_con, strTableName);

            AdjustTable(m_con, strTableName);
           
            
        }

        public bool AdjustTable(BrataVio.N49Connection m_con, string strTableName)
        {
            bool bSuccess = true;
            // The result reflects only the last row; earlier failures are logged but then
            // overwritten.
            foreach (DataRow row in m_dsSource.DataSet.Tables[0].Rows)
            {
                bSuccess = InsertIntoTable(m_con, strTableName, row);
                if (!bSuccess)
                    bSuccess = UpdateTable(m_con, strTableName, row);
                if (!bSuccess)
                    log.SendException(new Exception("Cannot Adjust Row {" + row.ToString() + "} in Table " + strTableName));
            }


            return bSuccess;
        }

        private bool InsertIntoTable(BrataVio.N49Connection m_con, string strTableName, DataRow row)
        {
            bool bSuccess = true;
            String itemString;
            // Values are positional, so the table's column order must match the DataTable's.
            String strQry = "INSERT INTO " + strTableName + " VALUES(";
            for (int i = 0; i < row.ItemArray.Length; i++)
            {
                // Invariant culture keeps decimal points as "."; DBNull converts to an empty
                // string.
                itemString = Convert.ToString(row.ItemArray[i], CultureInfo.InvariantCulture).Trim();
                if (row.Table.Columns[i].DataType.Name.Equals("String"))
                    strQry += "'" + itemString.Replace("'", "''") + "', ";
                else
                {
                    if (itemString.Equals(String.Empty)) itemString = "0";
                    strQry += itemString + ", ";
                }

            }
            strQry = strQry.TrimEnd(", ".ToCharArray());
            strQry += ")";
            try
            {
                m_con.ExecuteQuery((Query)strQry);
            }
            catch
            {
                // Any failure, including a duplicate key, returns false so that AdjustTable tries
                // an UPDATE.
                bSuccess = false;
            }

            return bSuccess;
        }

        private bool UpdateTable(BrataVio.N49Connection m_con, string strTableName, DataRow row)
        {
            bool bSuccess = true;
            bool bFlag = false;
            String itemString = "";
            String strQry = "";
            String strWhere = "WHERE ";
            // Example: ID (unique String) "A1" and QTY 3 give UPDATE T SET ID = 'A1' , QTY = 3
            // WHERE ID = 'A1'. Here column names are unquoted, while CREATE TABLE quotes them.
            strQry = "UPDATE " + strTableName + " SET ";
            for (int i = 0; i < row.ItemArray.Length; i++)
            {
                itemString = Convert.ToString(row.ItemArray[i], CultureInfo.InvariantCulture).Trim();
                strQry += row.Table.Columns[i].ColumnName + " = ";
                if (row.Table.Columns[i].DataType.Name.Equals("String"))
                    strQry += "'" + itemString.Replace("'", "''") + "' ";
                else
                {
                    if (itemString.Equals(String.Empty)) itemString = "0";
                    strQry += itemString  + " ";
                }
                strQry += ", ";
                // Unique columns form the key and are joined with AND. The empty-to-0 replacement
                // above also applies to the WHERE value.
                if (row.Table.Columns[i].Unique)
                {
                    if (bFlag)
                        strWhere += "AND ";
                    bFlag = true;
                    strWhere += row.Table.Columns[i].ColumnName + " = ";
                    if (row.Table.Columns[i].DataType.Name.Equals("String"))
                        strWhere += "'" + itemString.Replace("'", "''") + "' ";
                    else 
                        strWhere += itemString + " ";
                }
                
            }
            strQry = strQry.TrimEnd(", ".ToCharArray());
            // Without a unique column there is no key, so false is returned without running
            // anything.
            if (bFlag)
                strQry += " " + strWhere;
            else
                return false;

            try
            {
                m_con.ExecuteQuery((Query)strQry);
            }
            catch
            {
                bSuccess = false;
            }

            return bSuccess;
        }
    }
}
