/*
 * Wraps one field name of an updateable view; instances compare by name and display the name
 * itself.
 */
using System;
using System.Xml.Serialization;

namespace LorraTo.Settings
{
    public class ViewField
    {
        #region Fields

        private string fieldName;

        #endregion

        #region Properties

        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        #endregion

        #region Constructors

        public ViewField()
        {
        }
        public ViewField(string field)
        {
            this.fieldName = field;
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return this.FieldName;
        }
        /// <summary>
        /// Only an exact ViewField with a non-null name can be equal, and the test is the
        /// case-sensitive string Equals on FieldName; any other type falls back to reference
        /// equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            if (obj.GetType() == typeof(ViewField))
            {
                ViewField objToCompare = (ViewField)obj;

                if (objToCompare.FieldName == null)
                    return false;

                return this.FieldName.Equals(objToCompare.FieldName);
            }
            else
                return base.Equals(obj);
        }

        #endregion
    }
}
