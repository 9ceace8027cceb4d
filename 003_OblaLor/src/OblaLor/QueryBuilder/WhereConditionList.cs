/*
 * Ordered list of WhereCondition objects, backed by an ArrayList, read by index and Count; its
 * order decides where each connector is placed in the WHERE clause.
 */
using System.Collections;

namespace OblaLor.QueryBuilder
{
	public class WhereConditionList
	{
		private ArrayList m_whereConditions;

		public WhereConditionList()
		{
			m_whereConditions = new ArrayList();			
		}
		

		/// <summary>
		/// Read-only indexer: conditions are added through Add only and are not replaced.
		/// </summary>
		public WhereCondition this[int index]
		{
			get
			{
				return (WhereCondition)m_whereConditions[index];
			}
		}

		public int Count
		{
			get
			{
				return m_whereConditions.Count;
			}
		}


		/// <summary>
		/// The new condition has connector NONE and operator LIKE, so a caller adding it after
		/// another must set Connector.
		/// </summary>
		public WhereCondition Add()
		{
			WhereCondition whereCondition = new WhereCondition();
			m_whereConditions.Add(whereCondition);
			return whereCondition;
		}

		public WhereCondition Add(WhereCondition whereCond)
		{
			m_whereConditions.Add(whereCond);
			return whereCond;
		}


	}
}
