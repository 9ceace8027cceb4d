/*
 * Collects an encrypted request, possibly arriving in several chunks, and turns it into XML for
 * subclasses to read. The constructor and AppendData grow one byte buffer. IsComplete decrypts the
 * whole buffer with the key from WebConnectSettings.GetRealKey to check whether it already ends in
 * the closing tag. GetDocument decrypts it again and parses only the last message in it.
 * SetParameters copies the root's children into Parameters, and the protected helpers let a
 * subclass's Process fill the request fields from nodes.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LorraTo.Bridges;
using LorraTo.Security;
using LorraTo.Settings;

namespace LorraTo
{
	/// <summary>
	/// Nothing in this class assigns the request fields below, so they keep their defaults until a
	/// subclass sets them.
	/// </summary>
	public abstract class AltezoInput
	{
		#region Constants

		/// <summary>
		/// Closing tag used both to detect a finished transmission and to split the decrypted text
		/// into separate messages.
		/// </summary>
		private const string cEND = "</XML>";

		//xml
		protected const string cROOT = "XML";
		protected const string cXML_SOURCE = "SOURCE";
		protected const string cXML_INPUTTYPE = "INPUTTYPE";
		protected const string cXML_CTYPE = "TYPE";
		protected const string cXML_FIELD = "FIELD";
		protected const string cXML_NAME = "NAME";
		protected const string cXML_VALUE = "VALUE";
		protected const string cXML_VIEW = "VIEW";
		protected const string cXML_PARAMS = "PARAM";
		protected const string cXML_PAGE = "PAGE";
		protected const string cXML_FIELDS = "LIST";
		protected const string cXML_GROUPBY = "GROUPBY";
		protected const string cXML_KEY = "KEY";
		protected const string cXML_SORT = "SORT";
		protected static char[] cXML_PAGESEPARATOR = new char[] { ',' };

		#endregion
		#region Members

		private static System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("iso-8859-1");

		private byte[] mData;

		protected string mstrSource;
		protected string mstrView;
		protected int miPage;
		protected int miEntriesPerPage;
		protected string mstrFilter;
		protected string[] mstrFields;
		protected string[] mstrGroupBy;
		protected string mstrKey;
		protected Sort[] mSorts;

		#endregion

		protected ConnectionType mType;
		protected InputType inputType;

		public abstract void Process();

		#region Properties

		public string View { get { return mstrView; } }
		public int Page { get { return miPage; } }
		public int EntriesPerPage { get { return miEntriesPerPage; } }
		public string Filter { get { return mstrFilter; } }
		public string[] Fields { get { return mstrFields; } }
		public string[] GroupByFields { get { return mstrGroupBy; } }
		public string Key { get { return mstrKey; } }
		public Sort[] SortTypes { get { return mSorts; } }
		public byte[] Data { get { return mData; } }
		public string Source { get { return mstrSource; } }
		public InputType InputType { get { return inputType; } }
		public ConnectionType Type { get { return mType; } }
		public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

		#endregion

		#region Constructor

		public AltezoInput(byte[] data)
		{
			mData = WebEncryptor.TrimData(data);
		}

		/// <summary>
		/// Adds a received chunk after the bytes held so far, so chunks must arrive in order; the
		/// whole buffer is decrypted again on every IsComplete or GetDocument call.
		/// </summary>
		public void AppendData(byte[] data)
		{
			var dataBytes = new List<byte>();
			dataBytes.AddRange(mData);
			dataBytes.AddRange(data);

			mData = dataBytes.ToArray();
		}

		#endregion

		public bool IsComplete()
		{
			var decrypted = WebEncryptor.DecryptToString(mData, WebConnectSettings.GetRealKey());

			// An empty decryption is treated as an error, not as a message that is still
			// incomplete.
			if (string.IsNullOrEmpty(decrypted))
				throw new System.Exception("Empty data received.");

			// Trailing whitespace is ignored: for "<XML><A>1</A></XML>  " the last six non-blank
			// characters are "</XML>", so the result is true.
			if (decrypted.Length > cEND.Length && decrypted.TrimEnd().Substring(decrypted.TrimEnd().Length - cEND.Length).Equals(cEND))
				return true;
			else
				return false;
		}

		public XmlDocument GetDocument()
		{
			string decrypted = WebEncryptor.DecryptToString(mData, WebConnectSettings.GetRealKey()).TrimEnd();

			XmlDocument document = new XmlDocument();

			string[] separator = { cEND };
			// Only the last message is kept: "<XML>a</XML><XML>b</XML>" splits into "<XML>a" and
			// "<XML>b", and the tag is put back on the second to give "<XML>b</XML>".
			string[] split = decrypted.Split(separator, StringSplitOptions.RemoveEmptyEntries);

			decrypted = split[split.Length - 1] + cEND;
			decrypted.TrimStart();
			document.LoadXml(decrypted);

			return document;
		}

		protected void SetParameters()
		{
			var doc = this.GetDocument();
			// The root element must be named XML; each of its direct children becomes one entry.
			var root = doc.SelectSingleNode(cROOT);
			foreach (XmlNode node in root.ChildNodes)
			{
				var name = node.Name;
				// InnerXml keeps child markup, so a nested element yields its XML text rather than
				// just its text content.
				var nodeVal = node.InnerXml;
				// A repeated element name overwrites the earlier value: <P>1</P><P>2</P> leaves
				// Parameters["P"] as "2".
				if (!Parameters.ContainsKey(name)) 
					Parameters.Add(name, nodeVal);
				else
					Parameters[name] = nodeVal;
			}
		}

		protected string GetInnerText(XmlNode node, string nodeName, object oDefault)
		{
			string result = GetInnerText(node, nodeName);

			// A missing node and an empty one both yield the default, so a call with "PAGE" and 1
			// returns "1" when no PAGE child has text; oDefault must not be null.
			if (result.Equals(string.Empty))
				result = oDefault.ToString();

			return result;
		}

		protected string GetInnerText(XmlNode node, string nodeName)
		{
			XmlNode returnNode = node.SelectSingleNode(nodeName);

			if (returnNode == null)
				return string.Empty;

			return returnNode.InnerText;
		}

		protected bool NodeExists(XmlNode node, string nodeName)
		{
			return node.SelectSingleNode(nodeName) != null;
		}

		protected string[] GetFields(XmlNode node)
		{
			// A null list node gives an empty array rather than an error.
			if (node == null)
				return new string[0];

			XmlNodeList fieldNodes;

			List<string> fields = new List<string>();

			fieldNodes = node.SelectNodes(cXML_FIELD);

			foreach (XmlNode fieldNode in fieldNodes)
			{
				XmlNode nameNode = fieldNode.SelectSingleNode(cXML_NAME);

				// One FIELD without a NAME aborts the whole list; names that are accepted keep
				// document order.
				if (nameNode != null && !string.IsNullOrEmpty(nameNode.InnerText))
				{
					fields.Add(nameNode.InnerText);
				}
				else
				{
					throw new Exception("Field with no name included in XML.");
				}
			}

			return fields.ToArray();
		}
	}
}
