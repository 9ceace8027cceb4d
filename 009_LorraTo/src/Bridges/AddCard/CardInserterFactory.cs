/*
 * Chooses the card-insert bridge for a request from the numeric processor type in the input XML
 * and returns it, constructed with the same settings and input.
 */
using System;
using System.Xml;

namespace LorraTo.Bridges.AddCard {

    enum CardInserterType { Paytelligence = 1, Paytrace, SageExchange };

    static class CardInserterFactory {

        const string CardProcessorTypeXml = "CARDPROCESSTYPE";

        internal static APortalBridge GetCardInserterBridge(Settings.WebConnectSettings opts, AltezoInput input) {
            XmlDocument doc = input.GetDocument();

            // This reads the text of the first CARDPROCESSTYPE element anywhere in the document.
            // The values 1, 2 and 3 map to Paytelligence, Paytrace and SageExchange. A missing
            // element throws NullReferenceException, non-numeric text throws FormatException, and
            // any other number reaches the default branch.
            CardInserterType t = (CardInserterType)Convert.ToInt32(doc.SelectSingleNode(string.Format("//{0}", CardProcessorTypeXml)).InnerXml);

            switch (t) {
                case CardInserterType.Paytelligence:
                    return new PayTelCardInserterPortalBridge(opts, input);
                case CardInserterType.SageExchange:
                    return new SageCardInserter(opts, input);
                case CardInserterType.Paytrace:
                    return new PaytraceCardInserter(opts, input);
                default:
                    throw new ArgumentException("Unhandled Card Inserter Type: " + t.ToString());
            }
        }
    }
}
