/*
 * Holds one column's name, value and SQL type facts (TypeCode, size, digits, nullability,
 * identity) for the query builders. It also keeps a Formatted flag that QueryFormatter sets after
 * escaping string data. Setting ColumnName or ColumnData clears that flag, so the next
 * FormatParams pass escapes the new value again; the other setters leave it alone. The
 * constructors differ only in how many fields they fill, and the rest keep neutral defaults.
 */
using System;

namespace OblaLor
{
    public class DataParam : IDisposable
    {

        /// <summary>
        /// A single shared instance named "*" for selecting every column. It is a public static
        /// field, so any setter call on it changes it for every caller.
        /// </summary>
        public static DataParam STAR = new DataParam("*");

        #region Data Members

        private String m_strColumnName;
        private Object m_oColumnData;
        /// <summary>
        /// True once QueryFormatter.FormatParam has escaped ColumnData; FormatParams skips params
        /// with this set.
        /// </summary>
        private bool m_bFormatted;
        private TypeCode m_TDataType;
        private int m_iSize;
        private int m_iDigits;
        /// <summary>
        /// Backs CanBeNull; every constructor except the last two sets it to true.
        /// </summary>
        private bool m_bNull;
        /// <summary>
        /// Backs IsIdentity; only the last constructor sets it, so all the others leave it false.
        /// </summary>
        private bool m_bIdentity;

        #endregion

        #region Constructors

        /// <summary>
        /// ColumnData starts as an empty string rather than null, and DataType starts as
        /// TypeCode.DBNull until a caller sets a real type.
        /// </summary>
        public DataParam()
        {
            m_oColumnData = "";
            m_strColumnName = "";
            m_iSize = 0;
            m_iDigits = 0;
            m_TDataType = TypeCode.DBNull;
            m_bFormatted = false;
            m_bNull = true;
        }

        public DataParam(String strColumnName)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = "";
            m_iSize = 0;
            m_iDigits = 0;
            m_TDataType = TypeCode.DBNull;
            m_bFormatted = false;
            m_bNull = true;
        }

        /// <summary>
        /// Size and Digits stay 0 and DataType stays DBNull, so a builder that needs a column type
        /// must have it set afterwards.
        /// </summary>
        public DataParam(String strColumnName, Object oColumnData)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = oColumnData;
            m_TDataType = TypeCode.DBNull;
            m_bFormatted = false;
            m_iSize = 0;
            m_iDigits = 0;
            m_bNull = true;
        }

        public DataParam(String strColumnName, Object oColumnData, TypeCode TDataType)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = oColumnData;
            m_TDataType = TDataType;
            m_iSize = 0;
            m_iDigits = 0;
            m_bFormatted = false;
            m_bNull = true;
        }

        public DataParam(String strColumnName, Object oColumnData, TypeCode TDataType, int iSize)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = oColumnData;
            m_TDataType = TDataType;
            m_iSize = iSize;
            m_iDigits = 0;
            m_bFormatted = false;
            m_bNull = true;
        }

        public DataParam(String strColumnName, Object oColumnData, TypeCode TDataType, int iSize, int iDigits)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = oColumnData;
            m_TDataType = TDataType;
            m_iSize = iSize;
            m_iDigits = iDigits;
            m_bFormatted = false;
            m_bNull = true;
        }

        public DataParam(String strColumnName, Object oColumnData, TypeCode TDataType, int iSize, int iDigits, bool bNull)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = oColumnData;
            m_TDataType = TDataType;
            m_iSize = iSize;
            m_iDigits = iDigits;
            m_bFormatted = false;
            m_bNull = bNull;
        }

        public DataParam(String strColumnName, Object oColumnData, TypeCode TDataType, int iSize, int iDigits, bool bNull, bool bIdentity)
        {
            m_strColumnName = strColumnName;
            m_oColumnData = oColumnData;
            m_TDataType = TDataType;
            m_iSize = iSize;
            m_iDigits = iDigits;
            m_bFormatted = false;
            m_bNull = bNull;
            m_bIdentity = bIdentity;
        }

        #endregion

        #region Public Properties

        public String ColumnName
        {
            get
            {
                return m_strColumnName;
            }
            set
            {
                // Clearing Formatted here means a renamed param is formatted again by the next
                // QueryFormatter.FormatParams pass.
                m_bFormatted = false;
                m_strColumnName = value;
            }
        }

        public Object ColumnData
        {
            get
            {
                return m_oColumnData;
            }
            set
            {
                // A new value may contain unescaped quotes, so the flag is cleared to make
                // FormatParams escape it.
                m_bFormatted = false;
                m_oColumnData = value;
            }
        }

        public TypeCode DataType
        {
            get
            {
                return m_TDataType;
            }
            set
            {
                // Unlike the ColumnName and ColumnData setters, this leaves Formatted as it is.
                m_TDataType = value;
            }
        }

        public bool Formatted
        {
            get
            {
                return m_bFormatted;
            }
            set
            {
                m_bFormatted = value;
            }
        }

        public int Size
        {
            get
            {
                return m_iSize;
            }
            set
            {
                m_iSize = value;
            }
        }

        public int Digits
        {
            get
            {
                return m_iDigits;
            }
            set
            {
                m_iDigits = value;
            }
        }

        public bool CanBeNull
        {
            get
            {
                return m_bNull;
            }
            set
            {
                m_bNull = value;
            }
        }

        public bool IsIdentity
        {
            get
            {
                return m_bIdentity;
            }
            set
            {
                m_bIdentity = value;
            }
        }

        #endregion

        #region Data Functions

        /// <summary>
        /// Builds a one-line description such as "ColumnName: QTY, ColumnData: 5, DataType:
        /// Decimal, Size: 9, Digits: 0". CanBeNull, IsIdentity and Formatted are left out.
        /// </summary>
        public override String ToString()
        {
            String strDescription = "ColumnName: ";
            strDescription += m_strColumnName + ", ";
            strDescription += "ColumnData: ";
            // String.Format renders a null ColumnData as an empty string, so a null value shows as
            // "ColumnData: , ".
            strDescription += String.Format("{0}, ", m_oColumnData);
            strDescription += "DataType: ";
            strDescription += m_TDataType + ", ";
            strDescription += "Size: ";
            strDescription += m_iSize + ", ";
            strDescription += "Digits: ";
            strDescription += m_iDigits;
            return strDescription;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Holds no resources, so disposing does nothing; it only lets callers wrap a param in a
        /// using block.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
