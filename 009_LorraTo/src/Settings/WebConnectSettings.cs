using System;
using System.Collections.Generic;
using System.Xml;
using LorraTo.Security;

namespace LorraTo.Settings
{
	/// <summary>
	/// The base class and interface for all Altezo Connect Settings (Accpac, ODBC, Adagio, or MSSQL)
	/// </summary>
	public abstract class WebConnectSettings
	{
		/// <summary>
		/// Resolved once from the application base directory, so every static reader and writer
		/// below shares this one file unless the field is reassigned.
		/// </summary>
		public static string OptionsLocation = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PortalSetup.xml");

		internal const string SourceNode = "SOURCE";
		internal const string RootNode = "ROOT";
		internal const string OptionsNode = "OPTIONS";
		internal const string TypeNode = "TYPE";
		internal const string UpdatableViewsNode = "UPDATEABLEVIEWS";
		internal const string AllowEditingNode = "ALLOWEDITING";
		internal const string InsertableViewsNode = "INSERTABLEVIEWS";
		internal const string AllowInsertingNode = "ALLOWINSERTING";
		const string cELEMENT_VIEW = "VIEW";
		const string cELEMENT_VIEWNAME = "NAME";
		const string cELEMENT_FIELDNAME = "FIELD";

		internal const string cELEMENT_ACCEPTEDIP = "ACCEPTEDIP";
		internal const string cELEMENT_ACCEPTEDURL = "ACCEPTEDURL";
		internal const string cELEMENT_PORT = "PORT";
		internal const string cELEMENT_LOGGING = "LOGGING";
		internal const string cELEMENT_DAYSTOKEEPLOG = "DAYSTOKEEPLOG";

		const string cELEMENT_KEY = "KEY";

		#region VARIABLES
		const string webkey = "WEB_KEY_PLACEHOLDER";

		protected string source;
		WebConnectSettingsType settingsType;
		String mstrAcceptedUrl;
		String mstrAcceptedIP;
		Boolean mallowEditing;
		List<UpdateableView> updateableViews;
		#endregion

        #region ABSTRACTS
        public abstract void Save();
		public abstract void Start();
		public abstract void Stop();
		#endregion

		#region STATIC METHODS

		/// <summary>
		/// The path argument is not used; the document always comes from OptionsLocation. Each
		/// OPTIONS element anywhere in the file becomes one settings object, in document order, and
		/// an unknown TYPE throws from the factory.
		/// </summary>
		public static List<WebConnectSettings> GetServerSettings(string strFilePath)
		{
			//Get the XmlDocument
			XmlDocument xml = GetSettingsXml();

			//Create a Server Setting for each Option in the Options Node
			List<WebConnectSettings> serverSettings = new List<WebConnectSettings>();
			XmlNodeList serverOptionsList = xml.GetElementsByTagName(WebConnectSettings.OptionsNode);

			foreach (XmlNode server in serverOptionsList)
			{
				WebConnectSettings settings = WebConnectSettingsFactory.LoadSettings(server);
				serverSettings.Add(settings);
			}

			return serverSettings;
		}

		public static List<WebConnectSettings> GetServerSettings()
		{
			return GetServerSettings(OptionsLocation);
		}

		public static XmlDocument GetSettingsXml()
		{
			XmlDocument xml = new XmlDocument();

			xml.Load(OptionsLocation);

			return xml;
		}

		/// <summary>
		/// Finds the OPTIONS node whose SOURCE matches the given source
		/// </summary>
		internal static XmlNode FindOptionsNode(XmlDocument doc, string sourceName)
		{
			string wanted = sourceName ?? string.Empty;
			foreach (XmlNode optionsNode in doc.SelectNodes("descendant::" + OptionsNode))
			{
				foreach (XmlNode sourceNode in optionsNode.SelectNodes(SourceNode))
				{
					if (sourceNode.InnerText == wanted)
					{
						return optionsNode;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Reads the stored KEY and runs it through Decrypt twice; both steps must succeed or the
		/// call throws. The initial bytes from webkey are always overwritten.
		/// </summary>
		public static byte[] GetRealKey()
		{
			byte[] key = System.Text.Encoding.ASCII.GetBytes(webkey);
			string savedKey = GetEncryptionKey();

			//this is double encrypted - this call gets the original enc key, then decrypts it, then sends it to another decrypt to get the real key
			string newKey = Encryptor.Decrypt(Encryptor.Decrypt(savedKey));
			key = System.Text.Encoding.ASCII.GetBytes(newKey);

			return key;
		}

		/// <summary>
		/// Encrypts the given key once and returns its ASCII bytes; the webkey bytes are
		/// overwritten here too.
		/// </summary>
		public static byte[] GetFakeKey(string realKey)
		{
			byte[] key = System.Text.Encoding.ASCII.GetBytes(webkey);

			string newKey = Encryptor.Encrypt(realKey);
			key = System.Text.Encoding.ASCII.GetBytes(newKey);

			return key;
		}

        /// <summary>
        /// Writes KEY and PORT directly under ROOT, creating each if absent. The values are stored
        /// as given, so callers must pass them already in the form GetEncryptionKey and
        /// GetConnectPort expect.
        /// </summary>
        public static void SaveEncryptionKey(string key, string port, string filePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(filePath);

			var keyNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_KEY);
			if (keyNode == null)
			{
				keyNode = doc.CreateElement(cELEMENT_KEY);
				doc.SelectSingleNode(RootNode).AppendChild(keyNode);
			}
			keyNode.InnerText = key;

			var portNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_PORT);
			if (portNode == null)
			{
				portNode = doc.CreateElement(cELEMENT_PORT);
				doc.SelectSingleNode(RootNode).AppendChild(portNode);
			}
			portNode.InnerText = port;

            doc.Save(filePath);
        }

		public static string GetEncryptionKey()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(OptionsLocation);

			// Throws if the document has no ROOT element; a missing KEY yields an empty string
			// instead.
			XmlNode keyNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_KEY);
			if (keyNode == null)
			{
				return string.Empty;
			}
			else
			{
				return keyNode.InnerText;
			}
		}

		public static int GetConnectPort()
		{
			int defaultPort = 8221;

			XmlDocument doc = new XmlDocument();
			doc.Load(OptionsLocation);

			XmlNode portNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_PORT);
			if(portNode != null)
			{
				int value = defaultPort;
				// The stored port is decrypted before parsing; anything that does not parse as an
				// int falls back to 8221.
				if (int.TryParse(Encryptor.Decrypt(portNode.InnerText), out value))
					return value;
			}

			return defaultPort;
		}

		public static bool IsLogging()
		{
			//defaults to true when logging is not in the config file, otherwise only a value of 1 turns it on
			XmlDocument doc = WebConnectSettings.GetSettingsXml();

			XmlNode logNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_LOGGING);
			if (logNode == null)
			{
				return true;
			}
			// Only the exact text "1" enables logging; "true" or " 1" read as off.
			return logNode.InnerText.Equals("1");
		}

		public static int GetDaysToKeepLog()
		{
			//default to 14 days
			XmlDocument doc = WebConnectSettings.GetSettingsXml();

			var daysNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_DAYSTOKEEPLOG);
			if (daysNode == null)
			{
				return 14;
			}
			// Convert.ToInt32 throws on non-numeric text, and an empty element also throws rather
			// than defaulting to 14.
			return Convert.ToInt32(daysNode.InnerText);
		}

		public static void SetLogging(bool isLogging)
		{
			XmlDocument doc = GetSettingsXml();

			XmlNode logNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_LOGGING);
			if (logNode == null)
			{
				logNode = doc.CreateElement(cELEMENT_LOGGING);
				doc.SelectSingleNode(RootNode).AppendChild(logNode);
			}
			string loggingValue;
			if (isLogging)
			{
				loggingValue = "1";
			}
			else
			{
				loggingValue = "0";
			}
			logNode.InnerText = loggingValue;
			doc.Save(OptionsLocation);
		}

		public static void SetDaysToKeepLog(int days)
		{
			XmlDocument doc = GetSettingsXml();

			//if the log node doesnt exist, make it
			XmlNode daysNode = doc.SelectSingleNode(RootNode).SelectSingleNode(cELEMENT_DAYSTOKEEPLOG);
			if (daysNode == null)
			{
				daysNode = doc.CreateElement(cELEMENT_DAYSTOKEEPLOG);
				doc.SelectSingleNode(RootNode).AppendChild(daysNode);
			}

			daysNode.InnerText = days.ToString(); 

			doc.Save(OptionsLocation);
		}
		#endregion

		#region PROPERTIES
		/// <summary>
		/// The Source the WebConnect Viewer should use to load the correct WebConnect Controller
		/// </summary>
	    public string Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		/// <summary>
		/// The Type of WebConnect Settings this is. Based on the WebConnect Viewer, currently supporting Accpac, ODBC, Adagio, and MSSQL
		/// </summary>
		public WebConnectSettingsType SettingsType
		{
			get { return settingsType; }
		}
		/// <summary>
		/// The accepted URL that we should allow to connect to this source.
		/// </summary>
		public String AcceptedUrl
		{
			get { return mstrAcceptedUrl; }
			set { mstrAcceptedUrl = value; }
		}
		/// <summary>
		/// The IP Address that we should allow to connect to this source.
		/// </summary>
		public String AcceptedIP
		{
			get { return mstrAcceptedIP; }
			set { mstrAcceptedIP = value; }
		}

		/// <summary>
		/// Whether or not editing is allowed at all for this connection
		/// </summary>
		public Boolean AllowEditing
		{
			get { return mallowEditing; }
			set { mallowEditing = value; }
		}

		/// <summary>
		/// This is the list of views that allow editing, and the fields that allow editing for each of those views
		/// </summary>
		public List<UpdateableView> UpdateableViews
		{
			get { return updateableViews; }
		}

		/// <summary>
		/// Whether or not inserting is a allowed at all for this connection
		/// </summary>
		public Boolean AllowInserting { get; set; }

		/// <summary>
		/// This is the list of views that allow inserting
		/// </summary>
		public List<InsertableView> InsertableViews { get; set; }

		/// <summary>
		/// Any database connection settings need to be in this property.
		/// </summary>
		public ConnectDatabaseSettings DatabaseSettings { get; set; }

		#endregion

		#region Constructor
		public WebConnectSettings(WebConnectSettingsType type)
		{
			settingsType = type;
			updateableViews = new List<UpdateableView>();
			InsertableViews = new List<InsertableView>();
		}
		#endregion
		
		/// <summary>
		/// Builds settings from one OPTIONS element. SOURCE and ACCEPTEDIP are required; a missing
		/// one throws a NullReferenceException.
		/// </summary>
		public WebConnectSettings(System.Xml.XmlNode node, WebConnectSettingsType type)
		{
			settingsType = type;

			#region Unencrypted Database Settings
			if (settingsType == WebConnectSettingsType.Accpac ||
                settingsType == WebConnectSettingsType.Adagio ||
                settingsType == WebConnectSettingsType.MSSQL)
            {
				// ODBC is excluded here, so its DatabaseSettings stays null.
				DatabaseSettings = new ConnectDatabaseSettings(node);
			}
			#endregion

			source = node.SelectSingleNode(SourceNode).InnerXml;

			//Adding this to replace ACCEPTEDIP, because that did not account for URL addresses (like with cloud implementations)
			XmlNode acceptedUrl = node.SelectSingleNode(cELEMENT_ACCEPTEDURL);
			if (acceptedUrl != null)
			{
				mstrAcceptedUrl = acceptedUrl.InnerText;
			}
			else //If elemenet exists, and its empty, just keep it empty. This is for updating older versions.
			{
				// Older files without ACCEPTEDURL fall back to the IP value, so the URL is never
				// left null when ACCEPTEDIP exists.
				mstrAcceptedUrl = node.SelectSingleNode(cELEMENT_ACCEPTEDIP).InnerText;
			}

			//keep AcceptedIP in addition to format for older versions of Server
			mstrAcceptedIP = node.SelectSingleNode(cELEMENT_ACCEPTEDIP).InnerText;
			if(node.SelectSingleNode(AllowEditingNode) != null)
			{
				// The flag is stored as an integer, so any nonzero number means true; "true" would
				// throw.
				mallowEditing = Convert.ToBoolean(Convert.ToInt32(node.SelectSingleNode(AllowEditingNode).InnerText));
			}
			else
			{
				mallowEditing = false;
			}

			updateableViews = new List<UpdateableView>();

			LoadUpdateableViews(node);

			if (node.SelectSingleNode(AllowInsertingNode) != null)
			{
				AllowInserting = Convert.ToBoolean(Convert.ToInt32(node.SelectSingleNode(AllowInsertingNode).InnerText));
			}
			else
			{
				AllowInserting = false;
			}

			InsertableViews = new List<InsertableView>();
			LoadInsertableViews(node);
		}

		#region Save functions
		protected XmlNode CreateSettingsNode(string nodeName, string value, XmlDocument doc)
		{
			XmlNode node = doc.CreateElement(nodeName);
			node.InnerText = value;
			return node;
		}

		/// <summary>
		/// Fields with a null or empty name are skipped, so a view can be written with only its
		/// NAME child.
		/// </summary>
		protected XmlNode CreateUpdateableViewsNode(XmlDocument doc)
		{
			System.Xml.XmlNode UpdateableViews = CreateSettingsNode(UpdatableViewsNode, "", doc);
			foreach (UpdateableView item in this.UpdateableViews)
			{
				System.Xml.XmlNode viewNode = CreateSettingsNode(cELEMENT_VIEW, "", doc);
				viewNode.AppendChild(CreateSettingsNode(cELEMENT_VIEWNAME, item.ViewID, doc));
				foreach (ViewField field in item.Fields)
				{
					if (!string.IsNullOrEmpty(field.FieldName))
					{
						System.Xml.XmlNode fieldNode = CreateSettingsNode(cELEMENT_FIELDNAME, field.FieldName, doc);
						viewNode.AppendChild(fieldNode);
					}
				}
				UpdateableViews.AppendChild(viewNode);
			}
			return UpdateableViews;
		}

		protected XmlNode CreateInsertableViewsNode(XmlDocument doc)
		{
			System.Xml.XmlNode InsertableViews = CreateSettingsNode(InsertableViewsNode, "", doc);
			foreach (InsertableView item in this.InsertableViews)
			{
				System.Xml.XmlNode viewNode = CreateSettingsNode(cELEMENT_VIEW, "", doc);
				viewNode.AppendChild(CreateSettingsNode(cELEMENT_VIEWNAME, item.ViewID, doc));
				InsertableViews.AppendChild(viewNode);
			}
			return InsertableViews;
		}
		#endregion

		#region Delete Functions
		/// <summary>
		/// Delete this specific Settings Object from the Settings file
		/// </summary>
		public void Delete()
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(OptionsLocation);
			XmlNode optionsNode = FindOptionsNode(doc, this.Source);
			if (optionsNode != null)
			{
				// Removes the node from whichever element contains it.
				optionsNode.ParentNode.RemoveChild(optionsNode);
			}
			// The file is rewritten even when no matching source was found.
			doc.Save(OptionsLocation);
		}
		#endregion

		/// <summary>
		/// ToString Override
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Source holds encrypted text, so it is decrypted for display.
			return Encryptor.Decrypt(Source);
		}
		#region load views
		void LoadUpdateableViews(XmlNode node)
		{
			XmlNode updateableViewsNode = node.SelectSingleNode(UpdatableViewsNode);
			if (updateableViewsNode != null)
			{
				XmlNodeList viewNodes = updateableViewsNode.SelectNodes(cELEMENT_VIEW);
				foreach (XmlNode viewNode in viewNodes)
				{
					UpdateableView view = new UpdateableView(viewNode);
					updateableViews.Add(view);
				}
			}
		}

		void LoadInsertableViews(XmlNode node)
		{
			XmlNode insertableViewsNode = node.SelectSingleNode(InsertableViewsNode);
			if (insertableViewsNode != null)
			{
				XmlNodeList viewNodes = insertableViewsNode.SelectNodes(cELEMENT_VIEW);
				foreach (XmlNode viewNode in viewNodes)
				{
					InsertableView view = new InsertableView(viewNode);
					InsertableViews.Add(view);
				}
			}
		}
		#endregion
    }
}
