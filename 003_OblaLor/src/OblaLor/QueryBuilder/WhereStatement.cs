using System;


namespace OblaLor.QueryBuilder
{
	/// <summary>
	/// Turns a WhereConditionList into " WHERE ..." text. An empty list gives the empty string.
	/// </summary>
	public class WhereStatement
	{
		private const string cWHERE = " WHERE ";
		private string m_strWhereStatement;
		
		public WhereStatement()
		{
			m_strWhereStatement = "";
		}

		/// <summary>
		/// Creates a WHERE statement using a WhereConditionList.  Once the WhereConditionList
		/// the ToString() method may be used to retrieve the query.
		/// </summary>
		/// <param name="WhereConditions"></param>
		public WhereStatement(WhereConditionList WhereConditions)
		{
			// The text is built once here, and ToString returns it. Later changes to the list are
			// not reflected.
			m_strWhereStatement = GetWhereStatement(WhereConditions);
		}
		public string GetWhereStatement(WhereConditionList WhereConditions)
		{
			string strQuery = "";
			if ( WhereConditions.Count > 0 ) 
			{
				strQuery = cWHERE;
			}

			for ( int i = 0; i < WhereConditions.Count; i ++)
			{
				string strOperator, strConnector;
				object objValue;
				string strFieldName;
				

				WhereCondition condition = WhereConditions[i];
				
				WhereStatementObject wso = new WhereStatementObject(condition);

				// Every condition must have a DataParameter.
				strFieldName = condition.DataParameter.ColumnName;
				objValue = condition.DataParameter.ColumnData;	
				strOperator = wso.Operator;
				strConnector = wso.Connector;

				//Debug because the strOperator should never equal blank.
				System.Diagnostics.Debug.Assert(strOperator != "", "Where Condition: Operator is blank");

				// Debug because the field name should never be blank
				System.Diagnostics.Debug.Assert(condition.DataParameter.ColumnName != "", "Where Condition: Column Name is blank");
				
				// if it's not the first add the connector to the query. if the connector is blank
				// an exception is thrown.
				if ( i > 0 ) 
				{
					if ( strConnector == "" )
					{
						throw new Exception ("Connector required for this where condition");
					}
					// The connector is written before the field, so the first condition's
					// connector is never used.
					strQuery += strConnector;					
				}

				strQuery += "\"";
				strQuery += strFieldName.Replace("\"", "\"\"");
				strQuery += "\"";

				// A subquery replaces the operator and the value: the field is tested with IN
				// against the subquery's SimpleSelect(true) text, and ColumnData is ignored.
				if ( condition.SubQuery != null )
				{
					strQuery += " IN ";
					strQuery += "(";
					strQuery += condition.SubQuery.SimpleSelect(true);
					strQuery += ")";
				}
				else
				{
					strQuery += (strOperator);
					// String and char values are quoted with embedded quotes doubled. A null value
					// throws here.
					if( condition.DataParameter.DataType == System.TypeCode.String || condition.DataParameter.DataType == System.TypeCode.Char )
					{
						strQuery += "'";
						strQuery += objValue.ToString().Replace("'", "''");
						strQuery += "'";
					}
					else
					{
						strQuery += FormatValue(objValue, condition.DataParameter.DataType);
					}		
				}

			}
			return strQuery;
		}

		private static string FormatValue(object objValue, TypeCode eDataType)
		{
			// Values are written as the insert and update queries write them, with dates quoted here.
			string strValue = N49AbstractQuery.FormatValue(objValue, eDataType);
			return eDataType == TypeCode.DateTime ? "'" + strValue + "'" : strValue;
		}

		public override string ToString()
		{
			return m_strWhereStatement;
		}
	}
}
