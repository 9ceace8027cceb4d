/*
 * Translates a WhereCondition's operator and connector enums into the SQL text the WHERE builder
 * inserts. The translation is done once in the constructor and exposed through read-only
 * properties. Each token is padded with spaces so it can sit directly between a quoted column name
 * and a value.
 */
using System;

using BrataVio;

namespace OblaLor.QueryBuilder
{
	/// <summary>
	/// Do not make this a public class.
	/// </summary>
	internal class WhereStatementObject
	{
		private const string cLIKE = " LIKE ";
		private const string cEQUAL = " = ";
		private const string cNOTEQUAL = " <> ";
		private const string cGREATER = " > ";
		private const string cLESS = " < ";
		private const string cGREATEREQUAL = " >= ";
		private const string cLESSEQUAL = " <= ";

		private const string cAND = " AND ";
		private const string cOR = " OR ";
		
		/// <summary>
		/// The connector for NONE; the WHERE builder treats this empty text as a missing connector
		/// on any condition after the first.
		/// </summary>
		public const string cNONE = "";

		private string m_strOperator;
		private string m_strConnector;


		/// <summary>
		/// Both lookups run here, so constructing the object throws if either enum value is out of
		/// range.
		/// </summary>
		public WhereStatementObject(WhereCondition where)
		{
				
			m_strConnector = GetConnector(where.Connector);
			m_strOperator = GetOperator(where.Operator);
			
		}

		public string Operator
		{
			get
			{
				return m_strOperator;
			}
		}
		
		public string Connector
		{
			get
			{
				return m_strConnector;
			}
		}

		private string GetOperator(WhereCondition.WhereOperator whereOperator)
		{					
			string strQuery = "";
			
			switch(whereOperator)
			{
				case WhereCondition.WhereOperator.EQUAL:
				strQuery = cEQUAL;
				break;

				case WhereCondition.WhereOperator.GREATER:
				strQuery = cGREATER;
				break;

				case WhereCondition.WhereOperator.GREATEREQUAL:
				strQuery = cGREATEREQUAL;
				break;

				case WhereCondition.WhereOperator.LESS:
				strQuery = cLESS;
				break;

				case WhereCondition.WhereOperator.LESSEQUAL:
				strQuery = cLESSEQUAL;
				break;

				case WhereCondition.WhereOperator.LIKE:
				strQuery = cLIKE;
				break;

				case WhereCondition.WhereOperator.NOTEQUAL:
				strQuery = cNOTEQUAL;
				break;

				// Reached only for integer values cast into the enum that are not named members.
				default:
				throw new Exception("Operator not supported: " + whereOperator.ToString());
				
			}

			return strQuery;
		}

		private string GetConnector(WhereCondition.WhereConnector whereConnector)
		{
			string strQuery = "";
			
			switch(whereConnector)
			{
				case WhereCondition.WhereConnector.AND:
				strQuery = cAND;
				break;

				case WhereCondition.WhereConnector.OR:
				strQuery = cOR;
				break;

				// NONE maps to no text, not to an exception.
				case WhereCondition.WhereConnector.NONE:
				strQuery = cNONE;
				break;				

				default:
				throw new Exception("Connector not supported: " + whereConnector.ToString());
			}
			return strQuery;
		}
	}
}
