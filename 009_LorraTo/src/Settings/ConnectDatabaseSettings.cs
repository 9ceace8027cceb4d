/*
 * Holds the server, database name, user name and password for one source, and keeps them in the
 * shared settings XML returned by WebConnectSettings.GetSettingsXml. The values live in a DATABASE
 * element inside the OPTIONS element whose SOURCE child matches the source name. Every stored
 * value is passed through Encryptor.Decrypt when it is read. The XmlNode constructor and GetValues
 * read that element, while Save and SaveWithEncryption create or overwrite it and write the whole
 * document back to WebConnectSettings.OptionsLocation.
 */
using System.Xml;

using LorraTo.Security;

namespace LorraTo.Settings
{
    #region Connect Database Settings
    /// <summary>
    /// Source is only used by the two save methods to pick the OPTIONS element; the XmlNode
    /// constructor leaves it null.
    /// </summary>
    public class ConnectDatabaseSettings
    {
        #region Constants

        /// <summary>
        /// Element names inside DATABASE; reading and writing must use the same names, or saved
        /// values will not be found again.
        /// </summary>
        private const string XML_Database = "DATABASE";
        private const string XML_ServerName = "SERVERNAME";
        private const string XML_DatabaseName = "DATABASENAME";
        private const string XML_DbUserName = "DBUSERNAME";
        private const string XML_DbPassword = "DPPASSWORD";

        #endregion

        #region Fields

        /// <summary>
        /// After the XmlNode constructor or GetValues these hold decrypted text, or empty strings
        /// where decryption failed.
        /// </summary>
        private string serverName;
        private string databaseName;
        private string databaseUsername;
        private string databasePassword;
        private string source;

        #endregion

        #region Properties

        public ConnectDatabaseSettings()
        {
        }
        /// <summary>
        /// Takes an OPTIONS element. A null node, or one without DATABASE, leaves every field null,
        /// while a DATABASE element that is present must contain all four children.
        /// </summary>
        public ConnectDatabaseSettings(XmlNode optionsNode)
        {
            if (optionsNode != null)
            {
                XmlNode databaseNode = optionsNode.SelectSingleNode(ConnectDatabaseSettings.XML_Database);
                if (databaseNode != null)
                {
                    // Each value goes through GetValue, so an unreadable one becomes an empty
                    // string instead of failing the constructor.
                    this.serverName = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_ServerName).InnerText);
                    this.databaseName = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DatabaseName).InnerText);
                    this.databaseUsername = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbUserName).InnerText);
                    this.databasePassword = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbPassword).InnerText);
                }
            }
        }

        public string ServerName
        {
            get { return this.serverName; }
            set { this.serverName = value; }
        }

        public string DatabaseName
        {
            get { return this.databaseName; }
            set { this.databaseName = value; }
        }

        public string DatabaseUsername
        {
            get { return this.databaseUsername; }
            set { this.databaseUsername = value; }
        }

        public string DatabasePassword
        {
            get { return this.databasePassword; }
            set { this.databasePassword = value; }
        }

        public string Source
        {
            get { return source; }
            set { source = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the four values as given, so callers set them already encrypted (SaveWithEncryption
        /// takes plain ones). Every reader in this class passes stored text through Encryptor.Decrypt.
        /// </summary>
        public void Save()
        {
            System.Xml.XmlDocument doc = WebConnectSettings.GetSettingsXml();

            // The descendant axis finds the first OPTIONS element anywhere in the document whose
            // SOURCE child equals Source; with no match the method returns without saving
            // anything.
            XmlNode optionsNode = doc.SelectSingleNode("descendant::OPTIONS[SOURCE='" + this.Source + "']");

            if (optionsNode != null)
            {
                XmlNode databaseNode = optionsNode.SelectSingleNode(ConnectDatabaseSettings.XML_Database);

                // A first save builds DATABASE with all four children, so later saves and reads
                // can rely on each child existing.
                if (databaseNode == null)
                {
                    //we need to create the nodes
                    databaseNode = doc.CreateElement(ConnectDatabaseSettings.XML_Database);
                    optionsNode.AppendChild(databaseNode);

                    XmlNode nodeServerName = doc.CreateElement(ConnectDatabaseSettings.XML_ServerName);
                    nodeServerName.InnerText = this.ServerName;
                    databaseNode.AppendChild(nodeServerName);

                    XmlNode nodeDatabaseName = doc.CreateElement(ConnectDatabaseSettings.XML_DatabaseName);
                    nodeDatabaseName.InnerText = this.DatabaseName;
                    databaseNode.AppendChild(nodeDatabaseName);

                    XmlNode nodeDbUserName = doc.CreateElement(ConnectDatabaseSettings.XML_DbUserName);
                    nodeDbUserName.InnerText = this.DatabaseUsername;
                    databaseNode.AppendChild(nodeDbUserName);

                    XmlNode nodeDbPassword = doc.CreateElement(ConnectDatabaseSettings.XML_DbPassword);
                    nodeDbPassword.InnerText = this.DatabasePassword;
                    databaseNode.AppendChild(nodeDbPassword);
                }
                else
                {
                    //we already have the nodes
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_ServerName).InnerText = this.ServerName;
                    // An existing DATABASE element is updated in place, so every one of its four
                    // children must already be present.
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DatabaseName).InnerText = this.DatabaseName;
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbUserName).InnerText = this.DatabaseUsername;
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbPassword).InnerText = this.DatabasePassword;
                }

                // The whole settings document is written back, including every other OPTIONS entry
                // it holds.
                doc.Save(WebConnectSettings.OptionsLocation);
            }
        }
        /// <summary>
        /// Mirrors Save step for step, differing only in the Encryptor.Encrypt call applied to each
        /// value before it is stored.
        /// </summary>
        public void SaveWithEncryption()
        {
            System.Xml.XmlDocument doc = WebConnectSettings.GetSettingsXml();

            XmlNode optionsNode = doc.SelectSingleNode("descendant::OPTIONS[SOURCE='" + this.Source + "']");

            if (optionsNode != null)
            {
                XmlNode databaseNode = optionsNode.SelectSingleNode(ConnectDatabaseSettings.XML_Database);

                if (databaseNode == null)
                {
                    //we need to create the nodes
                    databaseNode = doc.CreateElement(ConnectDatabaseSettings.XML_Database);
                    optionsNode.AppendChild(databaseNode);

                    XmlNode nodeServerName = doc.CreateElement(ConnectDatabaseSettings.XML_ServerName);
                    nodeServerName.InnerText = Encryptor.Encrypt(this.ServerName);
                    databaseNode.AppendChild(nodeServerName);

                    XmlNode nodeDatabaseName = doc.CreateElement(ConnectDatabaseSettings.XML_DatabaseName);
                    nodeDatabaseName.InnerText = Encryptor.Encrypt(this.DatabaseName);
                    databaseNode.AppendChild(nodeDatabaseName);

                    XmlNode nodeDbUserName = doc.CreateElement(ConnectDatabaseSettings.XML_DbUserName);
                    nodeDbUserName.InnerText = Encryptor.Encrypt(this.DatabaseUsername);
                    databaseNode.AppendChild(nodeDbUserName);

                    XmlNode nodeDbPassword = doc.CreateElement(ConnectDatabaseSettings.XML_DbPassword);
                    nodeDbPassword.InnerText = Encryptor.Encrypt(this.DatabasePassword);
                    databaseNode.AppendChild(nodeDbPassword);
                }
                else
                {
                    //we already have the nodes
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_ServerName).InnerText = Encryptor.Encrypt(this.ServerName);
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DatabaseName).InnerText = Encryptor.Encrypt(this.DatabaseName);
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbUserName).InnerText = Encryptor.Encrypt(this.DatabaseUsername);
                    databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbPassword).InnerText = Encryptor.Encrypt(this.DatabasePassword);
                }

                doc.Save(WebConnectSettings.OptionsLocation);
            }
        }

        /// <summary>
        /// Builds a new instance from the stored values for the given source and ignores this
        /// instance's own fields. With no matching OPTIONS or DATABASE element, the result has null
        /// values and no Source set.
        /// </summary>
        public ConnectDatabaseSettings GetValues(string source)
        {
            ConnectDatabaseSettings ret = new ConnectDatabaseSettings();

            XmlDocument doc = WebConnectSettings.GetSettingsXml();

            XmlNode optionsNode = doc.SelectSingleNode("descendant::OPTIONS[SOURCE='" + source + "']");

            if (optionsNode != null)
            {
                XmlNode databaseNode = optionsNode.SelectSingleNode(ConnectDatabaseSettings.XML_Database);

                if (databaseNode != null)
                {
                    // As in the constructor, all four children must be present, and each value is
                    // decrypted through GetValue.
                    ret.ServerName = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_ServerName).InnerText);
                    ret.DatabaseName = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DatabaseName).InnerText);
                    ret.DatabaseUsername = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbUserName).InnerText);
                    ret.DatabasePassword = this.GetValue(databaseNode.SelectSingleNode(ConnectDatabaseSettings.XML_DbPassword).InnerText);
                }
            }

            return ret;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Null or empty input returns an empty string, and any exception from Encryptor.Decrypt is
        /// swallowed and also yields an empty string, so a corrupt value cannot be told apart from
        /// a missing one.
        /// </summary>
        private string GetValue(string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
                return string.Empty;

            try
            {
                return LorraTo.Security.Encryptor.Decrypt(encryptedValue);
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion
    }
    #endregion
}
