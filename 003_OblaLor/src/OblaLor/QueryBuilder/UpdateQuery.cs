/*
 * Builds UPDATE table SET "col" = value, ... from the DataParamList and then appends the WHERE
 * text built from the condition list. Values are quoted and escaped the way InsertQuery does it.
 */
using System;

namespace OblaLor.QueryBuilder
{
	public class UpdateQuery : N49AbstractQuery
	{
		public UpdateQuery()
		{
		}

		public override string GetQueryString(string strTableName, DataParamList Params, WhereConditionList WhereConditions)
		{
			if ( strTableName == "" )
			{
				throw new Exception ("Table name cannot be blank.");
			}

			string strQuery = "";

			strQuery = cUPDATE;
			strQuery += strTableName;

			strQuery += cSET;
			// This check runs after SET is appended, but it throws before the text is used.
			if ( Params.Count == 0 )
			{
				throw new Exception("There are no data parameters");
			}
			for ( int i = 0; i < Params.Count; i ++ )
			{
				if ( i > 0 )
				{
					strQuery += ", ";
				}
				// Every parameter needs a non-null value, whatever its type.
				if ( Params[i].ColumnData == null )
				{
					throw new Exception("ColumnData is empty for index " + i );					
				}
				if ( Params[i].ColumnName == "" )
				{
					throw new Exception("ColumnName is blank for index " + i );	
				}
				
				strQuery += "\"";
				// Column names have embedded double quotes doubled.
				strQuery += Params[i].ColumnName.Replace("\"", "\"\"");
				strQuery += "\"";
				strQuery += " = ";
				
				if ( Params[i].DataType == System.TypeCode.String || Params[i].DataType == System.TypeCode.Char || Params[i].DataType == System.TypeCode.DateTime)
				{
					strQuery += "'";
				}
				
				// The value is formatted by type and its single quotes are doubled; for example,
				// String abc gives 'abc'.
				strQuery += FormatValue(Params[i].ColumnData, Params[i].DataType).Replace("'", "''");
				
				if ( Params[i].DataType == System.TypeCode.String || Params[i].DataType == System.TypeCode.Char || Params[i].DataType == System.TypeCode.DateTime)
				{
					strQuery += "'";
				}
				
			}


			// The condition list is passed straight in, and an empty list adds no WHERE.
			WhereStatement whereStatement = new WhereStatement(WhereConditions);
			strQuery += whereStatement.ToString();

			return strQuery;
		}
	}
}
