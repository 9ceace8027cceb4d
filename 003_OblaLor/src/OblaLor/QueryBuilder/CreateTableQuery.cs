/*
 * Builds a CREATE TABLE statement from a DataParamList, with one column definition per parameter.
 * GetQueryString checks the table name and list, then creates a connection only to read its
 * DBType. It hands the work to one of two builders: one writes PERVASIVE syntax and the other
 * MSSQL syntax. Both builders run the same per-column checks and use the same type mapping, and
 * they differ only in identifier quoting, type names, identity text and decimal precision. Any
 * other database type gives an empty string.
 */
using System;

using BrataVio;

namespace OblaLor.QueryBuilder
{
	public class CreateTableQuery : N49AbstractQuery
	{
		/// <summary>
		/// Column type text for the PERVASIVE dialect; each value is padded with spaces so it can
		/// be appended straight after the column name.
		/// </summary>
		private const string cPERV_CHAR = " CHAR ";
		private const string cPERV_INT = " INTEGER ";
		private const string cPERV_STRING = " LONGVARCHAR ";
		private const string cPERV_DECIMAL = " DECIMAL ";
		private const string cPERV_NULL = " NULL ";
		private const string cPERV_NOTNULL = " NOT NULL ";
		private const string cPERV_IDENTITY = " IDENTITY ";

		/// <summary>
		/// MSSQL type names in square brackets; the identity form carries its own INT type and
		/// PRIMARY KEY clause.
		/// </summary>
		private const string cSQL_CHAR = " [CHAR] ";
		private const string cSQL_INT = " [INT] ";
		private const string cSQL_STRING = " [TEXT] ";
		private const string cSQL_DECIMAL = " [DECIMAL] ";
		private const string cSQL_NULL = " NULL ";
		private const string cSQL_NOTNULL = " NOT NULL ";
		private const string cSQL_IDENTITY = " INT IDENTITY PRIMARY KEY";

		public override string GetQueryString(string strTableName, DataParamList Params, WhereConditionList WhereConditions)
		{
			// Only the exact empty string is rejected.
			if ( strTableName == "" )
			{
				throw new Exception ("Table name cannot be blank.");
			}
			if ( Params.Count == 0 )
			{
				throw new Exception("DataParameter List is empty");	
			}
			
			string strQuery = "";

			// The connection is created only to learn which dialect to emit.
			N49Connection oConn = N49ConnectionFactory.Create(N49ConnectionType.AccpacConnection, null);
			if ( oConn.DBType == DatabaseType.MSSQL)
			{
				strQuery = CreateSQLTableQuery(strTableName, Params);
			}
			else if ( oConn.DBType == DatabaseType.PERVASIVE )
			{
				strQuery = CreatePervTableQuery(strTableName, Params);
			}

			// Stays "" when DBType is neither MSSQL nor PERVASIVE.
			return strQuery;
		}
		
		/// <summary>
		/// Writes CREATE TABLE name( followed by comma-separated column definitions and ")"; for
		/// example, an Int32 column "Id" that is not nullable becomes "Id"  INTEGER  NOT NULL.
		/// </summary>
		private string CreatePervTableQuery(string strTableName, DataParamList Params)
		{
			string strQuery = cCREATETABLE;
			strQuery += strTableName; 
			strQuery += "(" ;
			for ( int i = 0; i < Params.Count; i ++ )
			{
				if ( Params[i].ColumnName == "" )
				{
					throw new Exception ("ColumnName is blank at index " + i);
				}

				// TypeCode.Empty means the parameter's type was never set, so there is no column
				// type to emit.
				if ( Params[i].DataType == System.TypeCode.Empty )
				{
					throw new Exception ("DataType is not set at index " + i);
				}

				if ( i > 0 )
				{
					strQuery += ", ";
				}
				
				
				strQuery += "\"";
				strQuery += Params[i].ColumnName;
				strQuery += "\"";

				strQuery += " ";

				/*********
				* Create the column data type
				*
				**********/
				if ( Params[i].IsIdentity )
				{
					// IsIdentity wins over DataType, but DataType must still be non-Empty to pass
					// the check above.
					strQuery += cPERV_IDENTITY;
				}
				else if ( Params[i].DataType == System.TypeCode.Char )
				{
					strQuery += cPERV_CHAR;
				}
				else if ( Params[i].DataType == System.TypeCode.Int16 || Params[i].DataType == System.TypeCode.Int32 ||
					Params[i].DataType == System.TypeCode.Int64 )
				{
					strQuery += cPERV_INT;
				}
				else if ( Params[i].DataType == System.TypeCode.String )
				{
					strQuery += cPERV_STRING;
				}
				else if ( Params[i].DataType == System.TypeCode.Decimal )
				{
					strQuery += cPERV_DECIMAL;
				}
				else
				{
					// Any type not listed above, such as DateTime, Double or Boolean, stops the
					// whole statement.
					throw new Exception("This DataType is not supported when creating a table.");
				}
				// A length or precision is written only when Size is positive; Size 20 on a String
				// column gives LONGVARCHAR (20).
				if ( Params[i].Size > 0 )
				{
					strQuery += "(";
					strQuery += Params[i].Size;
					// A Decimal always gets a scale here, even a zero one: Size 10 with Digits 0
					// gives DECIMAL (10,0).
					if ( Params[i].Digits > 0 || Params[i].DataType == System.TypeCode.Decimal )
					{
						strQuery += ",";
						strQuery += Params[i].Digits;						
					}

					strQuery += ")";
				}
				
				if ( Params[i].CanBeNull )
				{
					strQuery += " NULL ";
				}
				else
				{
					strQuery += " NOT NULL ";
				}
				
			}

			
			strQuery += ")" ;

			return strQuery;

		}

		/// <summary>
		/// Same checks and type order as the PERVASIVE builder, but it wraps column names in square
		/// brackets and uses the MSSQL type names.
		/// </summary>
		private string CreateSQLTableQuery(string strTableName, DataParamList Params)
		{
			string strQuery = "";

			strQuery = cCREATETABLE;
			strQuery += strTableName; 
			strQuery += "(" ;
			for ( int i = 0; i < Params.Count; i ++ )
			{
				if ( Params[i].ColumnName == "" )
				{
					throw new Exception ("ColumnName is blank at index " + i);
				}

				if ( Params[i].DataType == System.TypeCode.Empty )
				{
					throw new Exception ("DataType is not set at index " + i);
				}

				if ( i > 0 )
				{
					strQuery += ", ";
				}
				
				
				strQuery += "[";
				strQuery += Params[i].ColumnName;
				strQuery += "]";

				strQuery += " ";

				/*********
				* Create the column data type
				*
				**********/
				if ( Params[i].IsIdentity )
				{
					strQuery += cSQL_IDENTITY;
				}
				else if ( Params[i].DataType == System.TypeCode.Char )
				{
					strQuery += cSQL_CHAR;
				}
				else if ( Params[i].DataType == System.TypeCode.Int16 || Params[i].DataType == System.TypeCode.Int32 ||
					Params[i].DataType == System.TypeCode.Int64 )
				{
					strQuery += cSQL_INT;
				}
				else if ( Params[i].DataType == System.TypeCode.String )
				{
					strQuery += cSQL_STRING;
				}
				else if ( Params[i].DataType == System.TypeCode.Decimal )
				{
					strQuery += cSQL_DECIMAL;
				}
				else
				{
					throw new Exception("This DataType is not supported when creating a table.");
				}
				if ( Params[i].Size > 0 )
				{
					strQuery += "(";
					strQuery += Params[i].Size;
					// Unlike the PERVASIVE builder, the scale is added only when Digits > 0, so
					// Size 10 with Digits 0 gives [DECIMAL] (10).
					if ( Params[i].Digits > 0)
					{
						strQuery += ",";
						strQuery += Params[i].Digits;						
					}

					strQuery += ")";
				}
				
				if ( Params[i].CanBeNull )
				{
					strQuery += " NULL ";
				}
				else
				{
					strQuery += " NOT NULL ";
				}
				
			}

			
			strQuery += ")" ;

			return strQuery;
		}
	}
}
