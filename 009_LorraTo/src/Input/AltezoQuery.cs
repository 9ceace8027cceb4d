/*
 * Parses a query request from the base payload. It reads the same source, view, filter, fields,
 * connection type and input type as a command, plus page and page size, the key, a list of sort
 * directions and optional group-by columns, then calls SetParameters.
 */
using System;
using System.Xml;

namespace LorraTo.Input
{
    class AltezoQuery : AltezoInput
    {


        public AltezoQuery(byte[] Data)
            : base(Data)
        {
        }

        public override void Process()
        {

            XmlDocument doc = this.GetDocument();

            XmlNodeList nodeList = doc.GetElementsByTagName(cROOT);
            XmlNode node = nodeList[0];
            mstrSource = GetInnerText(node, cXML_SOURCE);
            mstrView = GetInnerText(node, cXML_VIEW);
            mstrFilter = GetInnerText(node, cXML_PARAMS);
            mstrFields = GetFields(node.SelectSingleNode(cXML_FIELDS));
            // The page text holds two numbers joined by cXML_PAGESEPARATOR: page first, entries
            // per page second. With only one part, index [1] throws IndexOutOfRangeException.
            miPage = Convert.ToInt32(GetInnerText(node, cXML_PAGE).Split(cXML_PAGESEPARATOR)[0]);
            miEntriesPerPage = Convert.ToInt32(GetInnerText(node, cXML_PAGE).Split(cXML_PAGESEPARATOR)[1]);
            mType = (ConnectionType)Enum.ToObject(typeof(ConnectionType), Convert.ToInt32(GetInnerText(node, cXML_CTYPE)));
            inputType = (InputType)(Convert.ToInt32(GetInnerText(node, cXML_INPUTTYPE)));
            mstrKey = GetInnerText(node, cXML_KEY);
            // Sort directions are comma-separated integers, each cast to Sort; for example, "0,1"
            // yields two entries.
            string[] tempSorts = GetInnerText(node, cXML_SORT, Convert.ToInt32(Sort.Descending)).Split(',');
            mSorts = new Sort[tempSorts.Length];
            for (int i = 0; i < mSorts.Length; i++)
            {
                mSorts[i] = (Sort)(Convert.ToInt32(tempSorts[i]));
            }
            if (NodeExists(node, cXML_GROUPBY))
            {
                // Empty parts are dropped, so a trailing separator adds no column; an absent node
                // gives an empty array rather than null.
                mstrGroupBy = GetInnerText(node, cXML_GROUPBY).Split(cXML_PAGESEPARATOR, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                mstrGroupBy = new string[] { };
            }
            SetParameters();
        }
    }
}
