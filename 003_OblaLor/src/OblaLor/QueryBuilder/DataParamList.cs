/*
 * Ordered list of DataParam objects, backed by an ArrayList, that the query builders read by index
 * and Count; duplicates and repeated references are kept as given.
 */
using System.Collections;

namespace OblaLor.QueryBuilder
{
	public class DataParamList
	{
		private ArrayList m_dataParams;

		public DataParamList()
		{
			m_dataParams = new ArrayList();
		}

		public DataParam this[int index]
		{
			get
			{
				return (DataParam)m_dataParams[index ];
			}
			set
			{
				m_dataParams[index] = value;
			}
		}

		public int Count
		{
			get
			{
				return m_dataParams.Count;
			}
		}

		/// <summary>
		/// Creates an empty DataParam, appends it, and returns it so the caller can fill in its
		/// fields in place.
		/// </summary>
		public DataParam Add()
		{

			DataParam objDataParam = new DataParam();

			m_dataParams.Add(objDataParam );
			
			return objDataParam;
		}

		/// <summary>
		/// Appends the given reference itself and returns it.
		/// </summary>
		public DataParam Add(DataParam param)
		{
			m_dataParams.Add(param);
			
			return param;
		}
		
	}
}
