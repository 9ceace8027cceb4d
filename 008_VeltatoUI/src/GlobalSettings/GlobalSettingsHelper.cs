/*
 * Reads and writes the connection settings XML. The local file at
 * GlobalSettingsManager.LocalFileLocation holds /settings/editSettingsFileLocation, which is the
 * path of the edit file containing the ID elements. GetEditSettingsXmlDocument follows that path,
 * and SaveSettingsToXmlFile picks a target from it and rewrites that file from the settings
 * dictionary. ExtractSQLConnection reads the fields of one ID and, when the ID is missing, opens
 * the settings form and tries again. Passwords go through Encryptor when written and are decrypted
 * when read.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections.Generic;
using Veltato.UI.GlobalSettings.Objects;
using Veltato.UI.Tools;

namespace Veltato.UI.GlobalSettings
{
    internal class GlobalSettingsHelper
    {
        /// <summary>
        /// FileMode.Create overwrites any existing file. The document is written with two-space
        /// indentation and CRLF line endings, and the inner using disposes the writer before the
        /// stream is closed.
        /// </summary>
        internal static void SaveXmlFile(string filePath, XmlDocument xmlDoc)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = ("  ");
                settings.NewLineChars = ("\r\n");
                settings.NewLineHandling = NewLineHandling.Replace;

                using (XmlWriter writer = XmlWriter.Create(fs, settings))
                {
                    xmlDoc.Save(writer);
                }
            }
        }

        /// <summary>
        /// Returns false only for No; Yes returns true.
        /// </summary>
        internal static bool RetryConnectionPrompt()
        {
            DialogResult result = MessageBox.Show("Warning. Your system cannot access the database. Would you like to check the current settings?",
                                                        "Connection Error",
                                                        MessageBoxButtons.YesNo);
            if (result == DialogResult.No)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false only for Cancel; OK returns true.
        /// </summary>
        internal static bool SettingsInfoMissingPrompt()
        {
            DialogResult result = MessageBox.Show("There is no connection information for the given company. Would you like to set the connection settings?",
                                                        "Connection Error",
                                                        MessageBoxButtons.OKCancel);
            if (result == DialogResult.Cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// For a found ID, fields are copied from the child elements present, with the password
        /// decrypted; a missing element leaves its field unset, which GetField reports as empty.
        /// For a missing ID, OK runs the settings form for that ID and the lookup recurses on
        /// freshly loaded XML, so it repeats until the ID exists or the user cancels. Cancel throws
        /// an exception that the catch turns into a message followed by Environment.Exit(0). Any
        /// other exception in that path ends the process the same way.
        /// </summary>
        internal static GlobalSettingsObject ExtractSQLConnection(XmlDocument xmlDoc, string companyID)
        {
            XmlNode companyNode = xmlDoc.SelectSingleNode(string.Format("//ID[@name={0}]", Forms.ConnectionSettingsForm.ToXPathLiteral(companyID)));
            GlobalSettingsObject gblSettings = new GlobalSettingsObject();
            if (companyNode != null)
            {
                XmlNode serverNode = companyNode.SelectSingleNode("Server");
                if (serverNode != null)
                    gblSettings.SetField("Server", serverNode.InnerText);

                XmlNode databaseNode = companyNode.SelectSingleNode("Database");
                if (databaseNode != null)
                    gblSettings.SetField("Database", databaseNode.InnerText);

                XmlNode userNode = companyNode.SelectSingleNode("User");
                if (userNode != null)
                    gblSettings.SetField("User", userNode.InnerText);

                Encryptor encrypt = new Encryptor();
                XmlNode passwordNode = companyNode.SelectSingleNode("Password");
                if (passwordNode != null)
                    gblSettings.SetField("Password", encrypt.Decrypt(passwordNode.InnerText));
            }
            else
            {
                try
                {
                    if (SettingsInfoMissingPrompt())
                    {
                        GlobalSettingsManager.RunGlobalSettingsForm(companyID, new Forms.ConnectionSettingsForm());
                        return ExtractSQLConnection(GlobalSettingsManager.GetXmlSettings(), companyID);
                    }
                    else
                    {
                        throw new Exception(string.Format("No SQL login information found for the Company ID ({0}).", companyID));
                    }

                }
                catch (Exception err)
                {
                    MessageBox.Show(err.Message);
                    Environment.Exit(0);
                }
            }

            return gblSettings;
        }

        /// <summary>
        /// Always returns a document. When the local file has no editSettingsFileLocation element,
        /// or that path does not exist, the result is an empty XmlDocument on which ID queries find
        /// nothing. The local file itself is loaded unconditionally, so it must exist.
        /// </summary>
        internal static XmlDocument GetEditSettingsXmlDocument()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GlobalSettingsManager.LocalFileLocation);

            XmlNode editSettingsNode = xmlDoc.SelectSingleNode(string.Format("/{0}/{1}", 
                                                                    "settings",
                                                                    "editSettingsFileLocation"));

            XmlDocument xmlDocEdit = new XmlDocument();
            if ((editSettingsNode != null) && (File.Exists(editSettingsNode.InnerText)))
            {
                xmlDocEdit.Load(editSettingsNode.InnerText);
            }
            else
            {
                xmlDocEdit = new XmlDocument();
            }

            return xmlDocEdit;
        }

        /// <summary>
        /// Returns true after writing, and false after a cancelled prompt or any exception, which
        /// is shown as "Error: " plus its message. The whole target file is rebuilt from the
        /// dictionary, so IDs missing from the dictionary disappear from the file.
        /// </summary>
        internal static bool SaveSettingsToXmlFile(Dictionary<string, Dictionary<string, string>> settings)
        {
            try
            {
                // Get the location of the shared file first and determine where to save
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(GlobalSettingsManager.LocalFileLocation);
                XmlNode editSettingsNode = xmlDoc.SelectSingleNode(string.Format("/{0}/{1}",
                                                                    "settings",
                                                                    "editSettingsFileLocation"));

                string locationToSave;
                // Choosing the target: an existing edit file is reused. A configured but missing
                // path goes through CreateFilePath, so a folder gets globalsettings.xml appended.
                // With no path configured, the user may save over the local file instead.
                if ((editSettingsNode != null) && (File.Exists(editSettingsNode.InnerText)))
                {
                    locationToSave = editSettingsNode.InnerText;
                }
                else if (editSettingsNode != null)
                {
                    locationToSave = CreateFilePath(editSettingsNode.InnerText);
                }
                else
                {
                    DialogResult result = MessageBox.Show("File could not be saved at the choosen location. Save locally instead?",
                                                        "Saving",
                                                        MessageBoxButtons.OKCancel);

                    if (result == DialogResult.Cancel)
                    {
                        return false;
                    }

                    locationToSave = GlobalSettingsManager.LocalFileLocation;
                }

                // Create the xml doc
                XmlDocument xmlDocEdit = new XmlDocument();

                // Both location elements are set to the target. When the target is the local file,
                // the next GetEditSettingsXmlDocument call therefore finds the edit path pointing
                // back at the same file.
                XmlNode xmlNodeParent = xmlDocEdit.CreateElement("settings");
                xmlDocEdit.AppendChild(xmlNodeParent);

                XmlNode xmlNodeLocationLocal = xmlDocEdit.CreateElement("settingsFileLocation");
                xmlNodeLocationLocal.InnerText = locationToSave;
                xmlNodeParent.AppendChild(xmlNodeLocationLocal);

                XmlNode xmlNodeLocation = xmlDocEdit.CreateElement("editSettingsFileLocation");
                xmlNodeLocation.InnerText = locationToSave;
                xmlNodeParent.AppendChild(xmlNodeLocation);                

                // Loop through all of the IDs
                foreach (KeyValuePair<string, Dictionary<string, string>> kvp in settings)
                {
                    // Add the ID Node
                    XmlNode xmlNodeID = xmlDocEdit.CreateElement("ID");
                    XmlAttribute xmlAttrID = xmlDocEdit.CreateAttribute("name");
                    xmlAttrID.Value = kvp.Key;

                    xmlNodeID.Attributes.Append(xmlAttrID);
                    xmlNodeParent.AppendChild(xmlNodeID);

                    // Loop through the settings for the given ID
                    foreach (KeyValuePair<string, string> subKvp in kvp.Value)
                    {
                        // Each field key becomes an element name, with the value as its text; only
                        // the Password value is encrypted before writing.
                        XmlNode xmlNodeSetting = xmlDocEdit.CreateElement(subKvp.Key);

                        string valueToSet = subKvp.Value;

                        if (subKvp.Key == "Password")
                        {
                            Encryptor encrypt = new Encryptor();
                            valueToSet = encrypt.Encrypt(subKvp.Value);
                        }

                        xmlNodeSetting.InnerText = valueToSet;

                        xmlNodeID.AppendChild(xmlNodeSetting);
                    }
                }

                GlobalSettingsHelper.SaveXmlFile(locationToSave, xmlDocEdit);

                return true;
            }
            catch (Exception err)
            {
                MessageBox.Show("Error: " + err.Message);
                return false;
            }
        }

        /// <summary>
        /// Maps a configured path to a file path. An empty path gives the local settings path.
        /// "C:\cfg\a.xml" is returned as is, and "C:\cfg\" becomes "C:\cfg\globalsettings.xml".
        /// "C:\cfg" gets a backslash added, giving the same result. The ".xml" test is
        /// case-sensitive.
        /// </summary>
        public static string CreateFilePath(string path)
        {
            if (path == string.Empty)
            {
                return GlobalSettingsManager.LocalFileLocation;
            }
            else if ((path.Length >= 4) && (path.Substring(path.Length - 4, 4) == ".xml"))
            {
                return path;
            }
            else if ((path.Length >= 1) && (path.Substring(path.Length - 1, 1) == "\\"))
            {
                return string.Format("{0}globalsettings.xml", path);
            }
            else
            {
                return string.Format("{0}\\globalsettings.xml", path);
            }
        }

        /// <summary>
        /// Creates the folder only when it is missing and the path does not end in ".xml". A
        /// failure is shown in a message box and is not rethrown.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path) && (path.Length < 4 || path.Substring(path.Length - 4, 4) != ".xml"))
            {
                try
                {
                    DirectoryInfo di = Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }
    }
}
