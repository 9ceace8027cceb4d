/*
 * Sends TYPE 98 receipt requests through Portal. Each request carries card details, a customer, a
 * currency, a total and a list of documents, each with a transaction type, a number and an amount.
 * The Accpac tests read the batch (ARBTA), receipt entries (ARTCR) and applied amounts (ARTCP)
 * back with plain SQL through SqlStandIn, while the Adagio test reads the CSV export. The
 * constructor gives the Accpac source encrypted card and check payment codes and a bank for USD.
 * The last test shows the errors when an element, a bank or a payment code is missing.
 */
using System;
using System.IO;
using System.Xml;
using Connect.Tests.Service;
using LorraTo.Security;
using LorraTo.Settings.Accpac;
using Xunit;

namespace Connect.Tests.Receipts
{
    /// <summary>TYPE 98 requests on the Accpac source (Sage 300 and SQL Server stand-ins) and on the Adagio source.</summary>
    public class ARReceiptTests : IDisposable
    {
        /// <summary>
        /// In the Adagio export these become "20250701" for Date, "0927" for expiry month 9 and
        /// year 2027, and only the last four card digits, "1111".
        /// </summary>
        const string Card = "<CCardNumber>4111111111111111</CCardNumber><CCName>Pat Harbor</CCName><Date>2025-07-01</Date><CCAuthCode>Y</CCAuthCode>"
            + "<CCAVSCode>Y</CCAVSCode><CCCaptureCode>Y</CCCaptureCode><CCPayMerchCode>M1</CCPayMerchCode><CCVD>123</CCVD>"
            + "<CCExpiryMonth>9</CCExpiryMonth><CCExpiryYear>2027</CCExpiryYear><PaymentType>VI</PaymentType>";
        readonly Portal portal = new Portal();

        public ARReceiptTests()
        {
            SqlStandIn.Start();
            System.Data.SqlClient.SqlConnection.ClearAllPools(); // pooled logins would still serve an earlier test's data folder
            var options = (AccpacServerOptions)portal.Source("Accpac");
            options.CardPaymentCode = Encryptor.Encrypt("VISA");
            options.CheckPaymentCode = Encryptor.Encrypt("CHECK");
            // Only USD is mapped to a bank, so a request in EUR has none.
            options.BanksInfo.SetBank("USD", "MAINBANK");
        }

        public void Dispose() { portal.Dispose(); }

        /// <summary>
        /// Each document is wrapped in its own DOCUMENT element, in the order given. The tests read
        /// the answer's Document nodes in that same order.
        /// </summary>
        static string Request(string customer, string currency, decimal total, params string[] documents)
        {
            return "<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>98</TYPE><TRANSACTION>" + Card + "<ARCustNo>" + customer
                + "</ARCustNo><CurrencyCode>" + currency + "</CurrencyCode><OrderTotal>" + total + "</OrderTotal><DOCUMENTS>"
                + string.Concat(Array.ConvertAll(documents, d => "<DOCUMENT>" + d + "</DOCUMENT>")) + "</DOCUMENTS></TRANSACTION></XML>";
        }

        /// <summary>
        /// The type decides the path. The second test's RMITTYPE rows show 1 for an invoice, 2 for
        /// a prepayment on ORD000002, 3 for unapplied cash, and 100 for auto-apply, which is stored
        /// as type 1.
        /// </summary>
        static string Doc(int type, string number, decimal amount)
        {
            return "<TransType>" + type + "</TransType><DOCUMENTNO>" + number + "</DOCUMENTNO><AMOUNT>" + amount + "</AMOUNT>";
        }

        /// <summary>The rows a query gives through the SQL Server stand-in, columns joined by "," and rows by ";".</summary>
        static string Rows(string sql)
        {
            using (var db = new System.Data.SqlClient.SqlConnection(SqlStandIn.ConnectionString))
            using (var cmd = new System.Data.SqlClient.SqlCommand(sql, db))
            {
                db.Open();
                var rows = new System.Collections.Generic.List<string>();
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                    {
                        var values = new object[r.FieldCount];
                        r.GetValues(values);
                        // Each value is joined through its ToString, so a money column reads, for
                        // example, 1200.000 with the column's three decimals.
                        rows.Add(string.Join(",", values));
                    }
                return string.Join(";", rows);
            }
        }

        [Fact]
        public void ReceiptAppliesToOpenInvoicesAndASecondOneJoinsTheOpenBatch()
        {
            // 1200 paid against INV0101 (1000) and INV0102 (200) opens batch 2 as entry 1, and
            // each document has status 0.
            XmlDocument first = portal.Run("Accpac", Request("C1001", "USD", 1200, Doc(1, "INV0101", 1000), Doc(1, "INV0102", 200)));
            Assert.Equal("0", first.SelectSingleNode("XML/Transaction/Status").InnerText);
            string batch = first.SelectSingleNode("XML/Transaction/BatchNo").InnerText;
            Assert.Equal("2", batch);
            foreach (XmlNode document in first.SelectNodes("XML/Transaction/Documents/Document"))
                Assert.Equal("1,0", document["EntryNo"].InnerText + "," + document["Status"].InnerText);

            // The second receipt of 400 goes into the same open batch as entry 2. INV0101 is
            // already fully paid, so that document answers an error and the transaction status is
            // 1. INV0102 takes only 300, as ARTCP below shows.
            XmlDocument second = portal.Run("Accpac", Request("C1001", "USD", 400, Doc(1, "INV0101", 100), Doc(1, "INV0102", 400)));
            Assert.Equal(batch, second.SelectSingleNode("XML/Transaction/BatchNo").InnerText);
            Assert.Equal("1", second.SelectSingleNode("XML/Transaction/Status").InnerText);
            var docs = second.SelectNodes("XML/Transaction/Documents/Document");
            Assert.Equal("Document has already been fully applied.", docs[0]["Error"].InnerText);
            Assert.Equal("0", docs[1]["Status"].InnerText);
            Assert.Equal("2", docs[1]["EntryNo"].InnerText);

            // The batch description is built from the source, the currency and the word Card, and
            // the bank comes from the USD mapping.
            Assert.Equal("2,Accpac Receipts - USD Card,1,MAINBANK,USD", Rows("SELECT CNTBTCH, BATCHDESC, BATCHSTAT, IDBANK, CODECURN FROM ARBTA WHERE CNTBTCH = 2"));
            Assert.Equal("1,1,C1001,1200.000,VISA;2,1,C1001,400.000,VISA", Rows("SELECT CNTITEM, RMITTYPE, IDCUST, AMTRMIT, CODEPAYM FROM ARTCR WHERE CNTBTCH = 2"));
            Assert.Equal("1,INV0101,1,1000.000;1,INV0102,1,200.000;2,INV0102,1,300.000", Rows("SELECT CNTITEM, IDINVC, CNTPAYM, AMTPAYM FROM ARTCP WHERE CNTBTCH = 2"));
        }

        [Fact]
        public void PrepaymentUnappliedCashAndAutoApplyEachTakeTheirPath()
        {
            // 1175 = 50 + 25 + 1100. The auto-apply amount of 1100 pays INV0101 in full (1000) and
            // then 100 of INV0102.
            XmlDocument answer = portal.Run("Accpac", Request("C1001", "USD", 1175, Doc(2, "ORD000002", 50), Doc(3, "[Unapplied] deposit", 25), Doc(100, "AUTO", 1100)));
            Assert.Equal("0", answer.SelectSingleNode("XML/Transaction/Status").InnerText);
            Assert.Equal("1,2,50.000;2,3,25.000;3,1,1100.000", Rows("SELECT CNTITEM, RMITTYPE, AMTRMIT FROM ARTCR WHERE CNTBTCH = 2"));
            // The unapplied-cash entry still gets an ARTCP row, with an empty invoice and 0.000.
            Assert.Equal("1,ORD000002,50.000;2,,0.000;3,INV0101,1000.000;3,INV0102,100.000", Rows("SELECT CNTITEM, IDINVC, AMTPAYM FROM ARTCP WHERE CNTBTCH = 2"));
        }

        [Fact]
        public void AdagioAppendsTheTransactionToTheExportFile()
        {
            string cwd = Directory.GetCurrentDirectory();
            // The Adagio source writes Export\cash.csv relative to the current directory. The
            // directory is switched to the portal folder, and the finally block restores it even
            // when an assertion fails.
            Directory.SetCurrentDirectory(portal.Folder);
            Directory.CreateDirectory("Export");
            try
            {
                // Replacing every "Accpac" turns SOURCE into Adagio; the rest of the request is
                // unchanged.
                portal.Run("Adagio", Request("C1001", "USD", 1200, Doc(1, "INV0101", 1000), Doc(1, "INV0102", 200)).Replace("Accpac", "Adagio"));
                // One "C" header line holds the customer, date, card digits, expiry and name,
                // followed by one "D" line per document with its number and amount.
                Assert.Equal(new[] { "\"C\", \"C1001\", \"20250701\", \"1111\", \"0927\", \"Pat Harbor\"", "\"D\", \"INV0101\", 1000", "\"D\", \"INV0102\", 200" },
                    File.ReadAllLines(Path.Combine("Export", "cash.csv")));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void MissingElementsBankOrPaymentCodesAnswerErrors()
        {
            // These two answers carry only the message as the document element's text, with no
            // Transaction node.
            Assert.Equal("Node CCName not found in Xml.", portal.Run("Accpac", Request("C1001", "USD", 5).Replace("<CCName>Pat Harbor</CCName>", "")).DocumentElement.InnerText);
            Assert.Equal("Unable to parse Amount node in xml.", portal.Run("Accpac", Request("C1001", "USD", 5, Doc(1, "INV0101", 1).Replace("<AMOUNT>1</AMOUNT>", ""))).DocumentElement.InnerText);
            // The batch count is taken before the EUR request and compared after it, to show the
            // failed request added no batch.
            string batches = Rows("SELECT COUNT(*) FROM ARBTA");
            Assert.Contains("Currency EUR does not have an associated bank.", portal.Run("Accpac", Request("C1001", "EUR", 5)).SelectSingleNode("XML/Transaction/Error").InnerText);
            Assert.Equal(batches, Rows("SELECT COUNT(*) FROM ARBTA"));

            ((AccpacServerOptions)portal.Source("Accpac")).CheckPaymentCode = null;
            // Clearing only the check code is enough for this answer, even for a card receipt.
            Assert.Equal("Payment codes not set up in Altezo Connect Setup.", portal.Run("Accpac", Request("C1001", "USD", 5)).DocumentElement.InnerText);
        }
    }
}
