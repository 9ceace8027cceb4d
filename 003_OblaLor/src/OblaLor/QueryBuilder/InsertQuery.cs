/*
 * Builds an INSERT INTO statement whose VALUES come from the DataParamList. It can include a
 * quoted column list, and it quotes and escapes each value according to its TypeCode.
 */
using System;

namespace OblaLor.QueryBuilder
{
	public class InsertQuery : N49AbstractQuery
	{
		public InsertQuery()
		{
		}


		

		public override string GetQueryString(string strTableName, DataParamList Params, WhereConditionList WhereConditions)
		{
			if ( strTableName == "" )
			{
				throw new Exception ("Table name cannot be blank.");
			}
			string strQuery = "";

			strQuery = cINSERT;
			strQuery += strTableName;
			
			// The first parameter decides the form: if it has a name, every parameter must have
			// one and a column list is written; if it has none, the values are given by position
			// only.
			if ( Params[0].ColumnName != "" )
			{
				strQuery += "(";						
					
				for ( int i = 0; i < Params.Count; i ++ )
				{
					if ( i > 0 )
					{
						strQuery += ", ";
					}
					if ( Params[i].ColumnName == "" )
					{
						throw new Exception("Parameter's ColumnName is blank");					
					}

					strQuery += "\"";
					strQuery += Params[i].ColumnName;
					strQuery += "\"";
				}
				strQuery += ")";
			}
			strQuery += cVALUES;
			strQuery += "(";
			for ( int i = 0; i < Params.Count; i ++ )
			{
				if ( i > 0 )
				{
					strQuery += ", ";
				}
				// Only String and Char values are checked for null here, because FormatValue calls
				// ToString on them.
				if ( ( Params[i].DataType == System.TypeCode.String || Params[i].DataType == System.TypeCode.Char )
					&& Params[i].ColumnData == null )
				{
					throw new Exception("Parameter value is null");						
				}
				
				
				// Text and dates are wrapped in single quotes; numbers are written bare.
				if ( Params[i].DataType == System.TypeCode.String || Params[i].DataType == System.TypeCode.Char || Params[i].DataType == System.TypeCode.DateTime)
				{
					strQuery += "'";
				}

				// Single quotes inside the formatted value are doubled, so it's becomes 'it''s'.
				strQuery += FormatValue(Params[i].ColumnData, Params[i].DataType).Replace("'", "''");
					
				if ( Params[i].DataType == System.TypeCode.String || Params[i].DataType == System.TypeCode.Char || Params[i].DataType == System.TypeCode.DateTime)
				{
					strQuery += "'";
				}
				
			}
			strQuery += ")";


			return strQuery;
		}
	}
}
