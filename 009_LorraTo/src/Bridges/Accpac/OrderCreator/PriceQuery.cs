/*
 * Prices each OE0500/ITEM line of the REQUEST order using the price list and currency read from
 * its CUSTOMER record, and returns one result per line holding the item, the price list and the
 * unit price. Both the customer lookup and each price lookup go through Read, which builds a
 * one-record query document and deserializes it through a super view. The DB link must load before
 * the customer super view is built. A missing customer or a missing price throws, so no output is
 * returned for a partly priced order.
 */
using System;
using System.Xml;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Core.SuperViews;
using Veltato.Sage300.Core.SuperViews.IC.Pricing;
using Veltato.Sage300.Serializer;
using LorraTo.Settings;

namespace LorraTo.Bridges.Accpac.OrderCreator
{
    /// <summary>
    /// Bridge to use serializer from serializer library
    /// </summary>
    internal class PriceQuery : AccpacViewBridge
    {
        protected const string ParameterKey = "REQUEST";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opts"></param>
        /// <param name="input"></param>
        public PriceQuery(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        { }

        /// <summary>
        /// Prices the lines (OE0500 ITEM) of the order in REQUEST from the price list and currency of its CUSTOMER.
        /// </summary>
        public override System.Xml.XmlDocument GetOutput()
        {
            if (Input.Parameters.ContainsKey(ParameterKey) == false)
            {
                throw new Exception("REQUEST not present in Xml.");
            }
            XmlDocument request = new XmlDocument();
            // With no resolver, external resources referenced by the request are not fetched while
            // it loads.
            request.XmlResolver = null;
            request.LoadXml(Input.Parameters[ParameterKey]);
            if (!LoadDBLink())
            {
                throw new Exception("Unable to create dbLink.");
            }

            XmlNode nodeCustomer = request.DocumentElement.SelectSingleNode("CUSTOMER");
            // A request without CUSTOMER is still looked up, with an empty id.
            string customerId = nodeCustomer == null ? string.Empty : nodeCustomer.InnerText;
            // Asks only for the price list and currency, the two values the price lookups need.
            XmlNode customer = Read(new ConcreteSuperView(AccpacOptions.Session, "AR0024", DBLink), "IDCUST", new[] { customerId }, "PRICELIST", "CODECURN");
            if (customer == null)
            {
                throw new Exception(string.Format("Customer {0} does not exist.", customerId));
            }
            string priceList = customer["PRICELIST"].InnerText, currency = customer["CODECURN"].InnerText;

            AltezoQueryOutput output = new AltezoQueryOutput(Input);
            ICPricing pricing = new ICPricing(AccpacOptions.Session);
            try
            {
                foreach (XmlNode line in request.DocumentElement.SelectNodes("OE0500/ITEM"))
                {
                    // The space-separated keys pair with the values by position: ITEMNO gets the
                    // item text, then PRICELIST, then CURRENCY.
                    XmlNode price = Read(pricing, "ITEMNO PRICELIST CURRENCY", new[] { line.InnerText, priceList, currency }, "UNITPRICE");
                    if (price == null)
                    {
                        throw new Exception(string.Format("Item {0} has no price in price list {1} ({2}).", line.InnerText, priceList, currency));
                    }
                    Results results = new Results();
                    results.AddResult("ITEM", line.InnerText);
                    results.AddResult("PRICELIST", priceList);
                    results.AddResult("UNITPRICE", price["UNITPRICE"].InnerText);
                    output.AddResults(results);
                }
            }
            finally
            {
                // Runs even when a line has no price and the loop throws.
                pricing.DBLink.Close();
            }
            return output.GetDocument();
        }

        /// <summary>
        /// Reads the given fields of the record with the given key values through the serializer; null when there is none.
        /// </summary>
        private XmlNode Read(ASuperView superview, string keys, string[] values, params string[] fields)
        {
            XmlDocument doc = new XmlDocument();
            // The root is named after the view, so the serializer reads the view that matches it.
            XmlElement view = doc.CreateElement(superview.ParentViewId);
            view.SetAttribute("keys", keys);
            string[] keyFields = keys.Split(' ');
            // Each key takes the value at the same index, so values needs at least as many entries
            // as keys has names.
            for (int i = 0; i < keyFields.Length; i++)
            {
                view.AppendChild(doc.CreateElement(keyFields[i])).InnerText = values[i];
            }
            foreach (string field in fields)
            {
                view.AppendChild(doc.CreateElement(field));
            }
            doc.AppendChild(view);
            // Gives the first Results child named after the view, or null when the read returned
            // no record.
            return new SuperViewSerializer(superview).Deserialize(doc, new ErrorManager()).SelectSingleNode("Results/" + superview.ParentViewId);
        }
    }
}
