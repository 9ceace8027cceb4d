/*
 * Describes an updateable view read from a settings element: its NAME child gives ViewID, and each
 * FIELD child becomes a ViewField in document order. ViewID is kept as stored and is only
 * decrypted when the view is shown through ToString.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using LorraTo.Security;

namespace LorraTo.Settings
{
    public class UpdateableView
    {
        #region Constants

        private const string cELEMENT_VIEWNAME = "NAME";
        private const string cELEMENT_FIELDNAME = "FIELD";

        #endregion

        #region Fields

        private List<ViewField> fields;
        private string viewID;

        #endregion

        #region Properties

        public List<ViewField> Fields
        {
            get { return fields; }
        }
        public string ViewID
        {
            get { return viewID; }
            set { viewID = value; }
        }

        #endregion

        #region Constructors

        public UpdateableView()
        {
            fields = new List<ViewField>();
        }
        public UpdateableView(XmlNode node)
        {
            fields = new List<ViewField>();

            viewID = node.SelectSingleNode(UpdateableView.cELEMENT_VIEWNAME).InnerText;

            XmlNodeList fieldNodes = node.SelectNodes(UpdateableView.cELEMENT_FIELDNAME);
            foreach (XmlNode fieldNode in fieldNodes)
            {
                ViewField field = new ViewField(fieldNode.InnerText);
                fields.Add(field);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Decrypts ViewID on every call, so ViewID must hold encrypted text for the display value
        /// to be readable.
        /// </summary>
        public override string ToString()
        {
            return Encryptor.Decrypt(this.ViewID);
        }
        /// <summary>
        /// Two views are equal when their raw ViewID strings match, regardless of their fields;
        /// only the exact UpdateableView type is compared this way, and other objects fall back to
        /// reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (obj.GetType() == typeof(UpdateableView))
            {
                UpdateableView objToCompare = (UpdateableView)obj;

                return this.viewID.Equals(objToCompare.viewID);
            }
            else
                return base.Equals(obj);
        }

        #endregion
    }
}
