/*
 * Locates and reads the global settings XML. The local file beside the executable may hold
 * /settings/settingsFileLocation naming another existing file, which is then read instead. A
 * missing local file yields an empty document or dictionary. ExtractSettingsFromXml turns each
 * named ID element into a GlobalSettingsObject, and RunGlobalSettingsForm opens the modal editor
 * for one company.
 */
using Veltato.UI.Forms;
using Veltato.UI.GlobalSettings.Forms;
using Veltato.UI.GlobalSettings.Objects;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Veltato.UI.GlobalSettings
{
    public static class GlobalSettingsManager
    {
        /// <summary>
        /// Other classes check this path for emptiness and existence before reading it.
        /// </summary>
        public static string LocalFileLocation = AppDomain.CurrentDomain.BaseDirectory + "globalsettings.xml";

        /// <summary>
        /// If the redirect node is absent or names a missing file, the local document itself is
        /// returned.
        /// </summary>
        public static XmlDocument GetXmlSettings()
        {
            XmlDocument settingsXml = new XmlDocument();

            if (File.Exists(GlobalSettingsManager.LocalFileLocation))
            {
                settingsXml.Load(GlobalSettingsManager.LocalFileLocation);

                XmlNode settingsFileNode = settingsXml.SelectSingleNode(String.Format("/{0}/{1}", "settings", "settingsFileLocation"));

                if (settingsFileNode != null && File.Exists(settingsFileNode.InnerText))
                {
                    string settingsFileLocation = settingsFileNode.InnerText;

                    XmlDocument editSettingsXml = new XmlDocument();
                    editSettingsXml.Load(settingsFileLocation);

                    return editSettingsXml;
                }
                else
                {
                    return settingsXml;
                }
            }
            else return new XmlDocument();
        }

        /// <summary>
        /// Same file resolution as GetXmlSettings, but returns settings keyed by company ID.
        /// </summary>
        public static Dictionary<string, GlobalSettingsObject> GetSettings()
        {
            XmlDocument settingsXml = new XmlDocument();

            if (File.Exists(GlobalSettingsManager.LocalFileLocation))
            {
                settingsXml.Load(GlobalSettingsManager.LocalFileLocation);
                Dictionary<string, GlobalSettingsObject> dict = new Dictionary<string, GlobalSettingsObject>();

                XmlNode settingsFileNode = settingsXml.SelectSingleNode(String.Format("/{0}/{1}", "settings", "settingsFileLocation"));

                if (settingsFileNode != null && File.Exists(settingsFileNode.InnerText))
                {
                    string settingsFileLocation = settingsFileNode.InnerText;

                    XmlDocument editSettingsXml = new XmlDocument();
                    editSettingsXml.Load(settingsFileLocation);

                    return ExtractSettingsFromXml(editSettingsXml);
                }
                else
                {
                    return ExtractSettingsFromXml(settingsXml);
                }
            }
            else return new Dictionary<string, GlobalSettingsObject>();
        }

        /// <summary>
        /// For example, an ID element named A holding a Server child with text s1 gives key A with
        /// field Server set to s1. ID elements without a name attribute are skipped, and a repeated
        /// name makes Dictionary.Add throw.
        /// </summary>
        public static Dictionary<string, GlobalSettingsObject> ExtractSettingsFromXml(XmlDocument xmlDoc)
        {
            Dictionary<string, GlobalSettingsObject> dict = new Dictionary<string, GlobalSettingsObject>();

            XmlNodeList editSettingsNodeList = xmlDoc.SelectNodes("//" + "ID" + "[@name]");
            foreach (XmlNode node in editSettingsNodeList)
            {
                string companyID = node.Attributes["name"].Value;
                XmlNodeList sqlSettings = node.ChildNodes;

                GlobalSettingsObject settingsObj = new GlobalSettingsObject();
                foreach (XmlNode n in sqlSettings)
                {
                    settingsObj.CompanyID = companyID;
                    // Field names come from child element names, and each child's whole inner text
                    // is the value.
                    settingsObj.SetField(n.Name, n.InnerText);
                }

                dict.Add(companyID, settingsObj);
            }

            return dict;
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes, so GetConnection can retest right after the
        /// user edits.
        /// </summary>
        public static void RunGlobalSettingsForm(string companyID, Form editSettingsForm = null)
        {
            GlobalSettingsForm frm = new GlobalSettingsForm(companyID, editSettingsForm);
            frm.ShowDialog();
        }
    }
}
