/*
 * Describes one column of a record: its name, key flag, .NET type code, length, decimals, value,
 * mapped property name and database type. A Field is built either from an XML node's attributes or
 * directly from a name with a type code or a value. FieldTypeString turns between text type names
 * and type codes in both directions. When read, it yields a column type declaration whose text
 * depends on FieldLength, Decimals and, for strings, DBType. Clone gives an independent Field that
 * holds the same value reference.
 */
using System;
using System.Xml;

namespace OblaLor
{
	/// <summary>
	/// Summary description for Field.
	/// </summary>
	public class Field : ICloneable
	{
		#region Constructors

		public Field()
		{
		}

		#region ctor: Read Field from XML
		/// <summary>
		/// Every attribute except type is read through GetAttribute, so a missing one becomes an
		/// empty string. A failed TryParse then leaves false or 0: key="yes" gives KeyField false,
		/// and length="abc" gives FieldLength 0.
		/// </summary>
		public Field(XmlNode fieldNode)
		{
			bool bKey = false;
			int iLength = 0;
			int iDecimal = 0;
			this.FieldName = GetAttribute(fieldNode, cFIELD_NAME).ToString();
            bool.TryParse(GetAttribute(fieldNode, cFIELD_KEY).ToString().Trim(), out bKey);
			this.KeyField = bKey;
			// Type is read straight from the attribute collection, so the node must carry a type
			// attribute or this line throws. The text is then mapped to a TypeCode by the
			// FieldTypeString setter.
			this.FieldTypeString = fieldNode.Attributes[cFIELD_TYPE].Value.ToString().Trim();
			int.TryParse(GetAttribute(fieldNode, cFIELD_LENGTH).ToString(), out iLength);
			this.FieldLength = iLength;
			int.TryParse(GetAttribute(fieldNode, cFIELD_DECIMAL).ToString(), out iDecimal);
			this.Decimals = iDecimal;
			this.mPropertyName = GetAttribute(fieldNode, cFIELD_PROPERTY).ToString();
		}

		#region GetAttribute

		/// <summary>
		/// Returns the attribute's text, or an empty string when it is absent or reading it throws.
		/// Callers can therefore call ToString and Trim on the result without a null check.
		/// </summary>
		private object GetAttribute(XmlNode field, string strAttribute)
		{
			try
			{
				if(field.Attributes[strAttribute] != null)
					return field.Attributes[strAttribute].Value.ToString();
				return string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}
		#endregion
		#endregion
		#region ctor: FieldName, TypeCode, Key
		
		public Field(string FieldName, TypeCode typeCode, bool KeyField)
		{
			
			// A field built from a type code starts with a null value.
			this.Init(FieldName, null, KeyField, typeCode);
		}
		#endregion
		#region ctor: FieldName, FieldValue, KeyField
		public Field(string FieldName, object FieldValue, bool KeyField)
		{
			
			// Both value constructors fix the type at Char, whatever the runtime type of
			// FieldValue is; SetFieldType or FieldType can change it later.
			this.Init(FieldName, FieldValue, KeyField, TypeCode.Char);
		}
		#endregion
		#region ctor: FieldName, FieldValue
		public Field(string FieldName, object FieldValue)
		{

			this.Init(FieldName, FieldValue, false, TypeCode.Char);
		}
		#endregion
		#region Init
		/// <summary>
		/// Sets only key, name, value and type. Length and decimals keep their initial 0, and
		/// PropertyName stays null.
		/// </summary>
		private void Init(string FieldName, object FieldValue, bool KeyField, TypeCode typeCode)
		{
			//Used to share a common constructor code
			this.mKeyField = KeyField;
			this.mFieldName = FieldName;
			this.mFieldValue = FieldValue;
			this.mFieldType = typeCode;
		}
		#endregion

		#endregion

		#region (Properties)
		#region OblaLor.Field.Decimal
        private const string cFIELD_DECIMAL = "decimal";
        private const string cFIELD_KEY = "key";
        private const string cFIELD_LENGTH = "length";
        private const string cFIELD_NAME = "name";
		private int mFieldDecimals = 0;
		public int Decimals
		{
			get
			{
				return this.mFieldDecimals;
			}
			set
			{
				mFieldDecimals = value;
			}
		}

		#endregion OblaLor.Field.Decimal
		#region OblaLor.Field.PropertyName
		private string mPropertyName;
		public string PropertyName
		{
			get
			{
				return this.mPropertyName;
			}
			set
			{
				this.mPropertyName = value;
			}
		}
		#endregion OblaLor.Field.PropertyName
		#region OblaLor.Field.FieldType
		/// <summary>
		/// Char is the default, so the FieldTypeString getter yields "VARCHAR(0)" on a new Field
		/// until the type or length is set.
		/// </summary>
		private TypeCode mFieldType = TypeCode.Char;
		public TypeCode FieldType
		{
			get
			{
				return this.mFieldType;
			}
			set
			{
				mFieldType = value;
			}
		}

		#endregion OblaLor.Field.FieldType

		#region OblaLor.Field.DBType
		private BrataVio.DatabaseType mDBType;
		public BrataVio.DatabaseType DBType
		{
			get
			{
				return this.mDBType;
			}
			set
			{
				this.mDBType = value;
			}
		}
		#endregion OblaLor.Field.DBType
		#region Function : Set Type using System.Type

		/// <summary>
		/// Maps a CLR type onto the smaller set of type codes used here. double and decimal both
		/// become Decimal, DateTime becomes String, and byte[] becomes Object. Any type not listed,
		/// such as bool or float, throws.
		/// </summary>
		public void SetFieldType(System.Type fieldType)
		{
			if(fieldType.Equals(typeof(string)))
				this.FieldType  = TypeCode.String;
			else if(fieldType.Equals(typeof(Int16)))
				this.FieldType = TypeCode.Int16;
			else if(fieldType.Equals(typeof(byte[])))
				this.FieldType = TypeCode.Object;
			else if(fieldType.Equals(typeof(Int32)))
				this.FieldType = TypeCode.Int32;
			else if (fieldType.Equals(typeof(double)))
				this.FieldType = TypeCode.Decimal;
			else if (fieldType.Equals(typeof(decimal)))
				this.FieldType = TypeCode.Decimal;
			else if(fieldType.Equals(typeof(Int64)))
				this.FieldType = TypeCode.Int64;
			else if(fieldType.Equals(typeof(DateTime)))
				this.FieldType = TypeCode.String;
			else
				throw new Exception("Not a legitimate Field Type.");
		}

		#endregion
		#region OblaLor.Field.KeyField
		private bool mKeyField = false;
		public bool KeyField
		{
			get
			{
				return this.mKeyField;
			}
			set
			{
				this.mKeyField = value;
			}
		}
		#endregion
		#region OblaLor.Field.FieldName
		private string mFieldName = string.Empty;
		public string FieldName
		{
			get
			{
				return this.mFieldName;
			}
			set
			{
				this.mFieldName = value;
			}
		}
		#endregion
		#region OblaLor.Field.FieldValue
		private object mFieldValue;
		public object FieldValue
		{
			get
			{
				return this.mFieldValue;
			}
			set
			{
				this.mFieldValue = value;
			}
		}

		#endregion
		#region OblaLor.Field.FieldLength
		public int FieldLength
		{
			get
			{
				return this.mFieldLength;
			}
			set
			{
				this.mFieldLength = value;
			}
		}
		private int mFieldLength = 0;

        private const string cFIELD_TYPE = "type";
        private const string cFIELD_PROPERTY = "property";
				
		#endregion
		#region OblaLor.Field.FieldTypeString
		public string FieldTypeString
		{
			get
			{
				// Example: with Decimal, FieldLength 10 and Decimals 2 this returns "DECIMAL(10,
				// 2)". Int16, Int32 and Int64 all collapse to "INT". Codes without a case, such as
				// DateTime or Boolean, return the enum name, for example "DateTime".
				switch (this.FieldType)
				{
						
					case TypeCode.Int32:
						return "INT";
					case TypeCode.Double:
						return "DECIMAL(" + this.FieldLength.ToString() + ", " + this.Decimals.ToString() + ")";
					case TypeCode.Decimal:
						return "DECIMAL(" + this.FieldLength.ToString() + ", " + this.Decimals.ToString() + ")";
					case TypeCode.Char:
						return "VARCHAR(" + this.FieldLength.ToString() + ")";
					case TypeCode.Int16:
						return "INT";
					case TypeCode.Int64:
						return "INT";
					case TypeCode.String:
						// Unbounded text is declared as LONGVARCHAR for PERVASIVE and as TEXT for
						// every other database type.
						if(this.DBType == BrataVio.DatabaseType.PERVASIVE)
							return "LONGVARCHAR";
						else
							return "TEXT";

					default:
						return this.FieldType.ToString();
				}
			}
			set
			{
				// Matching ignores case and surrounding spaces, so " varchar " selects Char. A
				// null value throws here. Unknown names give TypeCode.Empty instead of an error,
				// and the getter then returns "Empty".
				string strValue = value.Trim().ToUpper();
				if (strValue.Equals("STRING"))
					this.FieldType = TypeCode.String;
				else if(strValue.Equals("INT"))
					this.FieldType = TypeCode.Int32;
				else if(strValue.Equals("BOOL"))
					this.FieldType = TypeCode.Boolean;
				else if(strValue.Equals("DATE"))
					this.FieldType = TypeCode.DateTime;
				else if(strValue.Equals("TIME"))
					this.FieldType = TypeCode.DateTime;
				else if(strValue.Equals("DATETIME"))
					this.FieldType = TypeCode.DateTime;
				else if(strValue.Equals("CHAR"))
					this.FieldType = TypeCode.Char;
				else if(strValue.Equals("DECIMAL"))
					this.FieldType = TypeCode.Decimal;
				else if(strValue.Equals("DOUBLE"))
					this.FieldType = TypeCode.Double;
				else if(strValue.Equals("VARCHAR"))
					this.FieldType = TypeCode.Char;
				else if(strValue.Equals("TEXT"))
					this.FieldType = TypeCode.String;
				else
					this.FieldType = TypeCode.Empty;
			}
		}
		#endregion
		#endregion (Properties)
		#region ICloneable
		public object Clone()
		{
			// Fields are copied one by one into a new Field. FieldValue is copied as a reference,
			// so a mutable value object is shared with the original.
			Field o = new Field();
			o.mKeyField = this.mKeyField;
			o.mFieldName = this.mFieldName;
			o.mFieldValue = this.mFieldValue;
			o.FieldType = this.FieldType;
			o.FieldLength = this.FieldLength;
			o.Decimals = this.Decimals;
			o.mPropertyName = this.mPropertyName;
			return o;
		}

		#endregion
	}
}
