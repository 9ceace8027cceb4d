/*
 * Builds an INSERT statement from an AltezoCommand's fields and values, runs it on a fresh
 * connection and, when the command names key columns, runs a SELECT that finds rows by the same
 * field values and returns their key columns as XML. GetOutput calls GetQueryString first because
 * that call fills queryParameters and resultQueryString, which both commands then share through
 * AddParameters. Quoted values become numbered @value parameters, and other values are passed
 * through N49Tools.MakeSQLSafe and written into the statement text. When there is no key or no
 * matching row, the caller gets the GetSuccessXml document.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LorraTo.Input;
using LorraTo.Settings;

namespace LorraTo.Bridges.Database
{
    internal class MSSQLInserter : ADatabasePortalBridge
    {
        /// <summary>
        /// The connection information.
        /// </summary>
        private SqlConnection mCon;

        /// <summary>
        /// Gets a new connection with all the right settings.
        /// </summary>
        protected SqlConnection Connection
        {
            get
            {
                // Each read returns a new, unopened SqlConnection built from mCon's connection
                // string, so callers own it and dispose it; in this class mCon is used only for
                // that string.
                return new SqlConnection(mCon.ConnectionString);
            }
        }

        /// <summary>
        /// Filled by GetQueryString only when the command has a key; while it stays empty,
        /// GetOutput skips the lookup.
        /// </summary>
        private string resultQueryString = string.Empty;

        /// <summary>
        /// The text values of the statement, passed as parameters.
        /// </summary>
        private List<KeyValuePair<string, string>> queryParameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Initializes a new instance of the MSSQLInserter class.
        /// </summary>
        /// <param name="opts">The connection options.</param>
        /// <param name="input">The data from Altezo.</param>
        public MSSQLInserter(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            // The connection details come from the database settings and are turned into a
            // connection by MSSQLDatabaseHelpers.GetConnection.
            var manInfo = new BrataVio.ManualConnectionInfo()
            {
                DBType = BrataVio.DatabaseType.SQL_Server,
                Location = opts.DatabaseSettings.DatabaseName,
                Server = opts.DatabaseSettings.ServerName,
                UserID = opts.DatabaseSettings.DatabaseUsername,
                Password = opts.DatabaseSettings.DatabasePassword
            };

            mCon = MSSQLDatabaseHelpers.GetConnection(manInfo);
        }

        /// <summary>
        /// Gets an output document with success connotations.
        /// </summary>
        /// <returns>An output document with success connotations.</returns>
        public override XmlDocument GetOutput()
        {
            string queryString = GetQueryString();

            using (SqlConnection con = Connection)
            {
                using (SqlCommand command = con.CreateCommand())
                {
                    command.CommandText = queryString;
                    // The statement text refers to the @value names, so the parameters have to be
                    // on the command before it runs.
                    AddParameters(command);

                    con.Open();
                    command.ExecuteNonQuery();
                }
            }

            if (!string.IsNullOrWhiteSpace(resultQueryString))
            {
                using (SqlConnection con = Connection)
                {
                    using (var command = new SqlCommand(resultQueryString, con))
                    {
                        // The lookup's WHERE clause reuses the same @value names, so the same list
                        // is added again to this second command.
                        AddParameters(command);

                        if(con.State == ConnectionState.Closed)
                        {
                            con.Open();
                        }

                        using (var singleDt = new DataTable("RESULT"))
                        {
                            // Load reads every row the lookup returns; the null check below always
                            // passes, and only the row count matters.
                            singleDt.Load(command.ExecuteReader());

                            if (singleDt != null && singleDt.Rows?.Count > 0)
                            {
                                using (var stringWriter = new StringWriter())
                                {
                                    // WriteXml wraps the rows in its own root element with one
                                    // RESULT element per row, and only that root's inner XML is
                                    // copied under a new XML root.
                                    singleDt.WriteXml(stringWriter);

                                    var doc = new XmlDocument();
                                    doc.LoadXml(stringWriter.ToString());

                                    var result = new XmlDocument();
                                    XmlElement root = result.CreateElement("XML");
                                    result.AppendChild(root);
                                    root.InnerXml = doc.DocumentElement.InnerXml;

                                    return result;
                                }
                            }
                        }
                    }
                }

                // No row matched, so a message is raised and the plain success document is
                // returned instead.
                CallOnMessage("Result not found.");
            }

            return GetSuccessXml();
        }

        /// <summary>
        /// Adds the text values of the statement to a command.
        /// </summary>
        /// <param name="command">The command to add the values to.</param>
        private void AddParameters(SqlCommand command)
        {
            foreach (var parameter in queryParameters)
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            }
        }

        /// <summary>
        /// Gets the query string for the operation.
        /// </summary>
        /// <returns>An SQL statement that inserts into the given table.</returns>
        protected override string GetQueryString()
        {
            StringBuilder sb = new StringBuilder();
            System.Xml.XmlDocument doc = this.Input.GetDocument();
            LorraTo.Input.AltezoCommand command = (LorraTo.Input.AltezoCommand)this.Input;

            // The array is cloned so the rewriting below leaves the command's own FieldValues
            // unchanged.
            string[] values = (string[])(command.FieldValues.Clone());
            queryParameters.Clear();

            for (int i = 0; i < values.Length; i++)
            {
                string item = values[i];
                // For example, the values 'abc' and 5 become @value0 and 5, with @value0 carrying
                // abc.
                if (item[0] == '\'' && item[item.Length - 1] == '\'')
                {
                    item = item.Substring(1, item.Length - 2);

                    // The name uses the field's index, so each name is unique and matches its
                    // column position.
                    string parameterName = "@value" + i;
                    queryParameters.Add(new KeyValuePair<string, string>(parameterName, item));
                    item = parameterName;
                }
                else
                {
                    item = OblaLor.Tools.N49Tools.MakeSQLSafe(item);
                }

                values[i] = item;
            }

            sb.Append("insert into ");
            // QuoteIdentifier brackets each dotted part, so dbo.Orders becomes [dbo].[Orders].
            sb.Append(QuoteIdentifier(this.Input.View));
            sb.Append("(");

            sb.Append(string.Join(",", command.Fields.Select(QuoteIdentifier)));

            sb.Append(")");
            sb.Append(" values ");
            sb.Append("(");

            sb.Append(string.Join(",", values));

            sb.Append(")");

            if (!string.IsNullOrWhiteSpace(command.Key))
            {
                List<string> clauses = new List<string>();
                // The loop indexes values by field position, so FieldValues needs at least as many
                // entries as Fields.
                for (int ctr = 0; ctr < command.Fields.Length; ctr++)
                {
                    // In SQL a comparison with NULL using = never matches, so a NULL value is
                    // matched with IS NULL.
                    if (string.Equals(values[ctr].Trim(), "NULL", StringComparison.OrdinalIgnoreCase))
                    {
                        clauses.Add($"{QuoteIdentifier(command.Fields[ctr])} IS NULL");
                    }
                    else
                    {
                        clauses.Add($"{QuoteIdentifier(command.Fields[ctr])} = {values[ctr]}");
                    }
                }
                // For example, a key of Id, a view of Orders, and the fields Name and Qty with the
                // values @value0 and 5 give SELECT [Id] FROM [Orders] WHERE [Name] = @value0 AND
                // [Qty] = 5; every row with those values is returned, not only the new one.
                resultQueryString = $"SELECT {string.Join(",", command.Key.Split(',').Select(QuoteIdentifier))} FROM {QuoteIdentifier(this.Input.View)} WHERE {string.Join(" AND ", clauses)};";
            }

            return sb.ToString();
        }
    }
}
