// Runs Veltato's Transformer: applies OrderToSage.xslt (beside the program) to a small order document, from an
// XmlDocument and from a string, and prints what the returned reader reads.
using System;
using System.IO;
using System.Xml;
using Veltato.Sage300.Serializer;

static class Program
{
    static void Main()
    {
        string xslt = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OrderToSage.xslt");
        string order = "<?xml version=\"1.0\"?><order customer=\"C1001\" po=\"PO-77\"><line item=\"LAMP-100\" qty=\"2\"/><line item=\"CHAIR-10\" qty=\"1\"/></order>";
        var doc = new XmlDocument();
        doc.LoadXml(order);

        using (XmlReader reader = Transformer.TransformXml(doc, xslt))
        {
            var result = new XmlDocument();
            result.Load(reader);
            Console.WriteLine("From an XmlDocument:" + Environment.NewLine + result.OuterXml);
        }
        using (XmlReader reader = Transformer.TransformXml("  " + order, xslt))
        {
            reader.MoveToContent();
            Console.WriteLine("From a string: " + reader.ReadOuterXml());
        }
    }
}
