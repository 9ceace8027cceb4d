using System;
using System.Xml;

namespace LorraTo.Bridges.Accpac.ReceiptCreator
{
    /// <summary>
    /// Helper class for the Xml file *Not* using .Net deserialization, as we do not want to have a Schema for this file
    /// in the first place.
    /// 
    /// This allows the Schema to be adjusted, adding/updating/removing fields, without breaking
    /// the integration.
    /// 
    /// Not to be used for other input files.
    /// </summary>
    internal static class XmlHelper
    {
        /// <summary>
        /// Retrieves the inner text for a node and returns it.  Throws an exception if required
        /// </summary>
        /// <param name="node">Node to parse from</param>
        /// <param name="nodeName">Node by this name</param>
        /// <param name="required">If true, method will throw exception if no value is present</param>
        /// <returns></returns>
        internal static string GetNodeText(XmlNode node, string nodeName, bool required = false)
        {
            // SelectSingleNode takes an XPath, so the name is matched against direct children only
            // and is case sensitive.
            XmlNode xNode = node.SelectSingleNode(nodeName);
            // Has Data
            if (xNode != null)
            {
                // A node that is present but empty returns an empty string, which counts as
                // present even for required nodes.
                return xNode.InnerText;  // value exists
            }
            else if (required) // Required (always throw)
            {
                // Only a missing node throws; present but blank values pass the required check.
                throw new Exception(string.Format("Node {0} not found in Xml.", nodeName));
            }
            // Not Required, (return blank value)
            return string.Empty;
        }
    }
}
