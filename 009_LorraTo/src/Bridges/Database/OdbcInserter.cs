/*
 * Inserts one row into an ODBC data source from a command's field names and values. It first
 * checks that inserting is enabled and that the requested view appears among the decrypted
 * insertable view IDs. GetQueryString builds the INSERT text and, when the command names a key,
 * also stores a follow-up SELECT in resultQueryString, so it must run before that field is read.
 * After the insert runs on one connection, the SELECT runs on a fresh one and its rows are
 * returned under an XML root. With no key, or no rows found, the success document is returned
 * instead. IsValidIdentifier screens field and key names before they are joined into the SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Text;
using System.Xml;
using OblaLor.Tools;
using LorraTo.Input;
using Encryptor = LorraTo.Security.Encryptor;
using LorraTo.Settings;
using LorraTo.Settings.ODBC;

namespace LorraTo.Bridges.Database
{
    /// <summary>
    /// Odbc inserter class meant for handling the insert commands from within the portal input
    /// </summary>
    class OdbcInserter : ADatabasePortalBridge
    {
        /// <summary>
        /// Reinterprets the base Options as ODBC settings; the cast throws InvalidCastException if
        /// another settings type was passed to the constructor.
        /// </summary>
        private ODBCSettings Settings
        {
            get
            {
                return (ODBCSettings)Options;
            }
        }

        /// <summary>
        /// Set only by GetQueryString when the command has a key; while it stays empty, GetOutput
        /// skips the follow-up select.
        /// </summary>
        private string resultQueryString = string.Empty;

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="opts">The WebConnectSettings used internally and with the administrator</param>
        /// <param name="input">The user inputs to the AltezoConnect plugin</param>
        public OdbcInserter(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }


        /// <summary>
        /// Creates the XmlDocument output from the user input
        /// </summary>
        /// <returns>An XmlDocument showing the output from the database query</returns>
        public override XmlDocument GetOutput()
        {
            if (!Options.AllowInserting)
            {
                throw new Exception("Inserting is not allowed in this Altezo Connect set up.");
            }

            List<string> allowedViews = new List<string>();

            foreach (InsertableView insertable in Settings.InsertableViews)
            {
                // Both the decrypted IDs and the requested view are upper-cased, so the match
                // ignores case; for example a requested "arCust" matches a stored "ARCUST".
                allowedViews.Add(Encryptor.Decrypt(insertable.ViewID).ToUpper());
            }

            if (!allowedViews.Contains(Input.View.ToUpper()))
            {
                throw new Exception("Insert command contains a view that have not been approved for inserting.");
            }

            try
            {
                // This call must come before the check below, because it is what fills
                // resultQueryString.
                string queryStr = GetQueryString();
                using (OdbcConnection con = new OdbcConnection(Settings.GetConnectionString()))
                {
                    using (OdbcCommand cmd = new OdbcCommand(queryStr, con))
                    {
                        con.Open();
                        cmd.ExecuteNonQuery();
                    }
                }

                if( string.IsNullOrWhiteSpace( this.resultQueryString ) == false )
                {
                    using (OdbcConnection con = new OdbcConnection(Settings.GetConnectionString()))
                    {
                        using (OdbcCommand cmd = new OdbcCommand(resultQueryString, con))
                        {
                            if (con.State == System.Data.ConnectionState.Closed)
                            {
                                con.Open();
                            }
                            using( System.Data.DataTable table = new System.Data.DataTable("RESULT"))
                            {
                                table.Load(cmd.ExecuteReader());
                                // When the select returns no rows, control falls through to the
                                // plain success document.
                                if( table != null && table.Rows?.Count > 0 )
                                {
                                    using (StringWriter writer = new StringWriter())
                                    {
                                        // The table is named RESULT, so each row is written as a
                                        // RESULT element under one root; that root's inner XML is
                                        // then moved under a new XML element.
                                        table.WriteXml(writer);
                                        XmlDocument doc = new XmlDocument();
                                        doc.LoadXml(writer.ToString());
                                        XmlDocument retDoc = new XmlDocument();
                                        XmlElement resultDoc = retDoc.CreateElement("XML");
                                        retDoc.AppendChild(resultDoc);
                                        resultDoc.InnerXml = doc.DocumentElement.InnerXml;
                                        return retDoc;
                                    }
                                }
                            }
                        }
                    }

                }

                return GetSuccessXml(-1);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Gets a queryString to use when inserting the data
        /// </summary>
        /// <returns>The insert query string</returns>
        protected override string GetQueryString()
        {
            StringBuilder query = new StringBuilder();
            XmlDocument doc = this.Input.GetDocument();

            AltezoCommand command = (AltezoCommand)this.Input;
            // The values are escaped in a copy, so the command's own FieldValues array stays
            // unchanged.
            var fieldValues= (string[])command.FieldValues.Clone();

            for (int index = 0; index < fieldValues.Length; index++ )
            {
                fieldValues[index] = MakeValueSafe(fieldValues[index]);
            }

            foreach (string field in command.Fields)
            {
                if (!IsValidIdentifier(field))
                {
                    throw new Exception("Insert command contains a field name that is not valid.");
                }
            }

            query.Append("insert into ");
            query.Append(Input.View);
            query.Append("(");
            query.Append(string.Join(",", command.Fields));
            query.Append(")");
            query.Append(" values ");
            query.Append("(");
            query.Append(string.Join(",", fieldValues));
            query.Append(")");

            if( string.IsNullOrWhiteSpace(command.Key) == false )
            {
                //Add the output back
                List<string> conditions = new List<string>();
                // Fields and FieldValues are paired by index, so FieldValues must be at least as
                // long as Fields. A value that reads NULL, ignoring case and surrounding spaces,
                // becomes IS NULL, because an equality test against NULL matches no rows. For
                // example, fields A,B with values 'x',NULL give "A = 'x' AND B IS NULL".
                for( int index = 0; index < command.Fields.Length; index++ )
                {
                    conditions.Add(string.Format(fieldValues[index].Trim().Equals("NULL", StringComparison.OrdinalIgnoreCase) ? "{0} IS NULL" : "{0} = {1}", command.Fields[index], fieldValues[index]));
                }
                foreach (string keyPart in command.Key.Split(','))
                {
                    if (!IsValidIdentifier(keyPart))
                    {
                        throw new Exception("Insert command contains a key that is not valid.");
                    }
                }
                // For example, Key "ID" on view ORDERS gives "SELECT ID FROM ORDERS WHERE A = 'x'
                // AND B IS NULL;". The conditions reuse the escaped values, so the select finds
                // the row just inserted.
                resultQueryString = string.Format("SELECT {0} FROM {1} WHERE {2};", command.Key, Input.View, string.Join(" AND ", conditions));
            }
            return query.ToString();
        }

        /// <summary>
        /// A name is split on dots and each part is trimmed. A part passes if it is one bracketed
        /// or double-quoted name, or if it holds only letters, digits, _, $ or #. So "dbo.[Order
        /// Lines]" passes, "a b" fails on the space, "a..b" fails on the empty part, and null or
        /// blank input fails at once.
        /// </summary>
        private static bool IsValidIdentifier(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return false;
            }
            foreach (string rawPart in name.Trim().Split('.'))
            {
                string part = rawPart.Trim();
                // A bracketed or double-quoted part is one quoted name.
                if (part.Length > 2 && ((part[0] == '[' && part.IndexOf(']') == part.Length - 1) || (part[0] == '"' && part.IndexOf('"', 1) == part.Length - 1)))
                {
                    continue;
                }
                if (part.Length == 0)
                {
                    return false;
                }
                foreach (char c in part)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_' && c != '$' && c != '#')
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
