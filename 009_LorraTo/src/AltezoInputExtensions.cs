/*
 * Reads every TRANSACTION element directly under the XML root of an input's decrypted document and
 * builds one ReceiptTransaction per element, in document order. A document without any
 * transactions raises an exception instead of returning an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using LorraTo.Bridges;
using LorraTo.Bridges.Accpac.ReceiptCreator;

namespace LorraTo
{
    public static class AltezoInputExtensions
    {
        public static IEnumerable<ReceiptTransaction> GetTransactions(this AltezoInput input)
        {
            var doc = input.GetDocument();
            XmlNodeList transactionNodes = doc.SelectNodes("XML/TRANSACTION");

            if (transactionNodes.Count == 0)
                throw new System.Exception("No transactions sent.");

            List<ReceiptTransaction> transactions = new List<ReceiptTransaction>();
            foreach (XmlNode transactionNode in transactionNodes)
            {
                ReceiptTransaction t = new ReceiptTransaction(transactionNode);
                transactions.Add(t);
            }

            return transactions;
        }
    }
}
