/*
 * Contract for named inserters that add an order authorization from a header node.
 */
using System.Xml;
using LorraTo.Settings.Accpac;

namespace LorraTo.Bridges.Accpac.OrderCreator
{
	public interface IPaymentInserter
	{
		string Name { get; }
	
		bool InsertOrderAuthorization(XmlNode nodeHeader, AccpacServerOptions accpacOpts);
	}
}
