/*
 * Drives orders through Portal.Run on the Accpac source: TYPE 4 writes and reads records by view,
 * TYPE 102 creates an order from a cart-like request, and TYPE 110 prices items without writing
 * anything. Command builds a write request (INPUTTYPE 1), and ReadOrder builds a read request
 * (INPUTTYPE 0) for an OE0520 header with its OE0500 lines, OE0180 comments and OE0522 optional
 * fields. Texts flattens matched nodes to their text. Each test owns its own Portal and data
 * folder, and the asserted numbers (ORDUNIQ 2, ORD000002) assume that folder starts with exactly
 * one order.
 */
using System;
using System.Linq;
using System.Xml;
using Connect.Tests.Service;
using LorraTo.Security;
using LorraTo.Settings.Accpac;
using Xunit;

namespace Connect.Tests.Orders
{
    /// <summary>Serializer (TYPE 4), order creation (102) and price query (110) on the Accpac source, as PortalBridgeFactory joins them.</summary>
    public class OrderTests : IDisposable
    {
        /// <summary>
        /// Disposed after each test, which stops every source this Portal started and puts the
        /// settings path back.
        /// </summary>
        readonly Portal portal = new Portal();

        public void Dispose()
        {
            portal.Dispose();
        }

        /// <summary>
        /// key lists, space-separated, the fields the answer returns under /Results, such as IDCUST
        /// or "ORDUNIQ ORDERNO".
        /// </summary>
        XmlDocument Command(int type, string request, string key = "")
        {
            return portal.Run("Accpac", $"<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>{type}</TYPE><KEY>{key}</KEY><REQUEST>{request}</REQUEST></XML>");
        }

        /// <summary>
        /// PAGE 1,10 asks for page 1 with up to ten rows. The result is null when no order has that
        /// number, and later tests use that to show nothing was written.
        /// </summary>
        XmlNode ReadOrder(string orderNumber)
        {
            return portal.Run("Accpac", "<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>4</TYPE><PAGE>1,10</PAGE><REQUEST>"
                + $"<OE0520 keys=\"ORDERNO\"><ORDERNO>{orderNumber}</ORDERNO><CUSTOMER/><ONHOLD/><DESCR/><REFERENCE/><ORDSOURCE/><PROCESSCMD/>"
                + "<OE0500><ITEM/><DESCR/><QUANTITY/><COMMINST/></OE0500><OE0180><COIN/></OE0180><OE0522><OPTFIELD/><VALUE/></OE0522></OE0520></REQUEST></XML>")
                .SelectSingleNode("/Results/OE0520");
        }

        static string[] Texts(XmlNode node, string xpath)
        {
            return node.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        [Fact]
        public void SerializerWritesCustomerAndOrderAndReadsTheOrderBack()
        {
            XmlDocument customer = Command(4, "<AR0024 keys=\"IDCUST\"><IDCUST>C5001</IDCUST><CUSTNAME>Pine Office</CUSTNAME><PRICELIST>STD</PRICELIST></AR0024>", "IDCUST");
            XmlDocument order = Command(4, "<OE0520><CUSTOMER>C5001</CUSTOMER><PONUMBER>PO-9</PONUMBER>"
                + "<OE0500><ITEM>LAMP100</ITEM><QUANTITY>2</QUANTITY></OE0500><OE0500><ITEM>CHAIR10</ITEM><QUANTITY>1</QUANTITY></OE0500></OE0520>", "ORDUNIQ ORDERNO");

            Assert.Equal("C5001", customer.SelectSingleNode("/Results/IDCUST").InnerText);
            // The new order is ORDUNIQ 2, one past the order the data folder already holds.
            Assert.Equal("2", order.SelectSingleNode("/Results/ORDUNIQ").InnerText);
            XmlNode read = ReadOrder(order.SelectSingleNode("/Results/ORDERNO").InnerText);
            Assert.Equal("C5001", read["CUSTOMER"].InnerText);
            Assert.Equal(new[] { "LAMP100", "CHAIR10" }, Texts(read, "OE0500/ITEM"));
        }

        [Fact]
        public void OrderCreatorAppliesTheOrderSettings()
        {
            var opts = (AccpacServerOptions)portal.Source("Accpac");
            // With these settings the read-back below expects ONHOLD 1, DESCR "Web Order" and
            // ORDSOURCE 1 on the header.
            opts.OrderOnHold = opts.InsertWebOrderDesc = opts.CalculateTax = opts.PaymentsEnabled = true;
            opts.OrderSource = 1;
            // The payment code is kept encrypted, as the settings file stores it, and it reaches
            // the order decrypted as "VISA".
            opts.CardPaymentCode = Encryptor.Encrypt("VISA");
            // Five copies of a 24-character sentence give a 120-character comment. The order
            // stores it across several OE0180 COIN rows, which give back the trimmed text when
            // joined with spaces.
            string comment = string.Concat(Enumerable.Repeat("Leave at the back door. ", 5));

            XmlDocument answer = Command(102, "<OE0520><CUSTOMER>C1001</CUSTOMER><REFERENCE>Cart 12</REFERENCE><AUTHORIZATION>AUTH-77</AUTHORIZATION>"
                + $"<OE0500><ITEM>LAMP100</ITEM><DESCR>Lamp!</DESCR><QUANTITY>2</QUANTITY><COMMENT>{comment}</COMMENT></OE0500>"
                + "<OE0500><MISCCHARGE>FRT</MISCCHARGE><EXTPRICE>0</EXTPRICE></OE0500></OE0520>");

            string orderNumber = answer.SelectSingleNode("/XML/OrderNumber").InnerText;
            Assert.Equal("ORD000002", orderNumber);
            Assert.Null(answer.SelectSingleNode("/XML/Warnings"));
            XmlNode order = ReadOrder(orderNumber);
            Assert.Equal(new[] { "C1001", "1", "Web Order", "Cart 12", "1", "1" },
                new[] { "CUSTOMER", "ONHOLD", "DESCR", "REFERENCE", "ORDSOURCE", "PROCESSCMD" }.Select(f => order[f].InnerText));
            // The zero misc charge is left out, the line keeps the item's description, the comment is split into lines.
            Assert.Equal(new[] { "LAMP100" }, Texts(order, "OE0500/ITEM"));
            Assert.Equal(new[] { "", "1" }, new[] { "DESCR", "COMMINST" }.Select(f => order["OE0500"][f].InnerText));
            Assert.Equal(comment.Trim(), string.Join(" ", Texts(order, "OE0180/COIN")));
            Assert.Equal(new[] { "VISA", "AUTH-77" }, Texts(order, "OE0522/*"));

            // Without an authorization the order is still written, with a warning.
            answer = Command(102, "<OE0520><CUSTOMER>C1002</CUSTOMER><OE0500><ITEM>LAMP200</ITEM><QUANTITY>1</QUANTITY></OE0500></OE0520>");
            // Numbering continues within the test's data folder, so the second order is ORD000003.
            Assert.Equal("ORD000003", answer.SelectSingleNode("/XML/OrderNumber").InnerText);
            Assert.Contains("no payment authorization", answer.SelectSingleNode("/XML/Warnings").InnerText);
        }

        [Fact]
        public void PriceQueryPricesTheItemsFromTheCustomersPriceList()
        {
            XmlDocument answer = Command(110, "<OE0520><CUSTOMER>C1003</CUSTOMER><OE0500><ITEM>CHAIR10</ITEM></OE0500></OE0520>");
            XmlDocument standard = Command(110, "<OE0520><CUSTOMER>C1001</CUSTOMER><OE0500><ITEM>CHAIR10</ITEM></OE0500><OE0500><ITEM>LAMP100</ITEM></OE0500></OE0520>");

            // Each RESULT holds the item, the price list used and the unit price. C1003 is priced
            // from WHOLE, while C1001's list gives 189 and 49.95.
            Assert.Equal(new[] { "CHAIR10", "WHOLE", "150" }, Texts(answer, "/XML/LIST/RESULT/*"));
            Assert.Equal(new[] { "189", "49.95" }, Texts(standard, "/XML/LIST/RESULT/UNITPRICE"));
            // The request sent no PAGE, and the answer reports page 0, size 0 and the 2 rows
            // returned.
            Assert.Equal("0,0,2", standard.SelectSingleNode("/XML/PAGE").InnerText);
            // Nothing is written.
            Assert.Null(ReadOrder("ORD000002"));
        }

        [Fact]
        public void RequestsTheViewsRejectAnswerErrors()
        {
            // Each bad request must throw with a message that names the bad input. The null read
            // after the first two shows that a rejected order leaves no order behind.
            Assert.Contains("C9999 does not exist", Assert.ThrowsAny<Exception>(() => Command(102, "<OE0520><CUSTOMER>C9999</CUSTOMER></OE0520>")).Message);
            Assert.Contains("QUANTITY", Assert.ThrowsAny<Exception>(() => Command(102, "<OE0520><CUSTOMER>C1001</CUSTOMER><OE0500><ITEM>LAMP100</ITEM><QUANTITY>lots</QUANTITY></OE0500></OE0520>")).Message);
            Assert.Null(ReadOrder("ORD000002"));
            Assert.Contains("BADFIELD", Assert.ThrowsAny<Exception>(() => Command(4, "<AR0024><IDCUST>C5002</IDCUST><BADFIELD>x</BADFIELD></AR0024>", "IDCUST")).Message);
            Assert.Contains("LAMP200 has no price in price list WHOLE", Assert.ThrowsAny<Exception>(() => Command(110, "<OE0520><CUSTOMER>C1003</CUSTOMER><OE0500><ITEM>LAMP200</ITEM></OE0500></OE0520>")).Message);
            Assert.Contains("C9999 does not exist", Assert.ThrowsAny<Exception>(() => Command(110, "<OE0520><CUSTOMER>C9999</CUSTOMER></OE0520>")).Message);
        }
    }
}
