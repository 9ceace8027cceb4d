/*
 * Builds INSERT, UPDATE, DELETE and existence-check SQL text from a FieldList and passes it to the
 * abstract ExecuteQuery and OpenQuery members that subclasses implement. AdjustDirectQuery is the
 * upsert path: it stamps audit info on the fields, tries InsertIntoTable and, when that reports
 * failure, falls back to UpdateTable. The builders wrap string-typed values in single quotes with
 * inner quotes doubled and write other values as plain text. UpdateTable, DeleteByFieldList and
 * Exists build their WHERE clauses from fields flagged as keys. The connection string is stored as
 * given and only exposed through ConnectionString.
 */
using OblaLor.Connections;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Diagnostics;
using OblaLor;
using OblaLor.Connections.ConcreteConnections;
using System.Windows.Forms;

namespace BrataVio
{
    public abstract class N49AbstractConnection : Entity
    {
        private string m_strConnection;
        public String ConnectionString
        {
            get { return m_strConnection; }
            set { m_strConnection = value; }
        }

        public N49AbstractConnection(String strConnection)
        {
            m_strConnection = strConnection;
        }

        public abstract void ExecuteQuery(Query qry);
        public abstract IDataSet OpenQuery(String strTableName, Query qry);
        public abstract IDataSet OpenQueryNoConstraint(String strTableName, Query qry);
        public abstract IReader OpenQueryReadOnly(Query qry);

        /// <summary>
        /// Shows a message box and then ends the whole process with exit code 49, so control never
        /// returns to the caller.
        /// </summary>
        protected void HandleFailedLogin()
        {
            MessageBox.Show("Login failed.  Windows Authentication rejected");
            Environment.Exit(49);
        }

        /// <summary>
        /// Routes to the abstract overload with the fixed table name "N49DEFAULT".
        /// </summary>
        public IDataSet OpenQueryNoConstraint(Query qry)
        {
            return OpenQueryNoConstraint("N49DEFAULT", qry);
        }

        public abstract void Close();

        /// <summary>
        /// Returns true when either the insert or the update succeeded. An insert failure of any
        /// kind, not only an existing row, leads to the update attempt. An exception thrown by
        /// UpdateTable is not caught here and reaches the caller.
        /// </summary>
        public bool AdjustDirectQuery(string strTableName, FieldList fields)
        {
            bool returnValue = true;

            // Runs before both attempts, so the insert and the fallback update carry the same
            // audit values.
            fields.AdjustAuditInfo();
            returnValue = InsertIntoTable(strTableName, fields);

            if (!returnValue)
            {
                //If the insert is not valid, then there's already someone there.
                //Let's update.
                returnValue = UpdateTable(strTableName, fields);
            }

            if (!returnValue)
            {
                // Reads fields[0], so the list must hold at least one field when both attempts
                // fail.
                Debug.Print("Cannot Adjust Row {" + fields[0].FieldValue.ToString() + "} in Table " + strTableName);
            }
            return returnValue;
        }

        /// <summary>
        /// Any exception from ExecuteQuery is swallowed and reported as false. A field named "rnum"
        /// is left out of both the column list and the value list.
        /// </summary>
        public bool InsertIntoTable(string strTableName, FieldList fields)
        {
            //Create Insert Query
            bool returnValue = true;
            StringBuilder strVALUES, strQuery;
            string strValue;

            strVALUES = new StringBuilder(" VALUES(");
            strQuery = new StringBuilder("INSERT INTO " + strTableName + " (");

            foreach (Field field in fields)
            {
                // TrimEnd drops trailing spaces and each quote is doubled, so "O'Neil  " is
                // written as 'O''Neil'.
                strValue = field.FieldValue.ToString().TrimEnd().Replace("'", "''");

                if (!(field.FieldName.Equals("rnum")))
                {
                    if (field.FieldType.Equals(System.TypeCode.String))
                    {
                        strVALUES.Append("'" + strValue + "', ");
                    }
                    else
                    {
                        //WARNING!
                        //Decimals with a space as a value are evil. Don't try it.
                        if (strValue.Equals(String.Empty))
                        {
                            // A non-string value that is empty after TrimEnd, including one that
                            // held only spaces, is written as 0.
                            strValue = "0";
                        }
                        strVALUES.Append(strValue + ", ");
                    }
                    // Column names are double-quoted here, while UpdateTable and Exists write them
                    // bare.
                    strQuery.Append("\"" + field.FieldName + "\", ");
                }
            }
            // Removes the trailing ", " left by the last value, and the same is done to the column
            // list below. For example, fields a=1 and b="x" on table T give INSERT INTO T ("a",
            // "b") VALUES(1, 'x').
            strVALUES = strVALUES.Remove(strVALUES.Length - 2, 2);
            strVALUES.Append(")");
            strQuery = strQuery.Remove(strQuery.Length - 2, 2);
            strQuery.Append(")");
            strQuery.Append(strVALUES);

            try
            {
                ExecuteQuery(strQuery.ToString());
            }
            catch (Exception)
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Every field, key or not, goes into the SET list, and key fields are also joined with AND
        /// into the WHERE clause. Returns false without executing when no field is flagged as a
        /// key. Exceptions from ExecuteQuery are rethrown, not turned into false. For example, key
        /// id=5 plus name="A" give UPDATE T SET id = 5 , name = 'A' WHERE id = 5.
        /// </summary>
        public bool UpdateTable(string strTableName, FieldList fields)
        {
            bool returnValue = true;
            bool bKeysDefined = false;

            string strValue;
            StringBuilder strCondition = new StringBuilder(" WHERE ");

            StringBuilder strQuery = new StringBuilder("UPDATE ");
            strQuery.Append(strTableName);
            strQuery.Append(" SET ");

            foreach (Field field in fields)
            {
                strValue = field.FieldValue.ToString().TrimEnd().Replace("'", "''");

                strQuery.Append(field.FieldName);
                strQuery.Append(" = ");
                if (field.FieldType.Equals(System.TypeCode.String))
                {
                    strQuery.Append("'");
                    strQuery.Append(strValue);
                    strQuery.Append("' ");
                }
                else
                {
                    strQuery.Append(strValue);
                    strQuery.Append(" ");
                }
                strQuery.Append(", ");

                if (field.KeyField)
                {
                    if (bKeysDefined)
                    {
                        strCondition.Append("AND ");
                    }
                    bKeysDefined = true;
                    strCondition.Append(field.FieldName);
                    strCondition.Append(" = ");
                    if (field.FieldType.Equals(System.TypeCode.String))
                    {
                        strCondition.Append("'");
                        strCondition.Append(strValue);
                        strCondition.Append("' ");
                    }
                    else
                    {
                        strCondition.Append(strValue);
                        strCondition.Append(" ");
                    }
                }
            }

            // Strips the ", " appended after the last SET entry.
            strQuery.Remove(strQuery.Length - 2, 2);
            if (bKeysDefined)
            {
                strQuery.Append(" ");
                strQuery.Append(strCondition);
            }
            else
            {
                // No row can be identified without a key field, so the UPDATE is not run.
                return false;
            }
            try
            {
                ExecuteQuery(strQuery.ToString());
            }
            catch (Exception e)
            {
                throw e;
            }

            return returnValue;
        }

        /// <summary>
        /// Only key fields form the WHERE clause, and non-key fields are ignored. Returns false
        /// when no key is flagged and also when ExecuteQuery throws. Values are not trimmed here,
        /// unlike in the other builders.
        /// </summary>
        public bool DeleteByFieldList(string strTableName, FieldList fields)
        {
            bool returnValue = true;
            bool bKeysDefined = false;

            StringBuilder strCondition = new StringBuilder(" WHERE ");

            StringBuilder strQuery = new StringBuilder("DELETE FROM ");
            strQuery.Append(strTableName);
            strQuery.Append(" ");

            foreach (Field field in fields)
            {
                //Only create the delete query based on keys
                if (field.KeyField)
                {
                    if (bKeysDefined)
                    {
                        strCondition.Append("AND ");
                    }
                    bKeysDefined = true;
                    strCondition.Append(field.FieldName + " = ");
                    if (field.FieldType.Equals(System.TypeCode.String))
                    {
                        // Convert.ToString is used for string keys, and inner quotes are doubled
                        // as in the other builders.
                        strCondition.Append("'" + Convert.ToString(field.FieldValue).Replace("'", "''") + "' ");
                    }
                    else
                    {
                        strCondition.Append(field.FieldValue + " ");
                    }
                }
            }

            if (bKeysDefined)
            {
                strQuery.Append(strCondition);
            }
            else
            {
                return false;
            }
            try
            {
                ExecuteQuery(strQuery.ToString());
            }
            catch
            {
                returnValue = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Builds SELECT TOP 1 * with one equality per key field and reports whether OpenQuery
        /// returns any record. returnValue first records whether a key was seen, for the assertion
        /// only, and is then reset to false before the real check.
        /// </summary>
        internal Boolean Exists(string tableName, FieldList fldLst)
        {
            Boolean returnValue = false;
            string strValue;

            //Build SELECT
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append("SELECT TOP 1 * FROM ");
            strQuery.Append(tableName);
            strQuery.Append(" WHERE ");

            //Build SELECT Condition
            foreach (Field field in fldLst)
            {
                if (field.KeyField)
                {
                    returnValue = true;
                    strValue = field.FieldValue.ToString().TrimEnd().Replace("'", "''");

                    strQuery.Append(field.FieldName);
                    strQuery.Append(" = ");
                    if (field.FieldType.Equals(System.TypeCode.String))
                    {
                        strQuery.Append("'");
                    }
                    strQuery.Append(strValue);
                    if (field.FieldType.Equals(System.TypeCode.String))
                    {
                        strQuery.Append("' ");
                    }
                    // Each key condition is followed by " AND ", and the last one is cut off after
                    // the loop.
                    strQuery.Append(" AND ");
                }
            }
            Debug.Assert(returnValue, "No key fields in Exists Query.");
            returnValue = false;

            // Removes the five characters of the final " AND ".
            strQuery = strQuery.Remove(strQuery.Length - 5, 5);
            try
            {
                // The table name is also passed as the name of the returned data set.
                IDataSet dSet = OpenQuery(tableName, strQuery.ToString());
                returnValue = dSet.RecordCount > 0;
            }
            catch (Exception e)
            {
                // Failures from OpenQuery are rethrown to the caller rather than reported as
                // false.
                throw e;
            }

            return returnValue;
        }
    }
}
