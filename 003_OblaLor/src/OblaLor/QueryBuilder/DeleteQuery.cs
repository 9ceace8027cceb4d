/*
 * Builds DELETE FROM for a table and appends the WHERE text that WhereStatement builds from the
 * condition list; the parameter list is ignored.
 */
using System;

namespace OblaLor.QueryBuilder
{	
	public class DeleteQuery : N49AbstractQuery
	{
		public override string GetQueryString(string strTableName, DataParamList Params, WhereConditionList WhereConditions)
		{
			if ( strTableName == "" )
			{
				throw new Exception ("Table name cannot be blank.");
			}

			string strQuery = cDELETE;
		
			strQuery += strTableName;
		
			WhereStatement whereStatement = new WhereStatement();
			
		
			// An empty condition list adds nothing, so the statement targets every row of the
			// table.
			strQuery += whereStatement.GetWhereStatement(WhereConditions);
			
			return strQuery;

		}
	}
}
