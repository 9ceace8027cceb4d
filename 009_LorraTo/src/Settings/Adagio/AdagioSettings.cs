/*
 * Adagio settings that add an export directory and an export file name to the common settings,
 * read from one OPTIONS entry and written back into the shared settings file. The XmlNode
 * constructor lets the base class parse the shared fields, then reads the two export elements.
 * Save reloads the whole file and finds the entry by Source. It then either appends a complete new
 * entry or updates the existing one in place before saving. Start and Stop do nothing.
 */
using System;
using System.Xml;

namespace LorraTo.Settings.Adagio
{
    public class AdagioSettings : WebConnectSettings
    {
        const string cELEMENT_EXPORTFILEDIRECTORY = "EXPORTFILEDIRECTORY";
        const string cELEMENT_EXPORTFILENAME = "EXPORTFILENAME";
        
        private ConnectDatabaseSettings connectDatabaseSettings;

        public string ExportFileDirectory { get; set; }

        public string ExportFileName { get; set; }

        public ConnectDatabaseSettings ConnectDatabaseSettings
        {
            get
            {
                return connectDatabaseSettings;
            }
            set
            {
                connectDatabaseSettings = value;
            }
        }

        public AdagioSettings() : base(WebConnectSettingsType.Adagio)
        {
        }

        public AdagioSettings(System.Xml.XmlNode node) : base(node, WebConnectSettingsType.Adagio)
        {
            // The base constructor already built DatabaseSettings for the Adagio type, so this
            // field holds that same object; after the parameterless constructor it stays null.
            connectDatabaseSettings = DatabaseSettings;
            // The null-conditional reads leave a property null when its element is absent, so
            // entries without these elements still load.
            ExportFileDirectory = node.SelectSingleNode(cELEMENT_EXPORTFILEDIRECTORY)?.InnerText;
            ExportFileName = node.SelectSingleNode(cELEMENT_EXPORTFILENAME)?.InnerText;
        }

        /// <summary>
        /// Only source, type, URL, IP and the two export values are written here; editing and
        /// inserting flags and view lists are left as they are in the file.
        /// </summary>
        public override void Save()
        {
            System.Xml.XmlDocument doc = WebConnectSettings.GetSettingsXml();
            System.Xml.XmlNode optionsNode = FindOptionsNode(doc, this.Source);

            // No entry with this Source exists yet, so a full OPTIONS element is built with
            // source, numeric type, URL, IP and both export values.
            if (optionsNode == null)
            {
                optionsNode = doc.CreateElement(OptionsNode);
                optionsNode.AppendChild(CreateSettingsNode(SourceNode, Source, doc));
                optionsNode.AppendChild(CreateSettingsNode(TypeNode, Convert.ToInt32(WebConnectSettingsType.Adagio).ToString(), doc));
                optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
                optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDIP, AcceptedIP, doc));
                optionsNode.AppendChild(CreateSettingsNode(cELEMENT_EXPORTFILEDIRECTORY, ExportFileDirectory, doc));
                optionsNode.AppendChild(CreateSettingsNode(cELEMENT_EXPORTFILENAME, ExportFileName, doc));

                // The new entry is appended as the last child of the ROOT element, after any
                // existing entries.
                doc.SelectSingleNode(RootNode).AppendChild(optionsNode);
            }
            else
            {
                // On an existing entry any missing export element is added.
                XmlNode exportDirectoryNode = optionsNode.SelectSingleNode(cELEMENT_EXPORTFILEDIRECTORY);
                if (exportDirectoryNode != null)
                {
                    exportDirectoryNode.InnerText = ExportFileDirectory;
                }
                else
                {
                    optionsNode.AppendChild(CreateSettingsNode(cELEMENT_EXPORTFILEDIRECTORY, ExportFileDirectory, doc));
                }
                XmlNode exportFileNameNode = optionsNode.SelectSingleNode(cELEMENT_EXPORTFILENAME);
                if (exportFileNameNode != null)
                {
                    exportFileNameNode.InnerText = ExportFileName;
                }
                else
                {
                    optionsNode.AppendChild(CreateSettingsNode(cELEMENT_EXPORTFILENAME, ExportFileName, doc));
                }

                // The accepted URL gets the same treatment, so an entry that only has ACCEPTEDIP
                // gains an ACCEPTEDURL element.
                XmlNode serverUrlNode = optionsNode.SelectSingleNode(cELEMENT_ACCEPTEDURL);
                if (serverUrlNode != null)
                {
                    serverUrlNode.InnerText = AcceptedUrl;
                }
                else
                {
                    optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
                }
                // ACCEPTEDIP is updated without a presence check, so an existing entry is expected
                // to have one.
                optionsNode.SelectSingleNode(cELEMENT_ACCEPTEDIP).InnerText = AcceptedIP;
            }

            // The whole reloaded document is written back, so other entries and root values stay
            // as they were in the file.
            doc.Save(OptionsLocation);
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }
    }
}
