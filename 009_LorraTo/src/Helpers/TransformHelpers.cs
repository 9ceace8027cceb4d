using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace LorraTo.Helpers
{
    /// <summary>
    /// Class for common transform actions.
    /// </summary>
    internal class TransformHelpers
    {
        /// <summary>
        /// Transforms xml with a specified transform.
        /// </summary>
        /// <param name="xml">The xml to transform.</param>
        /// <param name="transformName">The name of the transform.</param>
        /// <returns>The transformed xml.</returns>
        public static System.Xml.XmlDocument TransformXml(string xml, string transformName)
        {
            XslCompiledTransform xslTransform = GetTransform(transformName);
            // Trimmed so that whitespace before an XML declaration does not fail the parse.
            XmlReader docReader = XmlReader.Create(new StringReader(xml.Trim()));
            XmlReader transformed = TransformXml(docReader, xslTransform);

            XmlDocument tDoc = new XmlDocument();
            tDoc.Load(transformed);
            return tDoc;
        }

        /// <summary>
        /// Transforms an XML Document.
        /// </summary>
        /// <param name="docReader">The xml document reader to transform.</param>
        /// <param name="transform">The transform to use.</param>
        /// <returns>A reader for the transformed document.</returns>
        public static XmlReader TransformXml(XmlReader docReader, XslCompiledTransform transform)
        {
            XmlDocument outputDocument = new XmlDocument();
            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms))
                {
                    XmlDocument xml = new XmlDocument();
                    xml.Load(docReader);
                    transform.Transform(new XmlNodeReader(xml), null, writer);

                    ms.Flush();
                    ms.Position = 0;

                    // The stream is rewound so the transform's output can be read back into a
                    // document.
                    outputDocument.Load(ms);
                }
            }

            // The output must have at least one node. The declaration is removed so the returned
            // reader starts at the content.
            if (outputDocument.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
                outputDocument.RemoveChild(outputDocument.FirstChild);
            return XmlReader.Create(new StringReader(outputDocument.InnerXml));
        }

        /// <summary>
        /// Gets a transform with a given name.
        /// </summary>
        /// <param name="name">The name of the transform to return.</param>
        /// <returns>The transform file.</returns>
        public static XslCompiledTransform GetTransform(string name)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
                string transformPath = GetTransformFilePath(name);

            // A file in the Transforms folder beside the assembly takes precedence over the
            // embedded resource of the same name.
            if (System.IO.File.Exists(transformPath))
            {
                transform.Load(transformPath);
            }
            else
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string path = string.Format("LorraTo.Xml.{0}.xslt", name);
                // A missing resource gives a null stream, and XmlReader.Create throws on it.
                using (var str = assembly.GetManifestResourceStream(path))
                using (XmlReader xslReader = XmlReader.Create(str))
                {
                    transform.Load(xslReader);
                }
            }

            return transform;
        }

        /// <summary>
        /// Gets the path to the transform file with the given name.
        /// </summary>
        /// <param name="transformName">The name of the transform to search for.</param>
        /// <returns>The path to the xslt file.</returns>
        internal static string GetTransformFilePath(string transformName)
        {
            string transformFolder = GetTransformFolder();

            if (string.IsNullOrWhiteSpace(transformFolder)) return string.Empty;

            // Example: name Order gives "<assembly folder>\Transforms\Order.xslt".
            return string.Format("{0}\\{1}.xslt", transformFolder, transformName);
        }

        /// <summary>
        /// Gets the transforms folder.
        /// </summary>
        /// <returns>The transforms folder.</returns>
        internal static string GetTransformFolder()
        {
            string location = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(location);
            // CodeBase is a URI, so it is converted and unescaped, turning %20 into a space,
            // before the directory is taken.
            string path = Uri.UnescapeDataString(uri.Path);
            string directory = Path.GetDirectoryName(path);

            string transformFolder = string.Format("{0}\\{1}", directory, "Transforms");

            return transformFolder;
        }
    }
}
