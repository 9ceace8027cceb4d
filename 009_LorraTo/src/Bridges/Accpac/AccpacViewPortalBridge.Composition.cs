using System;
using System.Xml;
using AccpacCOMAPI;

namespace LorraTo.Bridges.Accpac
{
    internal partial class AccpacViewPortalBridge
    {
        /// <summary>
        /// Composes the view with the views ViewCompositions.xml lists for it. The request's LIST/FIELD
        /// elements that carry a VALUE are put into the header view (the view itself when it has none),
        /// and a header is read, so a detail view browses the lines of that header.
        /// </summary>
        private void SetupFields(AccpacView aView, XmlDocument doc)
        {
            AccpacViewComposer composer = new AccpacViewComposer();
            composer.ComposeView(mDBLink, aView);
            AccpacView header = composer.GetHeader(mDBLink, aView);

            foreach (XmlNode fieldNode in doc.SelectNodes("XML/LIST/FIELD[VALUE]"))
            {
                string strFieldName = fieldNode.SelectSingleNode("NAME").InnerText.Trim();
                ((IAccpacViewField)(header ?? aView).Fields.get_FieldByName(strFieldName)).Value = fieldNode.SelectSingleNode("VALUE").InnerText;
            }

            if (header != null)
                header.Read();
        }

        /// <summary>
        /// Processes the view when the request set field values.
        /// </summary>
        private void ProcessView(AccpacView aView, XmlDocument doc)
        {
            if (doc.SelectSingleNode("XML/LIST/FIELD[VALUE]") != null)
                aView.Process();
        }
    }
}
