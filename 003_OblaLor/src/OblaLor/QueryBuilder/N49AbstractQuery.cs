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
	}
}
