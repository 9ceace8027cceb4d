using BrataVio;
using OblaLor;
using System;
using System.Text;
using System.Xml;
using LorraTo.Input;
using LorraTo.Security;
using LorraTo.Settings;

namespace LorraTo.Bridges.Database
{
    /// <summary>
    /// Microsoft Sql Server implementation for the updating portal bridge. This class handles the update commands to a MS Sql Server database
    /// </summary>
    class MSSQLUpdaterPortalBridge : ADatabasePortalBridge
    {
        private N49Connection mCon;
        protected N49Connection Connection
        {
            get
            {
                return mCon;
            }
        }

        private bool IgnoreValidation = false;

        /// <summary>
        /// Constructor for the OdbcUpdaterPortalBridge within the Microsoft Sql Server environment
        /// </summary>
        /// <param name="opts">The settings for this call (WebConnectSettings)</param>
        /// <param name="input">Information from the user (AltezoInput)</param>
        public MSSQLUpdaterPortalBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            ManualConnectionInfo Info = new ManualConnectionInfo();
            IgnoreValidation = opts.SettingsType == WebConnectSettingsType.MSSQL;
            Info.DBType = DatabaseType.MSSQL;
            Info.Location = opts.DatabaseSettings.DatabaseName;
            Info.Server = opts.DatabaseSettings.ServerName;
            Info.UserID = opts.DatabaseSettings.DatabaseUsername;
            Info.Password = opts.DatabaseSettings.DatabasePassword;
            mCon = N49ConnectionFactory.Create(N49ConnectionType.MSSQL, Info);
        }


        /// <summary>
        /// Main function to the class.  This will determine the proper string to use against the 
        /// Microsoft Sql Server environment and runs it.
        /// </summary>
        /// <returns>XmlDocument of the success query</returns>
        public override XmlDocument GetOutput()
        {
            AltezoCommand input = (AltezoCommand)Input;
            if (!IgnoreValidation)
            {
                if (!Options.AllowEditing)
                {
                    throw new Exception("Editing is not allowed in this Altezo Connect set up.");
                }

                if (!VerifyValidViewAndFields(input))
                {
                    throw new Exception("Update command contains a view and/or fields that have not been approved for updating.");
                }
            }

            try
            {
                string queryString = GetQueryString();
                if (queryString.Contains("OUTPUT  INSERTED."))
                {
                    IDataSet data = this.mCon.OpenQuery(GetQueryString());
                    XmlDocument doc = new XmlDocument();
                    doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", string.Empty));
                    XmlNode root = doc.CreateElement("XML");
                    XmlNode list = doc.CreateElement("LIST");
                    if (data != null && data.DataSet != null && data.DataSet.Tables.Count > 0)
                    {
                        System.Data.DataTable tbl = data.DataSet.Tables[0];
                        foreach (System.Data.DataRow row in tbl.Rows)
                        {
                            XmlNode resultNode = doc.CreateElement("RESULT");
                            foreach (System.Data.DataColumn column in tbl.Columns)
                            {
                                XmlNode node = doc.CreateElement(column.ColumnName);
                                node.InnerText = row[column].ToString();
                                resultNode.AppendChild(node);
                            }
                            list.AppendChild(resultNode);
                        }

                    }
                    root.AppendChild(list);
                    doc.AppendChild(root);
                    return doc;
                }
                else
                {
                    this.mCon.ExecuteQuery(GetQueryString());
                    return GetSuccessXml();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Will construct the proper query based on the input fields and convert it to an SQL query
        /// </summary>
        /// <returns>A query string that can be executed on the database properly</returns>
        protected override string GetQueryString()
        {
            try
            {
                XmlDocument inputDoc = Input.GetDocument();
                AltezoCommand input = (AltezoCommand)Input;
                //Perforrm the update request for the chosen table
                StringBuilder queryStr = new StringBuilder();
                queryStr.Append("UPDATE ");
                queryStr.Append(QuoteIdentifier(Input.View));
                queryStr.Append(" SET " );

                //Loop through the fields and add the values
                for (int i = 0; i < input.Fields.Length; i++)
                {
                    if (i > 0)
                    {
                        queryStr.Append(",");
                    }
                    queryStr.Append( QuoteIdentifier(input.Fields[i]) );
                    queryStr.Append("=");
                    queryStr.Append( MakeValueSafe(input.FieldValues[i]) );
                }

                //Do the ouput fields
                XmlNode outputNode = inputDoc.SelectSingleNode("//XML/OUTPUT");
                if (outputNode != null)
                {
                    queryStr.Append(" OUTPUT ");
                    string[] output = outputNode.InnerText.Split(',');
                    for (int j = 0; j < output.Length; j++)
                    {
                        CheckOutputColumn(output[j]);
                        if (j > 0)
                        {
                            queryStr.Append(",");
                        }
                        queryStr.Append(" INSERTED.");
                        queryStr.Append( output[j] );
                    }
                }

                //Do the filter as well
                queryStr.Append(" WHERE ");
                queryStr.Append(CheckSqlSafe(input.Filter));
                
                return queryStr.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the Xml for when a valid query was called.
        /// </summary>
        /// <returns>Xml Document showing success</returns>
        private XmlDocument GetSuccessXml()
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
            doc.AppendChild(declaration);
            XmlNode node = doc.CreateElement("XML");
            node.InnerText = "Success";
            doc.AppendChild(node);
            return doc;
        }


        /// <summary>
        /// Validates that the view that is requested has been properly validated to be used.
        /// </summary>
        /// <param name="command">The input command (from the LorraTo)</param>
        /// <returns>True if the View is valid to be updated.  False if not</returns>
        private bool VerifyValidViewAndFields(AltezoCommand command)
        {
            foreach( UpdateableView view in Options.UpdateableViews )
            {
                if( Encryptor.Decrypt(view.ViewID).Equals( command.View ) )
                {
                    foreach( string field in command.Fields )
                    {
                        ViewField vf = new ViewField(field);
                        if( !view.Fields.Contains(vf) )
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            //Wasn't found, the view doesn't exist
            return false;
        }
    }
}
