/*
 * Parses a command request from the XML payload held by the AltezoInput base. It reads source,
 * view, filter, optional key, connection type and input type, the field names, and a parallel
 * array of field values, then calls SetParameters. Process must run before FieldValues is read,
 * because the array stays null until then. Values are collected in document order, so index i of
 * FieldValues belongs to the field name at the same index, which the length check enforces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LorraTo.Input
{
    public class AltezoCommand : AltezoInput
    {
        const string cFIELD_VALUE = "VALUE";
        const string cFIELD_NAME = "NAME";
        private string[] fieldValues;

        public AltezoCommand(byte[] Data)
            : base(Data)
        {

        }

        public string[] FieldValues
        {
            get { return fieldValues; }
        }

        public override void Process()
        {
            XmlDocument doc;
            try
            {
                doc = this.GetDocument();
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get document while processing. " + ex.Message);
            }
            XmlNodeList nodeList = doc.GetElementsByTagName(cROOT);
            // Only the first root element is read; if there is none, the XmlNodeList indexer
            // yields null here.
            XmlNode node = nodeList[0];
            mstrSource = GetInnerText(node, cXML_SOURCE);
            mstrView = GetInnerText(node, cXML_VIEW);
            mstrFilter = GetInnerText(node, cXML_PARAMS);
            mstrFields = GetFields(node.SelectSingleNode(cXML_FIELDS));
            fieldValues = GetFieldValues(node.SelectSingleNode(cXML_FIELDS));
            // Convert.ToInt32 throws FormatException on non-numeric text, and the cast accepts any
            // integer, defined member or not.
            mType = (ConnectionType)(Convert.ToInt32(GetInnerText(node, cXML_CTYPE)));
            inputType = (InputType)(Convert.ToInt32(GetInnerText(node, cXML_INPUTTYPE)));
            // The key is optional for commands; without the node, mstrKey keeps whatever it held
            // before.
            if (NodeExists(node, cXML_KEY))
            {
                mstrKey = GetInnerText(node, cXML_KEY);
            }
            // For example, three names with two values stop here, before SetParameters runs.
            if (mstrFields.Length != fieldValues.Length)
            {
                throw new Exception("Different number of fields and values sent.");
            }

            SetParameters();
        }

        private string[] GetFieldValues(XmlNode node)
        {
            // A missing fields node gives an empty array, which passes the length check only when
            // GetFields also returns no names.
            if (node == null) return new string[] { };
            List<String> returnData = new List<string>();
            XmlNodeList fieldList = node.SelectNodes(cXML_FIELD);
            foreach (XmlNode child in fieldList)
            {
                XmlNode valueNode = child.SelectSingleNode(cFIELD_VALUE);
                // A field lacking a value aborts the whole parse instead of being skipped, so
                // names and values cannot drift out of step; the field's name goes into the
                // message when present.
                if (valueNode == null)
                {
                    XmlNode fieldNode = child.SelectSingleNode(cFIELD_NAME);
                    if (fieldNode != null)
                    {
                        throw new Exception(string.Format("Field {0} has no value node.", fieldNode.InnerText));
                    }
                    else
                    {
                        throw new Exception("Field has no value node.");
                    }
                }
                returnData.Add(valueNode.InnerText);
            }
            return returnData.ToArray();
        }
    }
}
