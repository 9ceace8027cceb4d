/*
 * Sage300StubFolder gives the test class one data folder, which it deletes on Dispose. Each test
 * signs on to SAMLTD through it and wraps the session in a super view: OEOrders or ARCustomers.
 * Records go in through SuperViewSerializer.Serialize and come back through Deserialize. Failures
 * are collected as Error messages in an ErrorManager rather than thrown, and Errors filters those
 * messages for the assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using AccpacCOMAPI;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Core.SuperViews;
using Veltato.Sage300.Core.SuperViews.AR.Customers;
using Veltato.Sage300.Core.SuperViews.OE.Orders;
using Veltato.Sage300.Serializer;
using Xunit;

namespace Connect.Tests.Sage300Core
{
    /// <summary>A fresh data folder of the Sage 300 stand-in for one test class: its databases are made from the seeds.</summary>
    public class Sage300StubFolder : IDisposable
    {
        /// <summary>
        /// GetRandomFileName keeps classes and runs from sharing a folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "sage300core-" + Path.GetRandomFileName());

        /// <summary>Signs on to SAMLTD; the variable is set here, as other test classes point it at their own folders.</summary>
        public AccpacSession SignOn()
        {
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Folder);
            AccpacSession session = new AccpacSession();
            // Init must come before Open on the session.
            session.Init("", "XY", "XY0001", "6.6A");
            session.Open("ADMIN", "ADMIN", "SAMLTD", DateTime.Today, 0, "");
            return session;
        }

        public void Dispose()
        {
            // The check skips the delete when no folder was ever made.
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }

    /// <summary>SuperViewSerializer (006) over the super views of 005, on the Sage 300 stand-in.</summary>
    public class SuperViewSerializerTests : IClassFixture<Sage300StubFolder>
    {
        readonly Sage300StubFolder stub;

        public SuperViewSerializerTests(Sage300StubFolder stub)
        {
            this.stub = stub;
        }

        static XmlElement Xml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        static string[] Errors(ErrorManager mgr)
        {
            // Warnings and other message types are dropped, so only errors fail the assertions.
            return mgr.Messages.Where(m => m.Type == N49Message.MessageType.Error).Select(m => m.Message).ToArray();
        }

        [Fact]
        public void OrderWrittenFromXmlIsReadBackIntoResults()
        {
            // A new session and super view for this test alone.
            var orders = new OEOrders(stub.SignOn());
            var serializer = new SuperViewSerializer(orders);

            ErrorManager mgr = new ErrorManager();
            serializer.Serialize(Xml("<OE0520><CUSTOMER>C1002</CUSTOMER><PONUMBER>PO-77</PONUMBER>"
                + "<OE0500><ITEM>LAMP-100</ITEM><QUANTITY>3</QUANTITY><UNITPRICE>49.95</UNITPRICE></OE0500>"
                + "<OE0500><ITEM>LAMP-200</ITEM><QUANTITY>1</QUANTITY><UNITPRICE>35.75</UNITPRICE></OE0500></OE0520>"), mgr);
            Assert.Empty(Errors(mgr));
            AccpacView header = orders.GetDataSource(DataSourceType.Header);
            // The order number is read from the header view after writing and used as the key to
            // read the order back.
            string orderNumber = (string)header.Fields.get_FieldByName("ORDERNO").Value;
            // The log holds the keys of each record written: the two lines and the order.
            Assert.Equal(2, serializer.Log.SelectNodes("OE0520/OE0500").Count);
            // The log nests the written order's keys as OE0520/OE0520, next to its lines.
            Assert.Equal(header.Fields.get_FieldByName("ORDUNIQ").Value.ToString(), serializer.Log.SelectSingleNode("OE0520/OE0520/ORDUNIQ").InnerText);

            // keys names the lookup field, and the empty elements name the fields to fill in;
            // Deserialize takes the whole document.
            XmlDocument results = serializer.Deserialize(Xml("<OE0520 keys=\"ORDERNO\"><ORDERNO>" + orderNumber + "</ORDERNO><CUSTOMER/><PONUMBER/>"
                + "<OE0500><LINENUM/><ITEM/><QUANTITY/><UNITPRICE/></OE0500></OE0520>").OwnerDocument, mgr);

            Assert.Empty(Errors(mgr));
            XmlNode order = results.SelectSingleNode("/Results/OE0520");
            Assert.Equal("C1002", order["CUSTOMER"].InnerText);
            Assert.Equal("PO-77", order["PONUMBER"].InnerText);
            // LINENUM is 1 and 2, in the order the lines were written.
            Assert.Equal(new[] { "1 LAMP-100 3 49.95", "2 LAMP-200 1 35.75" }, order.SelectNodes("OE0500").Cast<XmlNode>()
                .Select(l => string.Join(" ", l["LINENUM"].InnerText, l["ITEM"].InnerText, l["QUANTITY"].InnerText, l["UNITPRICE"].InnerText)));
        }

        [Fact]
        public void SecondSerializeUpdatesTheCustomerAndDeleteRemovesIt()
        {
            var serializer = new SuperViewSerializer(new ARCustomers(stub.SignOn()));
            // {0} takes extra attributes of the record and {1} the customer name.
            const string customer = "<AR0024 keys=\"IDCUST\"{0}><IDCUST>C2001</IDCUST><CUSTNAME>{1}</CUSTNAME><GROUPID>RETAIL</GROUPID></AR0024>";
            XmlDocument read = Xml("<AR0024 keys=\"IDCUST\"><IDCUST>C2001</IDCUST><CUSTNAME/><GROUPID/></AR0024>").OwnerDocument;
            ErrorManager mgr = new ErrorManager();

            // The text overload writes each record of the document, here of two views, the first in its own transaction.
            Assert.Empty(Errors(serializer.Serialize("<XML>" + string.Format(customer, " requirestransaction=\"1\"", "Cedar Supplies")
                + "<AR0400><IDCUST>C1001</IDCUST><OPTFIELD>REGION</OPTFIELD><VALUE>WEST</VALUE></AR0400></XML>")));
            // browse is a filter expression, with its quotes written as &quot;.
            Assert.Equal("WEST", serializer.Deserialize(Xml("<AR0400 browse=\"OPTFIELD = &quot;REGION&quot;\"><VALUE/></AR0400>").OwnerDocument, mgr)
                .SelectSingleNode("/Results/AR0400/VALUE").InnerText);
            serializer.Serialize(Xml(string.Format(customer, "", "Cedar Supplies")), mgr);
            // A second write with the same IDCUST updates the record: the read finds one customer
            // with the newer name.
            serializer.Serialize(Xml(string.Format(customer, "", "Cedar Supplies Ltd")), mgr);

            Assert.Empty(Errors(mgr));
            XmlNodeList found = serializer.Deserialize(read, mgr).SelectNodes("/Results/AR0024");
            Assert.Equal(1, found.Count);
            Assert.Equal("Cedar Supplies Ltd", found[0]["CUSTNAME"].InnerText);
            Assert.Equal("RETAIL", found[0]["GROUPID"].InnerText);

            // delete="1" removes the record its keys find.
            serializer.Serialize(Xml(string.Format(customer, " delete=\"1\"", "Cedar Supplies Ltd")), mgr);

            Assert.Empty(Errors(mgr));
            Assert.Equal(0, serializer.Deserialize(read, mgr).SelectNodes("/Results/AR0024").Count);

            // Deleting an optional field of the customer that is gone stops, and does not make the customer again.
            Assert.Contains("Deletion terminated because parent was not found.", Assert.Single(Errors(serializer.Serialize("<XML><AR0024 keys=\"IDCUST\">"
                + "<IDCUST>C2001</IDCUST><CUSTNAME>Cedar Supplies Ltd</CUSTNAME><AR0400 keys=\"IDCUST OPTFIELD\" delete=\"1\"><IDCUST>C2001</IDCUST><OPTFIELD>REGION</OPTFIELD></AR0400></AR0024></XML>"))));
            // The customer is still absent after the refused deletion.
            Assert.Equal(0, serializer.Deserialize(read, mgr).SelectNodes("/Results/AR0024").Count);

            // A key with an ampersand finds its record the second time.
            ErrorManager ampersand = new ErrorManager();
            // &amp; makes the key B&B1 once parsed.
            const string supply = "<AR0024 keys=\"IDCUST\"><IDCUST>B&amp;B1</IDCUST><CUSTNAME>{0}</CUSTNAME></AR0024>";
            serializer.Serialize(Xml(string.Format(supply, "B&amp;B Supply")), ampersand);
            serializer.Serialize(Xml(string.Format(supply, "B&amp;B Supply Ltd")), ampersand);
            Assert.Empty(Errors(ampersand));
            // Read back as text, the name carries a single &.
            Assert.Equal("B&B Supply Ltd", serializer.Deserialize(Xml("<AR0024 keys=\"IDCUST\"><IDCUST>B&amp;B1</IDCUST><CUSTNAME/></AR0024>").OwnerDocument, ampersand)
                .SelectSingleNode("/Results/AR0024/CUSTNAME").InnerText);
        }

        [Fact]
        public void BadFieldValueReachesTheErrorManager()
        {
            var serializer = new SuperViewSerializer(new ARCustomers(stub.SignOn()));
            const string customer = "<AR0024 keys=\"IDCUST\"><IDCUST>{0}</IDCUST><CUSTNAME>Birch Tools</CUSTNAME><CREDITLIM>lots</CREDITLIM></AR0024>";

            // With ContinueOnError the error is recorded with its node and the record is still written.
            serializer.ContinueOnError = true;
            ErrorManager continued = new ErrorManager();
            XmlElement node = Xml(string.Format(customer, "C3001"));
            // With ContinueOnError, C3001 is written despite the error: the browse at the end
            // finds it.
            serializer.Serialize(node, continued);

            Assert.Contains("CREDITLIM", Assert.Single(Errors(continued)));
            // The same XmlElement instance given to Serialize is stored under "node".
            Assert.Same(node["CREDITLIM"], continued.Messages.Single(m => m.Type == N49Message.MessageType.Error).Parameters["node"]);

            // Without it the SerializerException stops the record; its originating node reaches the error manager.
            serializer.ContinueOnError = false;
            ErrorManager stopped = new ErrorManager();
            node = Xml(string.Format(customer, "C3002"));
            // C3002 is not written; the final browse finds only C3001.
            serializer.Serialize(node, stopped);

            Assert.Contains("CREDITLIM", Assert.Single(Errors(stopped)));
            Assert.Same(node["CREDITLIM"], stopped.Messages.Single(m => m.Type == N49Message.MessageType.Error).Parameters["node"]);
            // A forced field stops the record the same way.
            stopped = new ErrorManager();
            // force="1" on CREDITLIM; C3003 is not written either.
            serializer.Serialize(Xml(string.Format(customer, "C3003").Replace("<CREDITLIM>", "<CREDITLIM force=\"1\">")), stopped);
            Assert.Contains("CREDITLIM", Assert.Single(Errors(stopped)));

            // The browse IDCUST >= "C3001" would list C3002 and C3003 if they had been written.
            XmlDocument results = serializer.Deserialize(Xml("<AR0024 browse=\"IDCUST &gt;= &quot;C3001&quot;\"><IDCUST/><CUSTNAME/></AR0024>").OwnerDocument, new ErrorManager());
            Assert.Equal(new[] { "C3001" }, results.SelectNodes("/Results/AR0024/IDCUST").Cast<XmlNode>().Select(n => n.InnerText));
        }
    }
}
