using LorraTo.Helpers;
using LorraTo.Settings;
using LorraTo.Settings.MSSQL;
using System.Text;
using System.Xml;

namespace LorraTo.Bridges
{
    /// <summary>
    /// Portal bridge for testing conneciton settings.
    /// </summary>
    internal class SettingTest : APortalBridge
    {
        /// <summary>
        /// Initializes a new instance of the SettingTest class.
        /// </summary>
        /// <param name="opts">Connection settings.</param>
        /// <param name="input">Data from Altezo.</param>
        public SettingTest(WebConnectSettings opts, AltezoInput input) : base(opts, input)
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
        /// The actions to be taken when a command is processed.
        /// </summary>
        /// <returns>Xml document with the results.</returns>
        public override XmlDocument GetOutput()
        {
            // ODBC reports into sb and the other types into message; both end up in the failure
            // text.
            StringBuilder sb = new StringBuilder();
            // Starts true, so a settings type not listed below returns success without any test.
            bool didCompleteSetup = true;
            string message = string.Empty;

            if (Options.SettingsType == WebConnectSettingsType.Accpac)
            {
                didCompleteSetup = SettingsHelpers.TestSageSettings(Options, out message);
            }
            else if (Options.SettingsType == WebConnectSettingsType.ODBC)
            {
                if(SettingsHelpers.TestODBCSettings(Options))
                {
                    sb.AppendLine("Successfully connected with ODBC credentials.");
                }
                else
                {
                    didCompleteSetup = false;
                    sb.AppendLine("Unable to connect with ODBC credentials.");
                }
            }
            else if (Options.SettingsType == WebConnectSettingsType.Adagio)
            {
                didCompleteSetup = SettingsHelpers.TestAdagioSettings(Options, out message);              
            }
            else if (Options.SettingsType == WebConnectSettingsType.MSSQL)
            {
                didCompleteSetup = SettingsHelpers.TestMSSQLConnection(((MSSQLSettings)Options).ConnectDatabaseSettings, out message);              
            }

            sb.AppendLine(message);

            if (didCompleteSetup)
            {
                // On success the detail messages are dropped and only the plain success reply is
                // returned.
                return GetSuccessXml();
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
                doc.AppendChild(xmldecl);

                XmlNode node = doc.CreateElement("XML");
                node.InnerText = "Failed: " + sb.ToString();
                doc.AppendChild(node);
                return doc;
            }
        }
    }
}
