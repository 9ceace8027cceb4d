using System;
using System.Linq;
using System.Xml;
using AccpacCOMAPI;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Serializer;
using LorraTo.Settings;

namespace LorraTo.Bridges.Accpac.Serializer
{
    /// <summary>
    /// Bridge to use serializer from serializer library
    /// </summary>
    internal class SerializerBridge : ASerializerBridge
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opts"></param>
        /// <param name="input"></param>
        public SerializerBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        /// <summary>
        /// Serializes the provided serialized xml.
        /// </summary>
        /// <param name="serializer"></param>
        /// <param name="xmlDoc"></param>
        /// <param name="errorManager"></param>
        /// <param name="keyfield"></param>
        /// <returns></returns>
        protected override XmlDocument Serialize(SuperViewSerializer serializer, XmlDocument xmlDoc, ErrorManager errorManager, string keyfield)
        {
            // DocumentElement is the root element, the same node GetBaseViewId read its view id
            // from.
            XmlNode node = xmlDoc.DocumentElement;
            serializer.Serialize(node, errorManager);

            //check errors before getting results/keyfield
            if (errorManager.Messages.Any(m => m.Type == N49Message.MessageType.Error) == false)
            {
                try
                {
                    var superview = serializer.SuperView;
                    var dataSource = superview.GetDataSource(superview.ParentViewId);

                    //get keyfield values from view
                    return GetKeyFieldsXml(keyfield, dataSource);
                }
                catch (Exception ex)
                {
                    // This message tells the caller the write itself went through and only reading
                    // back the keys failed, so the request should not simply be resent.
                    errorManager.AddError(new Exception("Processing completed successfully however an error occured while retrieving results."));
                    errorManager.AddError(ex, AccpacOptions.Session);
                }
            }
            else
            {
                //error occurred
                return new XmlDocument();
            }
            // Reached only after the key read failed; the empty document plus the error messages
            // make the base class throw.
            return new XmlDocument();
        }

        protected XmlDocument GetKeyFieldsXml(string keyField, AccpacView view)
        {
            XmlDocument doc = new XmlDocument();
            XmlDeclaration xmldecl;
            // The declaration is placed ahead of the Results element, so the warning lookup in the
            // base class still finds Results.
            xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
            doc.AppendChild(xmldecl);
            XmlNode resultsNode = doc.CreateElement("Results");
            if (!string.IsNullOrWhiteSpace(keyField))
            {
                // Keys are split on single spaces; two spaces in a row give an empty name, and
                // CreateElement then throws.
                string[] keys = keyField.Split(' ');
                foreach (string key in keys)
                {
                    // pull value from view
                    //get string
                    XmlElement resultNode = doc.CreateElement(key);
                    resultNode.InnerText = Convert.ToString(view.Fields.get_FieldByName(key).Value, System.Globalization.CultureInfo.InvariantCulture);
                    resultsNode.AppendChild(resultNode);
                }
            }
            doc.AppendChild(resultsNode);

            return doc;
        }
    }

}
