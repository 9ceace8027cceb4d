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
    /// Sql server specific version of the deleting mechanism within the ADatabasePortalBridge class.
    /// </summary>
    class MSSQLDeleter : ADatabasePortalBridge
    {
        private System.Data.SqlClient.SqlConnection mCon;
        protected System.Data.SqlClient.SqlConnection Connection
        {
            get
            {
                return mCon;
            }
        }

        private bool IgnoreValidation = false;


        /// <summary>
        /// Constructor for the MSSQLDeleter bridge.
        /// </summary>
        /// <param name="opts">The web settings to be used</param>
        /// <param name="input">The commands that need deleted</param>
        public MSSQLDeleter(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            IgnoreValidation = opts.SettingsType == WebConnectSettingsType.MSSQL;
            ManualConnectionInfo Info = new ManualConnectionInfo();
            Info.DBType = DatabaseType.MSSQL;
            Info.Location = opts.DatabaseSettings.DatabaseName;
            Info.Server = opts.DatabaseSettings.ServerName;
            Info.UserID = opts.DatabaseSettings.DatabaseUsername;
            Info.Password = opts.DatabaseSettings.DatabasePassword;
            mCon = MSSQLDatabaseHelpers.GetConnection(Info);
        }


        /// <summary>
        /// Gets the deleting output results.  Will attempt to validate the data set.
        /// If everything is fine, will attempt to delete the data from the table.
        /// 
        /// Will return an XML result showing success.
        /// </summary>
        /// <returns>XML Showing either success or failure</returns>
        public override XmlDocument GetOutput()
        {

            if (!IgnoreValidation)
            {
                if (!Options.AllowEditing)
                {
                    throw new Exception("Editing is not allowed in this Altezo Connect set up.");
                }

                if (!VerifyValidViewAndFields())
                {
                    throw new Exception("Delete command contains a view that have not been approved for deleting.");
                }
            }

            string queryStr = GetQueryString();
            
            using (  System.Data.SqlClient.SqlConnection con = Connection )
            {
                using(  System.Data.SqlClient.SqlCommand cmd = con.CreateCommand() )
                {
                    cmd.CommandText = queryStr;
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
            }

            return GetSuccessXml();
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
        /// Will construct the proper query based on the input fields and convert it to an SQL query
        /// </summary>
        /// <returns>A query string that can be executed on the database properly</returns>
        protected override string GetQueryString()
        {
            AltezoCommand input = (AltezoCommand)Input;
            XmlDocument inputDoc = Input.GetDocument();


            //Perforrm the delete request for the chosen table
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("DELETE FROM ");
            queryStr.Append(QuoteIdentifier(input.View));

            //Do the filter as well
            queryStr.Append(" WHERE ");
            queryStr.Append(CheckSqlSafe(input.Filter));

            return queryStr.ToString();
        }


        /// <summary>
        /// Validates that the view that is requested has been properly validated to be used.
        /// </summary>
        /// <returns>True if the View is valid to be updated.  False if not</returns>
        private bool VerifyValidViewAndFields()
        {
            AltezoCommand input = (AltezoCommand)Input;

            foreach (UpdateableView view in Options.UpdateableViews)
            {
                if (Encryptor.Decrypt(view.ViewID).Equals(input.View))
                {
                    return true;
                }
            }
            //Wasn't found, the view doesn't exist
            return false;
        }
    }
}
