/*
 * ODBC settings that describe a data source by a DSN plus a list of name/value connection
 * parameters, stored beside the common fields in one OPTIONS entry of the shared settings file.
 * Loading reads the DSN from the given node but gathers parameters through GetParameters, which
 * reopens the file and looks the entry up again by source text. Save rewrites the entry in order:
 * core fields, a fresh set of PARAMETER children, then editing and inserting flags and view lists.
 * GetConnectionString decrypts the DSN and every parameter into one string, and Start uses it to
 * open and close a connection as a check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Data.Odbc;
using LorraTo.Security;

namespace LorraTo.Settings.ODBC
{
    public class ODBCSettings: WebConnectSettings
    {
        const string cELEMENT_DSN = "DSN";
        const string cELEMENT_PARAMETER = "PARAMETER";
        const string cELEMENT_PARAMETERNAME = "PNAME";
        const string cELEMENT_PARAMETERVALUE = "PVALUE";

        string dsn;
        /// <summary>
        /// Name/value pairs in file order, holding the text later passed to Encryptor.Decrypt; the
        /// parameterless constructor leaves this null.
        /// </summary>
        List<KeyValuePair<string, string>> parameters;

        public string DSN
        {
            get
            {
                return dsn;
            }
            set
            {
                dsn = value;
            }
        }

        public List<KeyValuePair<string, string>> Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
            }
        }
        
        public ODBCSettings(System.Xml.XmlNode node) : base(node, WebConnectSettingsType.ODBC)
        {
            // The entry must contain a DSN element; its text is kept as stored and only decrypted
            // when a connection string is built.
            dsn = node.SelectSingleNode(cELEMENT_DSN).InnerText;
            // Parameters come from the settings file on disk, not from node: the SOURCE text is
            // passed to GetParameters, and the first entry there with that source supplies them.
            parameters = GetParameters(node.SelectSingleNode(WebConnectSettings.SourceNode).InnerText);
        }

		public ODBCSettings() : base(WebConnectSettingsType.ODBC)
		{
		}

		/// <summary>
		/// Parameters must be non-null before Save, since the loop below enumerates it.
		/// </summary>
		public override void Save()
		{
			System.Xml.XmlDocument doc = WebConnectSettings.GetSettingsXml();
            System.Xml.XmlNode optionsNode = FindOptionsNode(doc, this.Source);

            if (optionsNode == null)
			{
				optionsNode = doc.CreateElement(OptionsNode);
				optionsNode.AppendChild(CreateSettingsNode(SourceNode, this.Source, doc));
				optionsNode.AppendChild(CreateSettingsNode(TypeNode, Convert.ToInt32(WebConnectSettingsType.ODBC).ToString(), doc));
				optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
				optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDIP, this.AcceptedIP, doc));
				optionsNode.AppendChild(CreateSettingsNode(cELEMENT_DSN, this.dsn, doc));

				doc.SelectSingleNode(RootNode).AppendChild(optionsNode);
			}
			else
			{
				// An existing entry must already carry a DSN element, unlike ACCEPTEDURL, which is
				// added when missing.
				optionsNode.SelectSingleNode(cELEMENT_DSN).InnerText = this.dsn;
				XmlNode serverUrlNode = optionsNode.SelectSingleNode(cELEMENT_ACCEPTEDURL);
				if (serverUrlNode != null)
				{
					serverUrlNode.InnerText = AcceptedUrl;
				}
				else
				{
					optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
				}
				optionsNode.SelectSingleNode(cELEMENT_ACCEPTEDIP).InnerText = AcceptedIP;
			}
            // Remove old Parameters as we are going to re add new parameters.
            XmlNodeList origParameters = optionsNode.SelectNodes(cELEMENT_PARAMETER);
            // All old PARAMETER children are removed before the current pairs are appended, so the
            // saved list matches Parameters exactly; two old pairs and one current pair leave one
            // PARAMETER element.
            if ( origParameters.Count > 0)
            {
                foreach (XmlNode optionNode in origParameters)
                {
                    optionsNode.RemoveChild(optionNode);
                }
            }
            // Parameters
            foreach (KeyValuePair<string, string> parameter in Parameters)
            {
                // Each pair becomes a PARAMETER element with PNAME and PVALUE children, the same
                // shape GetParameters reads back.
                XmlNode pnode = doc.CreateElement(cELEMENT_PARAMETER);
                pnode.AppendChild(CreateSettingsNode(cELEMENT_PARAMETERNAME, parameter.Key, doc));
                pnode.AppendChild(CreateSettingsNode(cELEMENT_PARAMETERVALUE, parameter.Value, doc));
                optionsNode.AppendChild(pnode);
            }   
			// update UpdatableViews
			XmlNode allowEditingNode = optionsNode.SelectSingleNode(AllowEditingNode);
			// The flag is stored as 1 or 0; when missing it is appended, and the assignment after
			// the if sets its text in both cases.
			if (allowEditingNode == null)
			{
				allowEditingNode = CreateSettingsNode(AllowEditingNode, Convert.ToInt32(AllowEditing).ToString(), doc);
				optionsNode.AppendChild(allowEditingNode);
			}
			allowEditingNode.InnerText = Convert.ToInt32(AllowEditing).ToString();

			// View lists are rebuilt from memory on every save: the old UPDATEABLEVIEWS element is
			// dropped and a new one is appended at the end of the entry.
			XmlNode updateableViewsNode = optionsNode.SelectSingleNode(UpdatableViewsNode);
			if (updateableViewsNode != null)
			{
				optionsNode.RemoveChild(updateableViewsNode);
			}
			XmlNode updateableViewNodes = CreateUpdateableViewsNode(doc);
			optionsNode.AppendChild(updateableViewNodes);

			// update InsertableViews

			XmlNode allowInsertingNode = optionsNode.SelectSingleNode(AllowInsertingNode);
			if (allowInsertingNode == null)
			{
				allowInsertingNode = CreateSettingsNode(AllowInsertingNode, Convert.ToInt32(AllowInserting).ToString(), doc);
				optionsNode.AppendChild(allowInsertingNode);
			}
			allowInsertingNode.InnerText = Convert.ToInt32(AllowInserting).ToString();

			// The same variables are reused for INSERTABLEVIEWS, which is replaced the same way.
			updateableViewsNode = optionsNode.SelectSingleNode(InsertableViewsNode);
			if (updateableViewsNode != null)
			{
				optionsNode.RemoveChild(updateableViewsNode);
			}
			updateableViewNodes = CreateInsertableViewsNode(doc);
			optionsNode.AppendChild(updateableViewNodes);

			doc.Save(OptionsLocation);
		}

		/// <summary>
		/// Reloads the settings file and returns the pairs of the first entry whose SOURCE text
		/// equals source. An unknown source, or an entry with no PARAMETER children, gives an empty
		/// list. Each PARAMETER must contain both PNAME and PVALUE.
		/// </summary>
		public List<KeyValuePair<string, string>> GetParameters(string source)
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

            XmlDocument doc = WebConnectSettings.GetSettingsXml();
            System.Xml.XmlNode optionsNode = FindOptionsNode(doc, source);
            if (optionsNode != null)
            {
                XmlNodeList parametersNode = optionsNode.SelectNodes(cELEMENT_PARAMETER);
                if (parametersNode.Count > 0)
                {
                    foreach (System.Xml.XmlNode node in parametersNode)
                    {
                        string name = node.SelectSingleNode(cELEMENT_PARAMETERNAME).InnerText;
                        string value = node.SelectSingleNode(cELEMENT_PARAMETERVALUE).InnerText;

                        KeyValuePair<string, string> parameter = new KeyValuePair<string, string>(name, value);

                        parameters.Add(parameter);
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Builds Dsn=&lt;dsn&gt;; followed by name=value; for each parameter, all decrypted; a DSN
        /// d with one pair (a, b) gives Dsn=d;a=b;
        /// </summary>
        public string GetConnectionString()
		{
            StringBuilder cr = new StringBuilder();

            cr.Append("Dsn=");
            cr.Append(Encryptor.Decrypt(dsn));
            cr.Append(";");

            foreach (KeyValuePair<string, string> parameter in Parameters)
            {
                cr.Append(Encryptor.Decrypt(parameter.Key));
                cr.Append("=");
                cr.Append(Encryptor.Decrypt(parameter.Value));
                cr.Append(";");
            }

            return cr.ToString();
        }

        /// <summary>
        /// Only checks that the connection string works: one connection is opened and closed at
        /// once, and any failure is rethrown as a plain Exception wrapping the original.
        /// </summary>
        public override void Start()
        {

            OdbcConnection dbConnection;
            string connString = this.GetConnectionString();
            dbConnection = new OdbcConnection(connString);

            try
            {
                dbConnection.Open();
                dbConnection.Close();
            }
            catch (Exception ex)
            {
                // The thrown message contains the driver's error message only.
                throw new Exception(ex.Message, ex);
            }

        }

		/// <summary>
		/// Start leaves no connection open, so Stop has nothing to release.
		/// </summary>
		public override void Stop()
		{
		}
	}
}
