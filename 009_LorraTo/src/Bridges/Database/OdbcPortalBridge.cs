using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Text;
using System.Xml;
using LorraTo.Settings;
using LorraTo.Settings.ODBC;

namespace LorraTo.Bridges.Database
{
    /// <summary>
    /// ODBC specific implementation of the ADatabasePortalBridge.  This is for query type requests.
    /// </summary>
    class OdbcPortalBridge : ADatabasePortalBridge
    {
        private ODBCSettings Settings
        {
            get
            {
                return (ODBCSettings)Options;
            }
        }

        /// <summary>
        /// Constructor that passes the options and the user input to the parent class
        /// </summary>
        /// <param name="opts">The WebConnectSettings needed for the transaction</param>
        /// <param name="input">The user input to the altezoconnect plugin</param>
        public OdbcPortalBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        /// <summary>
        /// Gets a query string based off of the user parameteres and from within our options variable
        /// </summary>
        /// <returns>An ODBC valid query string to get data from the server</returns>
        protected override string GetQueryString()
        {

            string simpleOdbcQueryString = ConstructSimpleOdbcQueryString();
           
            if (!string.IsNullOrEmpty(simpleOdbcQueryString))
                return simpleOdbcQueryString;

            StringBuilder retVal = new StringBuilder();

            // Build up string
            StringBuilder fieldNames = new StringBuilder();
            List<string> parsedNames = new List<string>();
            StringBuilder groupings = new StringBuilder();
            int sumRows = this.Input.EntriesPerPage;
            int endPosition = this.Input.Page * this.Input.EntriesPerPage;

            //Limit the number of rows fetched to what is left on the last page
            int rowCount = GetRowCount(this.Input, endPosition);
            int numberOfRowsToFetch = sumRows - Math.Min(sumRows, Math.Max(0, endPosition - rowCount));

            if (numberOfRowsToFetch == 0)
            {
                numberOfRowsToFetch = 1;
            }

            sumRows = numberOfRowsToFetch;


            foreach (string str in this.Input.Fields)
            {
                if (fieldNames.Length > 0)
                {
                    fieldNames.Append(",");
                }
                fieldNames.Append(str);
            }
            foreach (string str in this.Input.Fields)
            {
                string col;
                if (str.ToUpper().Contains(" AS "))
                {
                    // Has an alias, need to use that instead
                    col = str.Substring(0,str.ToUpper().IndexOf(" AS "));
                }
                else
                {
                    col = str;
                }
                if (!parsedNames.Contains(col.Trim()))
                {
                    parsedNames.Add(col.Trim());
                }
            }



            #region Build Query
            //Need to fetch ODBC settings and then determine what query to run
            //We will assume ODBC official for now

            retVal.Append("SELECT ");
            retVal.Append(" * ");
			retVal.Append(" FROM ( ");
			retVal.Append(" SELECT TOP " + sumRows + " ");
			retVal.Append(" * ");
			retVal.Append(" FROM ( ");
			retVal.Append(" SELECT TOP " + endPosition + " ");
            retVal.Append(string.Join(",", parsedNames.ToArray()));
            retVal.Append(" FROM " + Input.View); //Remove support for multiple views

			retVal.Append(" WHERE ");
			retVal.Append(this.Input.Filter);
            retVal.Append(" ORDER BY ");
            retVal.Append(this.GetKeySortStr(""));
			retVal.Append(" ) ");
			retVal.Append(" AS A ");
			retVal.Append(" ORDER BY ");
            var inputKey = ConstructInputKeysWithAliasSupport(Input.Key);
            retVal.Append(this.GetKeySortStr(inputKey, true));

			retVal.Append(" ) ");
            retVal.Append(" AS B ");


            if (Input.GroupByFields.Length > 0)
            {
                retVal.Append(" GROUP BY ");
                foreach (string str in Input.GroupByFields)
                {
                    if (groupings.Length > 0)
                    {
                        groupings.Append(",");
                    }
                    groupings.Append(str);
                }
                retVal.Append(groupings.ToString());
                retVal.Append(" ");
            }

            retVal.Append(" ORDER BY ");
            retVal.Append(this.GetKeySortStr(inputKey, false));

            #endregion

            return (retVal.ToString());
        }


        private string ConstructInputKeysWithAliasSupport(string inputKey)
        {
            var fieldKeys = inputKey.Split(',');

            List<string> validKeys = new List<string>();

            foreach( string fieldKey in fieldKeys )
            {
                var field = fieldKey;
                if (fieldKey.Contains("."))
                {
                    field = fieldKey.Substring(fieldKey.LastIndexOf('.') + 1).Trim();
                }

                if (fieldKey.Contains(" AS "))
                {
                    field = field.Substring(field.LastIndexOf(" AS ") + 4).Trim();
                }

                validKeys.Add(field);
            }

            return string.Join(", ", validKeys);
        }

        /// <summary>
        /// Special handling for a "simple" query with only one page and no entries per page.
        /// 
        /// We will run the query and output the results without utilizing the special MSSQL or AS400 rownum support.
        /// 
        /// If this block of code hits, we essentially want to construct a SQL call that is the below:
        ///  SELECT requested_columns 
        ///  FROM view 
        ///  WHERE filter
        ///  ORDER BY key
        /// </summary>
        /// <returns>A simple Odbc query string</returns>
        private string ConstructSimpleOdbcQueryString()
        {
            StringBuilder retVal = new StringBuilder();

            // Build up string
            StringBuilder fieldNames = new StringBuilder();
            StringBuilder groupings = new StringBuilder();

            if (this.Input.Page == 1 && this.Input.EntriesPerPage == 0)
            {
                retVal.Append("SELECT ");
                if (this.Input.Fields.Length == 1 && this.Input.Fields[0].Equals("*"))
                {
                    fieldNames.Append(" * ");
                }
                else
                {
                    foreach (string str in this.Input.Fields)
                    {
                        if (fieldNames.Length > 0)
                        {
                            fieldNames.Append(",");
                        }
                        fieldNames.Append(str);
                    }
                }
                retVal.Append(fieldNames.ToString());
                retVal.Append(" FROM ");
                retVal.Append(Input.View); //Remove support for multiple views

                retVal.Append(" WHERE ");
                retVal.Append(this.Input.Filter);

                if (Input.GroupByFields.Length > 0)
                {
                    retVal.Append(" GROUP BY ");
                    foreach (string str in Input.GroupByFields)
                    {
                        if (groupings.Length > 0)
                        {
                            groupings.Append(",");
                        }
                        groupings.Append(str);
                    }
                    retVal.Append(groupings.ToString());
                    retVal.Append(" ");
                }

                retVal.Append(" ORDER BY ");
                retVal.Append(this.GetKeySortStr(""));

                return retVal.ToString();
            }
            return string.Empty;
        }


        /// <summary>
        /// Override of the abstract GetOutput method.  This will construct the query to the database and
        /// attempt to utilize our sql statement constructor to build a proper query string.
        /// </summary>
        /// <returns>An XML document consisting of the queried results</returns>
        public override XmlDocument GetOutput()
        {
            OdbcConnection conn;
            OdbcCommand cmd;
            OdbcDataReader reader;
            string connString = Settings.GetConnectionString();
            conn = new OdbcConnection(connString);
            string sql;
            AltezoQueryOutput views = new AltezoQueryOutput(this.Input);

            //Create the query string.
            sql = GetQueryString();
            CheckSqlSafe(sql);
            
            try
            {
                conn.Open();
                cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                reader = (OdbcDataReader)cmd.ExecuteReader();
                if (reader.HasRows)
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
                                if( columnName.ToUpper().Contains(" AS "))
                                {
                                    // Has an alias, need to use that instead
                                    columnName = columnName.Substring(columnName.ToUpper().IndexOf(" AS ") + 4).Trim();
                                }
                                columnName = columnName.Replace("\"", "");
                                columnName = columnName.Replace("[", "");
                                columnName = columnName.Replace("]", "");
                                columnName = columnName.Trim();

                                int colIndex = reader.GetOrdinal(columnName);
                                Type fieldType = reader.GetFieldType(colIndex);

                                string columnValue = FormatFieldValue(fieldType, reader[columnName]);
                                res.AddResult(columnName, columnValue);
                            }
                        }

                        views.AddResults(res);
                    }
                }

                var retVal = views.GetDocument();

                return (retVal);
            }
            finally
            {
                conn.Close();
            }
        }

        /// <summary>
        /// Will query the database and return the full row count
        /// </summary>
        /// <param name="input">The user input parameters</param>
        /// <param name="EndPos">When the first section ends.  EndPos = (EntriesPerPage * CurrPage)</param>
        /// <returns>An integer representing the number of rows in the inner limitation</returns>
        private int GetRowCount(AltezoInput input, int EndPos)
        {
            StringBuilder retVal = new StringBuilder();

            // Build up string
            retVal.Append(" SELECT TOP " + EndPos + " * FROM " + Input.View);

            retVal.Append(" WHERE ");
            retVal.Append(this.Input.Filter);

            retVal.Append(" ORDER BY ");
            retVal.Append(this.GetKeySortStr(""));

            CheckSqlSafe(retVal.ToString());

            int rowCt = 0;
            using (OdbcConnection con = new OdbcConnection(Settings.GetConnectionString()))
            {
                con.Open();
                using (OdbcCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = retVal.ToString();
                    using (OdbcDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            rowCt++;
                        }
                    }
                }
            }

            return rowCt;
        }

        /// <summary>
        /// Formats a field value for query output
        /// </summary>
        /// <param name="fieldType">The type of the field being handled</param>
        /// <param name="fieldValue">The value of the field being handled</param>
        /// <returns>A string representation of the formatted field value</returns>
        private string FormatFieldValue(Type fieldType, object fieldValue)
        {
            if (fieldType == typeof(DateTime) && !(fieldValue is DBNull))
            {
                return Convert.ToDateTime(fieldValue).ToString("MM/dd/yyyy");
            }
            return fieldValue.ToString();
        }
    }
}
