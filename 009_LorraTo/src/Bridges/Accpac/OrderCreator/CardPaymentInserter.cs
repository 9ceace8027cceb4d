using System.Xml;
using LorraTo.Security;
using LorraTo.Settings.Accpac;

namespace LorraTo.Bridges.Accpac.OrderCreator
{
	/// <summary>
	/// Adds the card authorization of a web order (its AUTHORIZATION element) to the order's optional fields,
	/// under the card payment code of the connection.
	/// </summary>
	internal class CardPaymentInserter : IPaymentInserter
	{
		public string Name { get { return "Card payment"; } }

		public bool InsertOrderAuthorization(XmlNode nodeHeader, AccpacServerOptions accpacOpts)
		{
			XmlNode authorization = nodeHeader.SelectSingleNode("AUTHORIZATION");
			if (authorization == null) return false;
			nodeHeader.RemoveChild(authorization);
			if (string.IsNullOrWhiteSpace(authorization.InnerText)) return false;

			XmlElement optionalField = nodeHeader.OwnerDocument.CreateElement("OE0522");
			optionalField.AppendChild(nodeHeader.OwnerDocument.CreateElement("OPTFIELD")).InnerText = Encryptor.Decrypt(accpacOpts.CardPaymentCode);
			optionalField.AppendChild(nodeHeader.OwnerDocument.CreateElement("VALUE")).InnerText = authorization.InnerText;
			nodeHeader.AppendChild(optionalField);
			return true;
		}
	}
}
