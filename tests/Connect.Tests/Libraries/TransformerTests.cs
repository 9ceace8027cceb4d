/*
 * Runs both Transformer.TransformXml overloads, one taking an XmlDocument and one taking text,
 * against the same stylesheet and checks the output. The stylesheet is written to a temp file and
 * maps the order's customer attribute into an OE0520 CUSTOMER element.
 */
using System.IO;
using System.Xml;
using Veltato.Sage300.Serializer;
using Xunit;

namespace Connect.Tests.Libraries
{
    /// <summary>Veltato's Transformer (L3): an XSLT file applied to a document and to text.</summary>
    public class TransformerTests
    {
        [Fact]
        public void AppliesTheStylesheetToADocumentAndToText()
        {
            string xslt = Path.GetTempFileName();
            File.WriteAllText(xslt, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
                + "<xsl:template match=\"/order\"><OE0520><CUSTOMER><xsl:value-of select=\"@customer\"/></CUSTOMER></OE0520></xsl:template></xsl:stylesheet>");
            // The text starts with whitespace before the XML declaration. LoadXml needs it
            // trimmed, but the text overload is given it untrimmed.
            string order = "\r\n  <?xml version=\"1.0\"?><order customer=\"C1001\"/>";
            var doc = new XmlDocument();
            doc.LoadXml(order.Trim());
            try
            {
                foreach (XmlReader reader in new[] { Transformer.TransformXml(doc, xslt), Transformer.TransformXml(order, xslt) })
                {
                    // MoveToContent moves to the root element, so ReadOuterXml returns the whole
                    // result element.
                    reader.MoveToContent();
                    Assert.Equal("<OE0520><CUSTOMER>C1001</CUSTOMER></OE0520>", reader.ReadOuterXml());
                }
            }
            finally
            {
                // The temp stylesheet is deleted even when an assertion fails.
                File.Delete(xslt);
            }
        }
    }
}
