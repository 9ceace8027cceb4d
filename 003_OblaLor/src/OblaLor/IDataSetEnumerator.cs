using System;
using System.Collections;

namespace OblaLor
{
	/// <summary>
	/// Summary description for IDataSetEnumerator.
	/// </summary>
	public class IDataSetEnumerator : IEnumerator
	{
		#region Constructors

		public IDataSetEnumerator(IDataSet ds)
		{
			m_ds = ds;
			Reset();
		}

		#endregion

		#region IEnumerator members

		public object Current
		{
			get { return m_ds.CurrentRow; }
		}

		/// <summary>
		/// The first call reports the row set by Reset without moving; later calls advance. The
		/// result is the wrapped set's return value, false once no row is left.
		/// </summary>
		public bool MoveNext()
		{
			if(mbFirst)
			{
				mbFirst = false;
				return !m_ds.BOF();
			}
			else
			{
				bool bRet;
				// Events are switched off around the move; IDataSetWrapper throws on FireEvents.
				m_ds.FireEvents = false;
				bRet = m_ds.MoveNext();
				m_ds.FireEvents = true;
				return bRet;
			}
		}

		public void Reset()
		{
			m_ds.FireEvents = false;
			m_ds.MoveFirst();
			mbFirst = true;
			m_ds.FireEvents = true;
		}

		private IDataSet m_ds;
		private bool mbFirst = false;
		#endregion
	}

	public class OnRowChangingEventArgs : EventArgs
	{
		public IDataRow rowNextRow;
		public bool bCancel;
	}
}
