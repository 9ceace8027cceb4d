/*
 * Presents the first table of a DataSet as a cursor over its rows, with mIndex as the current
 * position. Each navigation raises OnRowChanging first, and a handler that sets bCancel leaves the
 * position unchanged. OnScroll is raised after every accepted move. The indexers, CurrentRow and
 * FieldName all act on Tables[0] at mIndex, and EOF and BOF test mIndex against the row count
 * taken at construction. Changes stay in the in-memory DataSet, where Update accepts them and
 * Cancel rejects them.
 */
using System;
using System.Collections;
using System.Data;

namespace OblaLor
{
	/// <summary>
	/// Summary description for IDataSetWrapper.
	/// </summary>
	public class IDataSetWrapper : IDataSet, IEnumerable, ICloneable
	{
		#region Properties
		private DataSet mData;
		private int mIndex = 0;
		/// <summary>
		/// The row count is captured once in the constructor. Rows added to or removed from the
		/// table afterwards do not change EOF or MoveLast.
		/// </summary>
		private int mRecordCount = -1;
		
		public IDataSetWrapper(DataSet ds)
		{
			mData = ds;
			mRecordCount = ds.Tables[0].Rows.Count;
		}

		public bool FireEvents
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}
	
		public IDataRow CurrentRow
		{
			get
			{
				// Each read wraps the row at mIndex in a new IDataRowWrapper, or returns null for
				// an empty table. mIndex must be inside the table when rows exist; after MoveNext
				// past the end, for example, Rows[mIndex] throws.
				if(mData.Tables[0].Rows.Count > 0)
					return new IDataRowWrapper(mData.Tables[0].Rows[mIndex]);
				return null;
			}
			set
			{
				if(CallOnRowChanging())
				{
					// The position becomes the row's index in the table. A row from another table
					// gives -1, which puts the cursor at BOF.
					mIndex = mData.Tables[0].Rows.IndexOf(value.Row());
					CallOnScroll();
				}
			}
		}

		#endregion

		#region Events

		public event System.EventHandler OnScroll;

		private void CallOnScroll()
		{
			if(this.OnScroll != null)
				this.OnScroll(this, System.EventArgs.Empty);
		}
		
		#endregion

		#region Navigation
		

		/// <summary>
		/// Returns true when nobody is subscribed, or when no handler set bCancel. rowNextRow is
		/// left unset, so handlers cannot see the destination row.
		/// </summary>
		private bool CallOnRowChanging()
		{
			bool bRet = true;

			if(this.OnRowChanging != null)
			{
				OnRowChangingEventArgs oOnRowChanging = new OnRowChangingEventArgs();
				oOnRowChanging.bCancel = false;
				this.OnRowChanging(this, oOnRowChanging);
				bRet = !oOnRowChanging.bCancel;
			}
			return bRet;
		}

		public void MoveFirst()
		{
			if(CallOnRowChanging())
			{
				mIndex = 0;
				this.CallOnScroll();
			}
		}

		public void MoveLast()
		{
			if(CallOnRowChanging())
			{
				// With no rows this sets mIndex to -1, so BOF() becomes true.
				mIndex = mRecordCount - 1;
				this.CallOnScroll();
			}
		}

		/// <summary>
		/// Returns false once the cursor has moved past the last row.
		/// </summary>
		public bool MoveNext()
		{
			// Example with 3 rows: from index 2 the cursor moves to 3, EOF becomes true and false
			// is returned. When a handler cancels, the index stays put and the result still
			// reflects the current position.
			if(CallOnRowChanging())
			{
				mIndex ++;
				this.CallOnScroll();
			}
			return !EOF();
		}

		/// <summary>
		/// Returns false once the cursor has moved before the first row.
		/// </summary>
		public bool MovePrevious()
		{
			if(CallOnRowChanging())
			{
				mIndex --;
				this.CallOnScroll();
			}
			return !BOF();
		}

		/// <summary>
		/// EOF and BOF are plain comparisons on mIndex and raise no events.
		/// </summary>
		public bool EOF()
		{
			return mIndex >= mRecordCount;
		}

		public bool BOF()
		{
			return mIndex < 0;
		}


		#endregion

		#region Information

		public long FieldCount()
		{
			return mData.Tables[0].Columns.Count;
		}

		public int RecordCount
		{
			get
			{
				return mRecordCount;
			}
		}
		#endregion

		#region DataSetActions

		#region Events

		public event OnChangedEvent OnChanged;

		public event OnBeforeInsertEvent OnBeforeInsert;

		public event EventHandler OnAfterInsert;

		public event OnNewRowEvent OnNewRow;

		public event System.EventHandler OnAfterUpdate;

		public event OnBeforeDeleteEvent OnBeforeDelete;

		public event System.EventHandler OnAfterDelete;

		public event System.EventHandler OnBeforeUpdate;

		public event OnRowChangingEvent OnRowChanging;

		public event EventHandler OnCancel;

		#endregion

		#region Search

		public bool Exist(string strFilter)
		{
			// strFilter uses DataTable.Select filter syntax, for example "ID = 5".
			System.Data.DataRow[] drRows = mData.Tables[0].Select(strFilter);
			return drRows.Length>0;
		}

		public IDataRow Find(string strFilterIndex)
		{
			DataRow[] drRows = mData.Tables[0].Select(strFilterIndex);
			if(drRows.Length > 0)
			{
				// Moves through the CurrentRow setter, so OnRowChanging can veto the move. In that
				// case the row returned is the one still current, not the match.
				this.CurrentRow = new IDataRowWrapper(drRows[0]);
				return this.CurrentRow;
			}
			return null;
		}

		public IDataRow[] FindRows(string strFilterIndex)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IDataRow[] FindDistinctRows(string strDistinctColumn, string strFilterIndex)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool Update()
		{
			// Commits pending row changes inside the DataSet only; nothing is written to a
			// database.
			mData.AcceptChanges();
			return true;
		}

		public void RejectChanges()
		{
			mData.RejectChanges();
		}

		public bool RemoveRow(IDataRow row)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void RemoveAll()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Dispose()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IDataRow NewRow()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public IDataRow NewRow(bool bAfterCurrentRecord)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion

		#endregion

		#region Indexer
		/// <summary>
		/// Both indexers read and write a column of the row at mIndex, so the cursor must be on a
		/// row.
		/// </summary>
		public object this[int index]
		{
			get
			{
				return mData.Tables[0].Rows[mIndex][index];
			}
			set
			{
				mData.Tables[0].Rows[mIndex][index] = value;
			}
		}

		public object this[string index]
		{
			get
			{
				return mData.Tables[0].Rows[mIndex][index];
			}
			set
			{
				mData.Tables[0].Rows[mIndex][index] = value;
			}
		}
		#endregion

		#region IDataSet members

		public DataSet DataSet
		{
			get
			{
				return mData;
			}
		}

		public string TableName
		{
			get
			{
				return mData.Tables[0].TableName;
			}
		}

		public string FieldName(int index)
		{
			return mData.Tables[0].Columns[index].ColumnName;
		}

		public int FieldIndex(string strFieldName)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Index
		{
			get
			{
				return mIndex;
			}
		}

		public bool GoTo(int iIndex)
		{
			// Jumps without raising OnRowChanging or OnScroll and without a lower bound check. The
			// result is only false when iIndex is at or past the end.
			mIndex = iIndex;
			return !this.EOF();
		}

		public bool GoTo(string strFieldName, string strFieldValue)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool GoTo(string[] strFieldNames, string[] strFieldValues)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void Cancel()
		{
			this.RejectChanges();
		}

		public object Bookmark
		{
			get
			{
				return mIndex;
			}
			set
			{
				// The bookmark is simply the boxed row index, so only values taken from this
				// getter can be assigned back.
				mIndex = (int) value;
			}
		}

		public bool Dirty
		{
			get
			{
				throw new Exception("The method or operation is not implemented.");
			}
			set
			{
				throw new Exception("The method or operation is not implemented.");
			}
		}

		public void Requery()
		{
			throw new Exception("The method or operation is not implemented.");
		}


		#endregion

		public IEnumerator GetEnumerator()
		{
			// Enumerates raw DataRow objects rather than IDataRow wrappers, and leaves the cursor
			// where it is.
			return mData.Tables[0].Rows.GetEnumerator();
		}

		public object Clone()
		{
			// The clone shares the same DataSet and starts at the same row, but it has no event
			// subscribers.
			IDataSetWrapper oIDataWrapper = new IDataSetWrapper(this.mData);
			oIDataWrapper.mIndex = this.mIndex;
			return oIDataWrapper;
		}

		/// <summary>
		/// Gives a DataRow the IDataRow shape; reads and writes go straight to the wrapped row.
		/// </summary>
		public class IDataRowWrapper : IDataRow
		{
			private DataRow mRow;
			public IDataRowWrapper(DataRow dr)
			{
				mRow = dr;
			}

			#region Indexer
			public object this[int index]
			{
				get
				{
					return mRow[index];
				}
				set
				{
					mRow[index] = value;
				}
			}

			public object this[string index]
			{
				get
				{
					return mRow[index];
				}
				set
				{
					mRow[index] = value;
				}
			}

			#endregion

			#region IDataRow members

			public int FieldCount()
			{
				// ItemArray builds a new array on each call, so this costs one copy of the row's
				// values.
				return mRow.ItemArray.Length;
			}

			public bool Update()
			{
				mRow.AcceptChanges();
				return true;
			}

			public DataRow Row()
			{
				return mRow;
			}

			public System.Data.DataRowState State
			{
				get
				{
					throw new Exception("The method or operation is not implemented.");
				}
			}
			#endregion
		}
	}

}
