using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;

namespace Veltato.Sage300.Serializer
{
    public static class Transformer
    {
        /// <summary>
        /// Used to set the xmldocument from XSLT.
        /// XmlDoument's Load method does not set the document type. 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="transformPath"></param>
        /// <returns></returns>
        public static XmlReader TransformXml(XmlDocument doc, string transformPath)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(transformPath);
            return TransformXml(doc.OuterXml, transform);
        }

        /// <summary>
        /// Used to set the xmldocument from XSLT.
        /// XmlDoument's Load method does not set the document type. 
        /// </summary>
        /// <param name="docReader"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static XmlReader TransformXml(XmlReader docReader, XslCompiledTransform transform)
        {
            XmlDocument errorLog = new XmlDocument();

            using (MemoryStream ms = new MemoryStream())
            {
                // The writer has to be disposed or flushed before loading, otherwise the stream
                // may not hold all of the output.
                using (XmlWriter xw = XmlWriter.Create(ms))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(docReader);

                    transform.Transform(new XmlNodeReader(doc), null, xw);
                    ms.Flush();
                    ms.Position = 0;
                    errorLog.Load(ms);
                }
            }

            // The declaration is removed because InnerXml would otherwise keep it and the caller's
            // reader would see it.
            if (errorLog.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                errorLog.RemoveChild(errorLog.FirstChild);

            // The returned reader reads from an in-memory copy, so the stream and writer can be
            // disposed safely.
            return XmlReader.Create(new StringReader(errorLog.InnerXml));
        }

        /// <summary>
        /// Used to set the xmldocument from XSLT.
        /// XmlDoument's Load method does not set the document type. 
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static XmlReader TransformXml(string xml, XslCompiledTransform transform)
        {
            // Trimming removes leading whitespace, which would otherwise make an XML declaration
            // invalid.
            XmlReader reader = XmlReader.Create(new StringReader(xml.Trim()));

            return TransformXml(reader, transform);
        }

        public static XmlReader TransformXml(string xml, string transformPath)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(transformPath);

            XmlReader reader = XmlReader.Create(new StringReader(xml.Trim()));

            return TransformXml(reader, transform);
        }

    }
}
