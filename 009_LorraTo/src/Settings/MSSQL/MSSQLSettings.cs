/*
 * MSSQL settings that keep only the common fields. The XmlNode constructor relies on the base
 * class to parse them and build DatabaseSettings. Save writes source, type, accepted URL and IP
 * back into the shared settings file, matching the entry by Source. Start and Stop do nothing.
 */
using System;
using System.Xml;

namespace LorraTo.Settings.MSSQL
{
	public class MSSQLSettings : WebConnectSettings
	{
		private ConnectDatabaseSettings connectDatabaseSettings;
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

		/// <summary>
		/// Called by MSSQL Option - there are no parameters for MSSQL
		/// </summary>
		public MSSQLSettings() : base(WebConnectSettingsType.MSSQL)
		{
		}

		/// <summary>
		/// Called when Altezo Service Starts
		/// </summary>
		public MSSQLSettings(System.Xml.XmlNode node) : base(node, WebConnectSettingsType.MSSQL)
		{
			// This is the same object the base constructor built for the MSSQL type; after the
			// parameterless constructor it stays null.
			connectDatabaseSettings = DatabaseSettings;
		}

		public override void Save()
		{
			System.Xml.XmlDocument doc = WebConnectSettings.GetSettingsXml();
			System.Xml.XmlNode optionsNode = FindOptionsNode(doc, this.Source);

			// A new entry gets source, numeric type, URL and IP only; editing and inserting flags
			// and view lists are not written by this Save.
			if (optionsNode == null)
			{
				optionsNode = doc.CreateElement(OptionsNode);
				optionsNode.AppendChild(CreateSettingsNode(SourceNode, Source, doc));
				optionsNode.AppendChild(CreateSettingsNode(TypeNode, Convert.ToInt32(WebConnectSettingsType.MSSQL).ToString(), doc));
				optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
				optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDIP, AcceptedIP, doc));

				doc.SelectSingleNode(RootNode).AppendChild(optionsNode);
			}
			else
			{
				XmlNode serverUrlNode = optionsNode.SelectSingleNode(cELEMENT_ACCEPTEDURL);
				if (serverUrlNode != null)
				{
					serverUrlNode.InnerText = AcceptedUrl;
				}
				else
				{
					// An entry that lacks ACCEPTEDURL gains one, while other existing elements are
					// left untouched.
					optionsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
				}
				// Assumes the existing entry already has an ACCEPTEDIP element.
				optionsNode.SelectSingleNode(cELEMENT_ACCEPTEDIP).InnerText = AcceptedIP;
			}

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
