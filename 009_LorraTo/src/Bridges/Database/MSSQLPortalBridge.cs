using BrataVio;
using OblaLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace LorraTo.Bridges.Database
{
    /// <summary>
    /// Sql Server specific implementation of the database bridge.
    /// All operations for getting data from our Sage300 MS Sql Server databases are handled here.
    /// </summary>
    class MSSQLPortalBridge : ADatabasePortalBridge
    {
        private static readonly Regex regexForTableName = new Regex(@"^[\p{L}_][\p{L}\p{N}@$#_]{0,127}$", RegexOptions.Compiled);
        private static readonly Regex regexForTableNameWithinBrackets = new Regex(@"^[A-Za-z0-9\s_]*$", RegexOptions.Compiled);

        private System.Data.SqlClient.SqlConnection mCon;
        protected System.Data.SqlClient.SqlConnection Connection
        {
            get
            {
                return new System.Data.SqlClient.SqlConnection(mCon.ConnectionString);
            }
        }

        /// <summary>
        /// Constructor for MSSQLPortalBridge
        /// </summary>
        /// <param name="opts">WebConnectSettings with all options for settings needed (Database connection, etc.)</param>
        /// <param name="input">The user input for the portal correlating to a AltezoInput type class</param>
        public MSSQLPortalBridge(Settings.WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            ManualConnectionInfo Info = new ManualConnectionInfo();
            Info.DBType = DatabaseType.MSSQL;
            Info.Location = opts.DatabaseSettings.DatabaseName;
            Info.Server = opts.DatabaseSettings.ServerName;
            Info.UserID = opts.DatabaseSettings.DatabaseUsername;
            Info.Password = opts.DatabaseSettings.DatabasePassword;
            mCon = MSSQLDatabaseHelpers.GetConnection(Info);
        }


        /// <summary>
        /// Override for the GetQueryString method. It will build the query string based on Entry and Page inputs, and
        /// the filter and the order that are passed in.
        /// </summary>
        /// <returns>A string representation of the query to be sent to the database</returns>
        protected override string GetQueryString()
        {
            string retVal;
            int startPos = ((Input.Page - 1) * Input.EntriesPerPage) + 1;
            int endPos = Input.Page * Input.EntriesPerPage;
            string where = Input.Filter.Replace('\"', '\'');

            // Build up string
            retVal = "SELECT * FROM ( ";
            retVal += "select ROW_NUMBER() over (order by " + this.GetKeySortStr("") +") As rownum";
            IEnumerable<string> FieldsWithoutNonExistentOnes = TrimNonExistentFields(this.Input.View, this.Input.Fields);
            foreach (string str in FieldsWithoutNonExistentOnes)
            {
                retVal += "," + str;
            }
            retVal += " FROM " + Input.View; //Remove support for multiple views

            if (string.IsNullOrWhiteSpace(where))
            {
                throw new Exception("No where parameters were given for this SQL call.");
            }
            else
            {
                retVal += " WHERE " + where;
            }

            if (Input.GroupByFields.Length > 0)
            {
                retVal += " GROUP BY ";
                for (int i = 0; i < Input.GroupByFields.Length; i++)
                {
                    if (i > 0)
                    {
                        retVal += ",";
                    }
                    retVal += Input.GroupByFields[i];
                }
            }

            retVal += " ) As Results ";


            retVal += " WHERE rownum >= " + startPos + " AND rownum <=" + endPos;

            return (retVal);
        }

        /// <summary>
        /// Main output function that will run the actual sql command on the database to get the results of the query.
        /// </summary>
        /// <returns>An XML document consisting of the data contents</returns>
        public override XmlDocument GetOutput()
        {
            string query = GetQueryString();

            CheckSqlSafe(query);

            AltezoQueryOutput views = new AltezoQueryOutput(this.Input);

            using (System.Data.SqlClient.SqlConnection con = Connection)
            {
                using (System.Data.SqlClient.SqlCommand cmd = con.CreateCommand())
                {
                    con.Open();
                    cmd.CommandText = query;
                    using (System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Results res = new Results();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                string columnName = reader.GetName(i);
                                if (columnName.Equals("rownum"))
                                {
                                    // Ignore this column, it's for sorting the results
                                    continue;
                                }
                                else
                                {
                                    if (columnName.ToUpper().Contains(" AS "))
                                    {
                                        // Has an alias, need to use that instead
                                        columnName = columnName.Substring(columnName.ToUpper().IndexOf(" AS ") + 4).Trim();
                                    }
                                    columnName = columnName.Replace("\"", "");
                                    columnName = columnName.Replace("[", "");
                                    columnName = columnName.Replace("]", "");
                                    columnName = columnName.Trim();
                                    res.AddResult(columnName, reader[columnName].ToString().Trim());
                                }
                            }

                            views.AddResults(res);
                        }
                    }
                }
            }

            return views.GetDocument();
        }
        /// <summary>
        /// Checks if the given string is a possible table name
        /// </summary>
        /// <param name="view">The view</param>
        /// <returns>True if it is single view, False if it is a join statement</returns>
        private bool IsSingleView(string view)
        {
            if (view.StartsWith("[") && view.EndsWith("]"))
            {
                return regexForTableNameWithinBrackets.IsMatch(view.Substring(1, view.Length - 2));
            }
            return regexForTableName.IsMatch(view);
        }
 
        private IEnumerable<string> TrimNonExistentFields(string view, string[] fields, bool allowArithmeticOperators = true)
        {
            if (IsSingleView(view))
            {
                var fieldName = fields.Select(field => field.Trim().Replace("[", "").Replace("]", "").ToUpper().Split(new string[] { " AS " }, StringSplitOptions.None)[0].TrimEnd()).ToArray();
                System.Data.DataTable tableCols = new System.Data.DataTable();
                List<string> newData = new List<string>();
                using (System.Data.SqlClient.SqlConnection con = Connection)
                {
                    using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(String.Format("SELECT top 1 * FROM {0}", view), con))
                    {
                        if (con.State == System.Data.ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        using (var reader = cmd.ExecuteReader(System.Data.CommandBehavior.SchemaOnly))
                        {
                            tableCols = reader.GetSchemaTable();
                        }

                        foreach (System.Data.DataRow row in tableCols.Rows)
                        {
                            var colName = row["ColumnName"].ToString();
                            var res = IndexOf(fieldName, colName);
                            if (res.Count > 0)
                            {
                                foreach (var index in res)
                                {
                                    newData.Add(fields[index]);
                                }
                            }
                        }
                        if (allowArithmeticOperators)
                        {
                            for (int index = 0; index < fields.Length; index++)
                            {
                                if (fields[index].IndexOfAny(new char[] { '+', '-', '*', '/', '%', '(', ')' }) != -1 && !newData.Contains(fields[index]))
                                {
                                    newData.Add(fields[index]);
                                }
                            }
                        }
                        return newData;
                    }
                }
            }

            return fields;
        }

        private List<int> IndexOf(string[] fields, string field)
        {
            List<int> indices = new List<int>();
            // By default, when using alias ".CompanyID as Company_ID", there is acutally data like "Company_ID" which does not exists in table
            // Hence trim the extra alias
            for (int index = 0; index < fields.Length; index++)
            {
                string fieldColumn = fields[index];
                if (fieldColumn.Contains("."))
                {
                    var pieces = fieldColumn.Split('.');
                    fieldColumn = pieces[pieces.Length - 1];
                }
                if (fieldColumn.Equals(field, StringComparison.CurrentCultureIgnoreCase))
                    indices.Add(index);
             }
            return indices;
        }
    }
}
