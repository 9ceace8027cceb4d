/*
 * Base class for the query builders: it holds the SQL keyword constants they share, the
 * GetQueryString contract, and FormatValue. FormatValue turns a value into the text that the
 * INSERT, UPDATE and WHERE builders embed.
 */
using System;
using BrataVio;

namespace OblaLor.QueryBuilder
{
	public abstract class N49AbstractQuery
	{
		protected const string cSELECT = "SELECT ";
		protected const string cINSERT = "INSERT INTO ";
		protected const string cUPDATE = "UPDATE ";
		protected const string cDELETE = "DELETE FROM ";
		protected const string cCREATETABLE = "CREATE TABLE ";

		protected const string cWHERE = " WHERE ";
		protected const string cFROM = " FROM ";
		protected const string cVALUES = " VALUES ";
		protected const string cSET = " SET ";
		protected const string cDISTINCT = " DISTINCT ";
		protected const string cORDERBY = " ORDER BY ";
		protected const string cASCENDING = " ASC ";
		protected const string cDESCENDING = " DESC ";
	
		public abstract string GetQueryString(string strTableName, DataParamList Params, WhereConditionList WhereConditions);

		/// <summary>
		/// String-like codes use ToString, so the value must not be null. DateTime is written as
		/// yyyy-MM-dd HH:mm:ss in the invariant culture. Other codes are first converted with
		/// Convert.ChangeType; a string "42" with Int32 gives 42, and a value that cannot convert
		/// throws.
		/// </summary>
		internal static string FormatValue(object objValue, TypeCode eDataType)
		{
			switch (eDataType)
			{
				case TypeCode.Empty:
				case TypeCode.Object:
				case TypeCode.DBNull:
				case TypeCode.String:
				case TypeCode.Char:
					return objValue.ToString();
				case TypeCode.DateTime:
					return Convert.ToDateTime(objValue, System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				default:
					return Convert.ChangeType(objValue, eDataType).ToString();
			}
		}
	}
}
