/*
 * One WHERE predicate: a DataParam supplies the column name, value and type, and an operator and a
 * connector sit alongside it. The connector joins the predicate to the previous one. When SubQuery
 * is set, the WHERE builder writes the column IN (subquery) and ignores the operator and value.
 */
namespace OblaLor.QueryBuilder
{
	public class WhereCondition
	{
		public enum WhereOperator
		{
			LIKE,
			EQUAL,
			NOTEQUAL,
			GREATER,
			LESS,
			GREATEREQUAL,
			LESSEQUAL
		};

		public enum WhereConnector
		{
			AND,
			OR,
			NONE
		};

		private DataParam m_dataParam;
		private WhereOperator m_operator;
		private WhereConnector m_connector;
		
		private Query m_subQuery;

		/// <summary>
		/// Leaves DataParameter null and Operator at its default, LIKE, which is the first enum
		/// member.
		/// </summary>
		public WhereCondition()
		{
			m_connector = WhereConnector.NONE;
		}

		public WhereCondition(DataParam dataParam, WhereOperator whereOperator)
		{
			m_dataParam = dataParam;
			m_operator = whereOperator;
			// NONE is accepted only on the first condition of a list; later ones need AND or OR or
			// the WHERE builder throws.
			m_connector = WhereConnector.NONE;
		}

		public WhereCondition(DataParam dataParam, 
							  WhereOperator whereOperator, 
							  WhereConnector whereConnector)
		{
			m_dataParam = dataParam;
			m_operator = whereOperator;
			m_connector = whereConnector;
		}


		public DataParam DataParameter
		{
			get
			{
				return m_dataParam;
			}
			set
			{
				m_dataParam = value;
			}
		}

		public WhereOperator Operator
		{
			get
			{
				return m_operator;
			}
			set
			{
				m_operator = value;
			}
		}

		public WhereConnector Connector
		{
			get
			{
				return m_connector ;
			}
			set
			{
				m_connector = value;
			}	
		}

		/// <summary>
		/// A query to use as subquery.
		/// 
		/// Can be used for SQL IN queries
		/// </summary>
		public Query SubQuery
		{
			get
			{
				return m_subQuery;
			}
			set
			{
				m_subQuery = value ;
			}
		}

		
		/// <summary>
		/// Debug text, not SQL; it needs a non-null DataParameter and goes through
		/// WhereStatementObject, so an operator or connector outside the enums throws.
		/// </summary>
		public override string ToString()
		{
			string strQuery;		

			WhereStatementObject wso = new WhereStatementObject(this);
			
			strQuery = m_dataParam.ToString();
			strQuery += ", ";
			strQuery += "Operator :";
			strQuery += wso.Operator;
			strQuery += ", ";
			strQuery += "Connector :";
			strQuery += wso.Connector;

			return strQuery;
		}
	}
}
