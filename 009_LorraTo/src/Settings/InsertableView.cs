/*
 * Names one table that can be inserted into, read from the NAME child of a settings element; the
 * XmlNode constructor expects that child to be present.
 */
using System.Xml;
using System.ComponentModel;

namespace LorraTo.Settings
{
    public class InsertableView
    {
        #region Constants

        private const string cELEMENT_VIEWNAME = "NAME";

        #endregion

        #region Properties

        [DisplayName("Table")]
        public string ViewID { get; set; }

        #endregion

        #region Constructors

        public InsertableView()
        {
        }
        public InsertableView(XmlNode node)
        {
            this.ViewID = node.SelectSingleNode(InsertableView.cELEMENT_VIEWNAME).InnerText;
        }

        #endregion
    }
}
