/*
 * Holds a database field's name, its value and whether it is part of a key, set at construction
 * and read back through methods.
 */
using System;


namespace OblaLor.Tools
{
    /// <summary>
    /// Represent a Database field. This can be used with BusinessObject.cs
    /// </summary>
    [Obsolete]
    public struct KeyField
    {
        private string m_FieldName;
        private object m_Value;
        /// <summary>
        /// A default KeyField has a null name and value and IsKey false.
        /// </summary>
        private bool m_IsKey;

        #region Constructor

        public KeyField(string FieldName, object oValue, bool IsKey)
        {
            m_FieldName = FieldName;
            m_Value = oValue;
            m_IsKey = IsKey;
        }
        #endregion

        public string FieldName()
        {
            return m_FieldName;
        }

        public object Value()
        {
            return m_Value;
        }

        public bool IsKey()
        {
            return m_IsKey;
        }

    }
}
