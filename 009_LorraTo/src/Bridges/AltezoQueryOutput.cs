using System.Collections;
using System.Xml;
using System.Xml.Xsl;

namespace LorraTo.Bridges
{
    /// <summary>
    /// Models the output document for query results.
    /// </summary>
    internal class AltezoQueryOutput
    {
        /// <summary>
        /// The Sage view being queried.
        /// </summary>
        private string mstrView;

        /// <summary>
        /// The page of the results.
        /// </summary>
        private int miPage;

        /// <summary>
        /// The amount of entries per page.
        /// </summary>
        private int miEntriesPerPage;

        /// <summary>
        /// The list of results.
        /// </summary>
        private ArrayList mResults;

        /// <summary>
        /// Initializes a new instance of the AltezoQueryOutput class.
        /// </summary>
        /// <param name="input">The inputs from Altezo.</param>
        public AltezoQueryOutput(AltezoInput input)
        {
            mstrView = input.View;
            miPage = input.Page;
            miEntriesPerPage = input.EntriesPerPage;
            mResults = new ArrayList();
        }

        /// <summary>
        /// Adds a result to the document.
        /// </summary>
        /// <param name="results">The results to add.</param>
        public void AddResults(Results results)
        {
            mResults.Add(results);
        }

        /// <summary>
        /// Gets the output document
        /// </summary>
        public XmlDocument GetDocument()
        {
            // PAGE is appended to the root before LIST, so it comes first in the output even
            // though LIST is built first.
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(xmldecl);

            XmlNode node = doc.CreateElement("XML");

            XmlNode viewNode = doc.CreateElement("VIEW");
            viewNode.InnerText = mstrView;
            node.AppendChild(viewNode);

            XmlNode listNode = doc.CreateElement("LIST");
            foreach (Results results in mResults)
            {
                XmlNode resultNode = doc.CreateElement("RESULT");
                for (int ctr = 0; ctr < results.Count; ctr++)
                {
                    Result singleResult = results[ctr];
                    XmlNode fieldNode;

                    // Field names become element names, so each must be a valid XML name;
                    // CreateElement throws XmlException otherwise.
                    fieldNode = doc.CreateElement(singleResult.Field);
                    fieldNode.InnerText = singleResult.Value;
                    resultNode.AppendChild(fieldNode);
                }
                listNode.AppendChild(resultNode);
            }

            XmlNode pageNode;
            pageNode = doc.CreateElement("PAGE");
            // Example: page 2, 50 entries per page and three added result sets give "2,50,3". The
            // last number counts result sets added here, not total rows.
            pageNode.InnerText = $"{miPage},{miEntriesPerPage},{mResults.Count}";
            node.AppendChild(pageNode);

            node.AppendChild(listNode);
            doc.AppendChild(node);

            return doc;
        }
    }
}
