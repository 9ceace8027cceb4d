using System;
using System.Text.RegularExpressions;
using System.Xml;
using LorraTo.Input;
using LorraTo.Settings;
using OblaLor.Tools;

namespace LorraTo.Bridges.Database
{
    /// <summary>
    /// Base class for bridges interacting with the MSSQL database.
    /// </summary>
    internal abstract class ADatabasePortalBridge : APortalBridge
    {
        #region Methods

        /// <summary>
        /// Gets the SQL statement to be executed.
        /// </summary>
        /// <returns>The SQL statement to be executed.</returns>
        protected abstract string GetQueryString();

        /// <summary>
        /// Gets the output document.
        /// </summary>
        /// <returns>The document to be returned.</returns>
        public abstract override System.Xml.XmlDocument GetOutput();

        #endregion

        #region Private variables

        private string[] badStrings = { "UPDATE ", "DELETE ", "INSERT INTO ", "DROP TABLE ", "DROP CURSOR ", "--", "/*", "*/", "xp_" , "MODIFY ", "ALTER " };

        #endregion

        /// <summary>
        /// Initializes a new instance of the ADatabasePortalBridge class.
        /// </summary>
        /// <param name="opts">The connection settings.</param>
        /// <param name="input">Data from Altezo.</param>
        public ADatabasePortalBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        /// <summary>
        /// No resources need to be released.
        /// </summary>
        public override void Close()
        {
            // nothing to do here.
        }

        /// <summary>
        /// Gets the SQL equivalent of the Sort value.
        /// </summary>
        /// <param name="sort">The type of sort to get.</param>
        /// <returns>The SQL equivalent of the Sort value.</returns>
        protected string GetSortType(Sort sort)
        {
            switch (sort)
            {
                case Sort.Ascending:
                    return "ASC";
                case Sort.Descending:
                    return "DESC";
            }

            return "ASC";
        }

        /// <summary>
        /// Gets the portion of the query used specifying the sort order
        /// </summary>
        protected string GetKeySortStr(string key = "", bool reverseSort = false)
        {
            string sortStr = string.Empty;
            string[] keys;
            if (string.IsNullOrWhiteSpace(key))
            {
                keys = Input.Key.Split(',');
            }
            else
            {
                keys = key.Split(',');
            }

            for (int ctr = 0; ctr < keys.Length; ctr++)
            {
                if (this.Input.SortTypes.Length != 1 && keys.Length != this.Input.SortTypes.Length)
                {
                    throw new Exception("The number of keys must match the number of sort values when the number of sort values is greater than 1.");
                }

                string sortTypeKey = string.Empty;
                if (ctr < this.Input.SortTypes.Length && this.Input.SortTypes.Length == 1)
                {
                    sortTypeKey += GetSortType(this.Input.SortTypes[0]);
                }
                else if (ctr < this.Input.SortTypes.Length && this.Input.SortTypes.Length > 1)
                {
                    sortTypeKey += GetSortType(this.Input.SortTypes[ctr]);
                }
                else if (ctr == keys.Length - 1)
                {
                    sortTypeKey += GetSortType(this.Input.SortTypes[0]);
                }

                if (reverseSort)
                {
                    string checkStr = "DESC";
                    if (sortTypeKey.Equals(checkStr))
                    {
                        checkStr = "ASC";
                    }
                    sortTypeKey = checkStr;
                }

                if (ctr > 0)
                {
                    sortStr += ", ";
                }
                sortStr += keys[ctr] + " " + sortTypeKey;
            }

            return sortStr;
        }

        /// <summary>
        /// Gets success legacy Xml.
        /// </summary>
        /// <param name="records">The amount of records changed.</param>
        /// <returns>An xml declaration with success connotations.</returns>
        protected XmlDocument GetSuccessXml(int records = -1)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
            doc.AppendChild(xmldecl);

            XmlNode node = doc.CreateElement("XML");
            if (records == -1)
            {
                node.InnerText = "Success";
            }
            else
            {
                node.InnerText = records.ToString();
            }
            doc.AppendChild(node);
            return doc;
        }

        /// <summary>
        /// Checks if the query is safe.
        /// </summary>
        /// <param name="query">The query to check.</param>
        /// <returns>Whether the query is SQL safe.</returns>
        protected bool IsSqlSafe(string query)
        {
            foreach (string str in this.badStrings)
            {
                if (query.ToUpper().Contains(str.ToUpper()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks one column of a request's OUTPUT list: *, a plain name or a bracketed name.
        /// </summary>
        /// <param name="output">The column as the request gives it.</param>
        /// <returns>The column, trimmed.</returns>
        protected static string CheckOutputColumn(string output)
        {
            string column = output.Trim();
            if (!Regex.IsMatch(column, @"^(\*|[A-Za-z_][A-Za-z0-9_]*|\[[^\]]+\])$"))
                throw new Exception("Update command contains an invalid output column. (" + column + ")");
            return column;
        }

        /// <summary>
        /// Quotes a possibly multi-part identifier so it is read as a name only.
        /// </summary>
        /// <param name="name">The identifier, optionally dotted or bracketed.</param>
        /// <returns>The bracketed identifier.</returns>
        protected static string QuoteIdentifier(string name)
        {
            string[] parts = name.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                if (part.Length > 1 && part[0] == '[' && part[part.Length - 1] == ']')
                {
                    part = part.Substring(1, part.Length - 2).Replace("]]", "]");
                }
                parts[i] = "[" + part.Replace("]", "]]") + "]";
            }
            return string.Join(".", parts);
        }

        /// <summary>
        /// Refuses a query, or the WHERE text of an update or delete request, that IsSqlSafe finds unsafe.
        /// </summary>
        /// <param name="sql">The query or filter.</param>
        /// <returns>The text, unchanged.</returns>
        protected string CheckSqlSafe(string sql)
        {
            if (!IsSqlSafe(sql))
                throw new Exception("Potentially unsafe SQL query detected.  Transaction Cancelled\r\nQuery: " + sql);
            return sql;
        }

        /// <summary>
        /// Makes a request's field value safe to write into a statement: the text of a quoted
        /// value has its quotes doubled and is quoted again, and any other value has its quotes doubled.
        /// </summary>
        /// <param name="value">The value as the request gives it.</param>
        /// <returns>The value to write.</returns>
        protected static string MakeValueSafe(string value)
        {
            if (value[0] == '\'' && value[value.Length - 1] == '\'')
            {
                return string.Format("'{0}'", N49Tools.MakeSQLSafe(value.Substring(1, value.Length - 2)));
            }
            return N49Tools.MakeSQLSafe(value);
        }
    }
}
