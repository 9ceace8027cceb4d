/*
 * Pages through the result of a SQL query by holding only one window of rows in memory and
 * exposing it through a binding cursor. The nested QueryParser keeps the total row count, the
 * absolute current row index and the bounds of the window that is loaded. When the index moves
 * outside those bounds, it raises OnPagingNeeded. The outer class then waits for any running load
 * and starts a BackgroundWorker that fetches the new window. On completion the new window's
 * DataSet is swapped in and the cursor is rebound to it. Moves that stay inside the window only
 * reposition the cursor, and edits are written back row by row through the connection using field
 * lists.
 */
using System;
using System.Data;
using OblaLor;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.Common;
using System.Text;
using DorleBex.Connections;

namespace DorleBex
{
    /// <summary>
    /// Provides a way to page through a virtually unlimited amount of data
    /// </summary>
    public class N49WindowedDataSet : IDataSet,IEnumerable,ICloneable
    {
        /// <summary>
        /// Handlers may set bCancel to true to stop a window load; the flag is passed by reference
        /// so every subscriber sees the previous ones' choice.
        /// </summary>
        public delegate void BeforePagingEventHandler(object sender, ref bool bCancel);
        public delegate void PagingCompleteEventHandler(object sender, int Index);

        /// <summary>
        /// Raised, by forwarding from the parser, before a new window is fetched, whether because
        /// the index left the loaded window or because the filter changed.
        /// </summary>
        public event BeforePagingEventHandler OnBeforePaging;
        /// <summary>
        /// Raised on the UI thread after a new window has been swapped in, with the absolute
        /// current row index.
        /// </summary>
        public event PagingCompleteEventHandler PagingComplete;
                
        #region Private members

        /// <summary>
        /// Name given to the filled table; when empty, Fill chooses its own default table name.
        /// </summary>
        private string mstrTableName=string.Empty;
        /// <summary>
        /// Binding cursor over the rows of the loaded window; its Position is relative to the
        /// window's first row, not to the whole result.
        /// </summary>
        private N49BindingSource mCursor;
        /// <summary>
        /// DataSet holding the window currently shown; it is replaced, not refilled, each time a
        /// load completes.
        /// </summary>
        private DataSet mDataSet;

        /// <summary>
        /// mLoader is used for creating windows in the background, and supporting the WaitForLoad
        /// method
        /// </summary>
        BackgroundWorker mLoader = new BackgroundWorker();
        /// <summary>
        /// Filled on the worker thread and handed over to mDataSet in the completion handler, so
        /// the shown window is never half filled.
        /// </summary>
        DataSet mLoadingDataSet;
        /// <summary>
        /// This encapsulates the logic for determining the amount of data to 
        /// fetch at a particular time
        /// </summary>
        QueryParser mParser;

        /// <summary>
        /// Cleared while a loaded window is being bound, so that the cursor's own position changes
        /// are not fed back into the parser or raised as events.
        /// </summary>
        bool mFireEvents=true;

        public event NumRowsChanged OnNumRowsChanged;

        /// <summary>
        /// EOF and BOF start true and become false only once a move or a load finds a current row.
        /// </summary>
        bool mEOF = true;
        bool mBOF = true;
        /// <summary>
        /// Set false by the constructor and true once the first window has been bound; WaitForLoad
        /// returns it.
        /// </summary>
        bool mLoaded = true;
        bool mDirty = false;

        N49AbstractConnection mCon;
        #endregion Private members

        /// <summary>
        /// Row count of each fetched window and the step used by PageUp and PageDown; changing it
        /// affects the next load only.
        /// </summary>
        public long WindowSize {
            get { return mParser.WindowSize; }
            set { mParser.WindowSize = value; }
        }

        /// <summary>
        /// Only called through the public constructor, which needs the DataSet and cursor in place
        /// before the parser's events can reach them.
        /// </summary>
        private N49WindowedDataSet() {
            mDataSet = new DataSet();
            mCursor = new N49BindingSource();
            mCursor.PositionChanging += new N49BindingSource.OnPositionChanging(mCursor_PositionChanging);
            mCursor.AddingNew += new AddingNewEventHandler(mCursor_AddingNew);
        }

        public FieldList Fields
        {
            get { return mParser.Fields; }            
        }
                
        /// <summary>
        /// The parser reads the schema and the row count synchronously. After that, only the first
        /// window is loaded in the background. A failure is shown in a message box and then
        /// rethrown to the caller.
        /// </summary>
        public N49WindowedDataSet(N49AbstractConnection con, Query qry):this()
        {            
            try
            {
                mLoaded = false;
                mCon = con;
                mstrTableName = qry.TableName;
                mParser = new QueryParser(con,qry.ToString());
                mParser.OnPagingNeeded += new System.EventHandler(mParser_Paging);
                mParser.OnBeforePaging+=new BeforePagingEventHandler(mParser_OnBeforePaging);
                mParser.RowChanging += new EventHandler(mParser_RowChanging);
                mParser.OnNumRowsChanged+=new NumRowsChanged(mParser_OnNumRowsChanged);
                mLoader.DoWork += new DoWorkEventHandler(mLoader_LoadThis);
                mLoader.RunWorkerCompleted += new RunWorkerCompletedEventHandler(mLoader_RunWorkerCompleted);                
                // Starts the first window load; any member that calls WaitForLoad blocks until it
                // has been bound.
                mLoader.RunWorkerAsync();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error Encountered");
                throw;
            }
            
        }

        void mParser_OnBeforePaging(object sender, ref bool bCancel)
        {
            if (OnBeforePaging != null)
            {
                OnBeforePaging(sender, ref bCancel);
            }
        }                

        /// <summary>
        /// Keeps the cursor on the parser's row when the move stays inside the loaded window. For
        /// example, current row 2500 with the window starting at 2000 gives cursor position 500.
        /// </summary>
        void mParser_RowChanging (object sender, EventArgs e)
        {
            mCursor.Position = (int)(mParser.CurrentRowIndex - mParser.TopRowLoaded);
        }

        void mParser_OnNumRowsChanged(object sender, long NumRows)
        {
            if(OnNumRowsChanged!=null)
                OnNumRowsChanged(this,NumRows);
        }

        /// <summary>
        /// BackgroundWorker rejects RunWorkerAsync while a run is still busy, so any earlier load
        /// is waited out first.
        /// </summary>
        void mParser_Paging(object sender, EventArgs e)
        {
            WaitForLoad();
            mLoader.RunWorkerAsync();
        }

        /// <summary>
        /// IsBusy stays true until the completion callback has been posted back and run on the UI
        /// thread, so pumping messages with DoEvents is what lets this loop end when it is called
        /// from that thread. Returns whether the last load was bound.
        /// </summary>
        public bool WaitForLoad()
        {
            while (mLoader.IsBusy)
            {
                Application.DoEvents();
            }           
            System.Threading.Thread.Sleep(1);
            return mLoaded;
        }
                
        /// <summary>
        /// Converts the absolute current row to an index within the loaded window; it gives -1 when
        /// the current row is -1 and the window starts at 0.
        /// </summary>
        private int GetActualRow()
        {
            return (int)(mParser.CurrentRowIndex - mParser.TopRowLoaded);
        }

        /// <summary>
        /// Turns a cursor move made by a bound control into an absolute row index. A negative
        /// position is treated as 0. The parser is only updated when the row really differs, which
        /// may page in a new window or just raise OnScroll.
        /// </summary>
        void mCursor_PositionChanging(int newPosition)
        {
            if (FireEvents)
            {
                if (newPosition < 0)
                    newPosition = 0;
                if (mParser.TopRowLoaded+newPosition != mParser.CurrentRowIndex)
                {
                    mParser.CurrentRowIndex = mParser.TopRowLoaded + newPosition;
                    CallOnScroll();
                }
            }
        }
        
        /// <summary>
        /// Performs the loading of the window of data in a background thread
        /// using a BackgroundWorker
        /// </summary>
        void mLoader_LoadThis(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. GetQuery also records the window being fetched as the
            // loaded one, so TopRowLoaded already describes this data once it is bound.
            DbDataAdapter oda = mCon.GetNewDataAdapter();
            DbCommand command = mCon.GetNewCommand();
            try{
                mLoadingDataSet = new DataSet();
            command.Connection = mCon.OpenConnectionObject();
            command.CommandText = mParser.GetQuery();
            oda.SelectCommand = command;
            if (mstrTableName.Equals(string.Empty))
            {
                oda.Fill(mLoadingDataSet);
            }
            else
                oda.Fill(mLoadingDataSet,mstrTableName);
            }
            catch (Exception exc)
            {
                // A failed fetch is only reported; the completion handler still runs and binds
                // whatever mLoadingDataSet holds.
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Binds the freshly loaded window on the UI thread, with events suppressed while the data
        /// source changes.
        /// </summary>
        void mLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Threading.Thread.BeginCriticalRegion();
            try
            {
                mFireEvents = false;

                // Checked before the swap, so it reflects whether the previous window had a
                // current row.
                if (mCursor.Current != null)
                {
                    mBOF = false;
                    mEOF = false;
                }

                mDataSet = null;
                mDataSet = mLoadingDataSet;
                mLoadingDataSet = null;

                // Guarantees a Tables[0] for the cursor and for the members that index it, even
                // when the fetch returned no table.
                if (mDataSet.Tables.Count == 0)
                {
                    mDataSet.Tables.Add("N49DEFAULT");
                }
                mCursor.DataSource = mDataSet.Tables[0];
                // Events are re-enabled before the cursor is placed. The resulting
                // PositionChanging computes TopRowLoaded plus the position, which equals
                // CurrentRowIndex, so it does not set the index again or start another load.
                mFireEvents = true;
                if (mParser.CurrentRowIndex == 0)
                {
                    if (mCursor.Position != 0)
                    {
                        mCursor.Position = 0;
                    }
                }
                else
                {
                    // A current index of -1, meaning before the first row, leaves the cursor where
                    // binding put it.
                    if (mParser.CurrentRowIndex != -1)
                    {
                        mCursor.Position = GetActualRow();
                    }
                }

                mLoaded = true;
                try
                {
                    if (PagingComplete != null)
                    {
                        PagingComplete(this, Index);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
            System.Threading.Thread.EndCriticalRegion();
        }        

        #region IDataSet Members

        public void Dispose()
        {
            
        }

        /// <summary>
        /// Bound controls get the cursor while events are on and the raw DataSet while they are
        /// suppressed, for example during a window swap.
        /// </summary>
        public object DataSource
        {
            get 
            {
                if (FireEvents == true)
                {
                    return mCursor;
                }
                else
                    return mDataSet;
            }
        }

        /// <summary>
        /// Raises OnFireEventsChanged on every assignment, even if the value is unchanged.
        /// </summary>
        public bool FireEvents
        {
            get
            {
                return mFireEvents;
            }
            set
            {
                mFireEvents = value;
                if (OnFireEventsChanged != null)
                    OnFireEventsChanged(this,EventArgs.Empty);
            }
        }

        /// <summary>
        /// Setting the index may start a window load; the flags are taken from the cursor as it is
        /// at that moment, before that load is awaited.
        /// </summary>
        public void MoveFirst()
        {
            WaitForLoad();
            mParser.CurrentRowIndex = 0;
            if (mCursor.Current != null)
            {
                mEOF = mBOF = false;
            }
            else
                mEOF = mBOF = true;
            CallOnScroll();
        }

        /// <summary>
        /// Uses NumRows - 1, so with an empty result the index becomes -1.
        /// </summary>
        public void MoveLast()
        {
            WaitForLoad();
            mParser.CurrentRowIndex = mParser.NumRows - 1;
            if (mCursor.Current != null)
            {
                mEOF = mBOF = false;
            }
            else
                mEOF = mBOF = true;
            CallOnScroll();
        }

        /// <summary>
        /// Moves one row forward. When the index reaches NumRows it stays there, EOF is set and
        /// false is returned. For example, with 10 rows, moving from index 9 gives index 10 and
        /// false.
        /// </summary>
        public bool MoveNext()
        {            
            WaitForLoad();
            long lCurrRow=mParser.CurrentRowIndex;
            mParser.CurrentRowIndex++;
            if (mParser.CurrentRowIndex == mParser.NumRows)
            {
                CallOnScroll();
                mEOF = true;
                return false;
            }

            // Incrementing may have started a load for the next window, which must be bound before
            // the cursor row is current.
            if (mLoader.IsBusy)
            {
                WaitForLoad();
            }
            // EOF is set only if the index did not actually move.
            mEOF = lCurrRow == mParser.CurrentRowIndex;
            mBOF = false;
            CallOnScroll();
         
            return !mEOF;
        }

        /// <summary>
        /// Going before the first row leaves the index at -1 with BOF set and returns false.
        /// </summary>
        public bool MovePrevious()
        {
            WaitForLoad();            
            mParser.CurrentRowIndex--;
            if (mParser.CurrentRowIndex < 0)
            {
                CallOnScroll();
                mBOF = true;
                return false;
            }

            mBOF = mEOF = false;
            CallOnScroll();

            return true;
        }

        /// <summary>
        /// The paging methods only move the index, which may start a load; they do not wait for it
        /// or update BOF and EOF.
        /// </summary>
        public bool PageFirst()
        {
            mParser.CurrentRowIndex = 0;
            return true;
        }

        public bool PageLast()
        {
            mParser.CurrentRowIndex = mParser.NumRows - 1;
            return true;
        }

        /// <summary>
        /// Moves one window forward and clamps to the last row. For example, with 5000 rows and a
        /// window of 1000, index 4500 goes to 4999.
        /// </summary>
        public bool PageDown()
        {
            if ((mParser.CurrentRowIndex + WindowSize) >= mParser.NumRows)
            {
                return PageLast();
            }
            else
            {
                mParser.CurrentRowIndex = mParser.CurrentRowIndex + WindowSize;
                return true;
            }
        }

        /// <summary>
        /// Moves one window back and clamps to row 0. For example, index 600 with a window of 1000
        /// goes to 0.
        /// </summary>
        public bool PageUp()
        {
            if ((mParser.CurrentRowIndex - WindowSize) < 0)
            {
                return PageFirst();
            }
            else
            {
                mParser.CurrentRowIndex = mParser.CurrentRowIndex - WindowSize;
                return true;
            }
        }

        public bool EOF()
        {
            WaitForLoad();
            return mEOF;
        }

        public bool BOF()
        {
            WaitForLoad();
            return mBOF;
        }

        /// <summary>
        /// Reads the column count through the cursor's first item, so the loaded window must hold
        /// at least one row.
        /// </summary>
        public long FieldCount()
        {
            return ((DataRowView)mCursor[0]).DataView.Table.Columns.Count;
        }

        /// <summary>
        /// Total rows matching the query and filter, not just the rows in the loaded window.
        /// </summary>
        public int RecordCount
        {
            get { return (int)mParser.NumRows; }            
        }

        /// <summary>
        /// Leaves strFilter applied as the dataset's filter afterwards. The answer is whether the
        /// window loaded under that filter has any row.
        /// </summary>
        public bool Exist(string strFilter)
        {
            mParser.Filter = strFilter;
            mParser.SetNumRows();
            WaitForLoad();
            bool match = mDataSet.Tables[0].Rows.Count != 0;
            CallOnScroll();
            return match;
        }

        /// <summary>
        /// Returns the matched row or null. OnScroll is raised only when the match is on a
        /// different row from before.
        /// </summary>
        public IDataRow Find(string strFilterIndex)
        {
            int prevIndex = (int)mParser.CurrentRowIndex;
            int index = mParser.Find(strFilterIndex);
            if (index == -1)
                return null;
            else
            {
                WaitForLoad();
                mBOF = mEOF = false;
                if (prevIndex != index){
                    CallOnScroll();      
                }
                return CurrentRow;
            }            
        }

        /// <summary>
        /// The array always has one element, which is null when Find finds nothing.
        /// </summary>
        public IDataRow[] FindRows(string strFilterIndex)
        {
            IDataRow[] matches = { Find(strFilterIndex) };
            return matches;
        }

        public IDataRow[] FindDistinctRows(string strDistinctColumn, string strFilterIndex)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes pending edits back through the connection, then accepts the changes so that the
        /// table is unchanged again. Unchanged rows are skipped, and the result is true when at
        /// least one row was written, deleted or had its delete cancelled.
        /// </summary>
        public bool Update()
        {           
            int rowCounter = 0;
            // Deleted rows have left the cursor's list, so they are taken from the table.
            ArrayList rows = new ArrayList(mCursor.List);
            // Rows deleted in the table no longer appear in the cursor's list, so a view filtered
            // to deleted rows supplies them.
            rows.AddRange(new DataView((DataTable)mCursor.DataSource, null, null, DataViewRowState.Deleted));
            IEnumerator ie=rows.GetEnumerator();
            
            while(ie.MoveNext()){
                DataRowView drv=(DataRowView) ie.Current;
                switch (drv.Row.RowState)
                {                    
                    // A row added through the cursor is still Detached until its edit is ended, so
                    // it is written like a new or changed row.
                    case DataRowState.Detached:                        
                    case DataRowState.Added:
                    case DataRowState.Modified:
                        AddRow(drv.Row);
                        rowCounter++;
                        break;
                    case DataRowState.Deleted:
                        bool bCancel = false;
                        if (OnBeforeDelete != null)
                        {
                            OnBeforeDelete(this, ref bCancel);
                        }
                        if (!bCancel)
                        {
                            DeleteRow(drv.Row);
                            if (OnAfterDelete != null)
                            {
                                OnAfterDelete(this, EventArgs.Empty);
                            }
                        }
                        else
                            drv.Row.RejectChanges();
                        
                        rowCounter++;
                        break;
                }                
            }
            ((DataTable)mCursor.DataSource).AcceptChanges();
            return rowCounter > 0;
        }

        /// <summary>
        /// Passes every column of the row, each marked as key or not, to AdjustDirectQuery under
        /// the first table's name.
        /// </summary>
        private void AddRow(DataRow row)
        {            
            FieldList fldList = mParser.GetFields(row);
            mCon.AdjustDirectQuery(TableName, fldList);
        }

        /// <summary>
        /// For a deleted row, GetFields reads the original values, which are what identify it in
        /// the database.
        /// </summary>
        private void DeleteRow(DataRow row)
        {            
            FieldList fldList = mParser.GetFields(row);        
            mCon.DeleteByFieldList(TableName, fldList);
        }

        /// <summary>
        /// Reverts all pending edits in the loaded window; nothing is sent to the database.
        /// </summary>
        public void RejectChanges()
        {   
            mDataSet.RejectChanges();
            mDirty = false;
        }

        /// <summary>
        /// The row must be the OblaLor.Tools row wrapper or the cast throws. The delete only marks
        /// the DataRow, and it is sent by Update.
        /// </summary>
        public bool RemoveRow(IDataRow row)
        {
            ((OblaLor.Tools.AccpacDataRow)row).m_row.Delete();
            return true;
        }

        public void RemoveAll()
        {
            
        }
                
        public IDataRow NewRow()
        {
            return NewRow(false);
        }

        /// <summary>
        /// OnBeforeInsert may cancel and make this return null; otherwise the cursor's AddNew goes
        /// through mCursor_AddingNew, which creates the row.
        /// </summary>
        public IDataRow NewRow(bool bAfterCurrentRecord)
        {                        
            WaitForLoad();
            bool bCancel = false;
            CallOnBeforeInsert(ref bCancel);
            if (bCancel)
                return null;
            else
            {
                DataRowView drv=(DataRowView)mCursor.AddNew();
                return new OblaLor.Tools.AccpacDataRow(drv.Row);                
            }
        }

        /// <summary>
        /// Supplies the new row from the table's default view when no handler has provided one, and
        /// raises OnNewRow only for a row made here.
        /// </summary>
        void mCursor_AddingNew(object sender, AddingNewEventArgs e)
        {
            if (e.NewObject == null)
            {
                e.NewObject = mDataSet.Tables[0].DefaultView.AddNew();
                CallOnNewRow((DataRowView)e.NewObject);
            }
            CallOnScroll();
            CallOnAfterInsert();
        }


        public event EventHandler OnScroll;
        public event OnChangedEvent OnChanged;
        public event OnBeforeInsertEvent OnBeforeInsert;
        public event EventHandler OnAfterInsert;
        public event OnNewRowEvent OnNewRow;
        public event EventHandler OnAfterUpdate;
        public event OnBeforeDeleteEvent OnBeforeDelete;
        public event EventHandler OnAfterDelete;
        public event EventHandler OnBeforeUpdate;
        public event OnRowChangingEvent OnRowChanging;

        public event EventHandler OnFireEventsChanged;

        /// <summary>
        /// With no current row, a debug assertion fires and an empty string is returned instead of
        /// throwing.
        /// </summary>
        public object this[int index]
        {
            get
            {   
                WaitForLoad();
                if ((DataRowView)mCursor.Current == null)
                {
                    System.Diagnostics.Debug.Assert(false, "Current row is null!");
                    return string.Empty;
                }
                else
                    return ((DataRowView)mCursor.Current)[index];
            }
            // The value goes into the current row view's pending edit; unlike the string indexer,
            // no EndEdit follows.
            set
            {   
                WaitForLoad();
                ((DataRowView)mCursor.Current)[index] = value;
            }
        }

        public object this[string index]
        {
            get
            {   
                WaitForLoad();
                if ((DataRowView)mCursor.Current == null)
                {
                    System.Diagnostics.Debug.Assert(false, "Current row is null!");
                    return string.Empty;
                }
                else
                    return ((DataRowView)mCursor.Current)[index];
            }
            // Any ReadOnly flag on the column is cleared so the assignment is not rejected.
            // EndEdit then commits the edit to the row so Update sees it as Modified or Added.
            set
            {   
                WaitForLoad();
                ((DataRowView)mCursor.Current).DataView.Table.Columns[index].ReadOnly = false;
                ((DataRowView)mCursor.Current)[index] = value;
                mCursor.EndEdit();
            }
        }

        

        public DataSet DataSet
        {
            get 
            { 
                return mDataSet; 
            }
        }        

        /// <summary>
        /// The name of the first table, which is mstrTableName when one was given, the name Fill
        /// chose, or N49DEFAULT for an empty fetch.
        /// </summary>
        public string TableName
        {
            get { return mDataSet.Tables[0].TableName; }            
        }

        public string FieldName(int index)
        {   
            return mDataSet.Tables[TableName].Columns[index].ColumnName;
        }

        /// <summary>
        /// Returns -1 when no column has that name.
        /// </summary>
        public int FieldIndex(string strFieldName)
        {
            DataColumn fld=mDataSet.Tables[TableName].Columns[strFieldName];
                        
            if (fld != null)
                return fld.Ordinal;
            else{
                return -1;
            }
        }

        /// <summary>
        /// The absolute row index in the whole result, where -1 means before the first row.
        /// </summary>
        public int Index
        {
            get
            {
                return (int)mParser.CurrentRowIndex;
            }
        }

        /// <summary>
        /// Moves to the index even when it is out of range, and returns whether it was in range.
        /// For example, with 10 rows, GoTo(10) sets index 10 and returns false.
        /// </summary>
        public bool GoTo(int iIndex)
        {
            bool bFound = false;
            bFound = (iIndex < mParser.NumRows && iIndex >= 0);
            mParser.CurrentRowIndex = iIndex;
            return bFound;
        }

        /// <summary>
        /// Discards pending edits in the loaded window and raises OnCancel; the database is not
        /// touched.
        /// </summary>
        public void Cancel()
        {            
            mDataSet.RejectChanges();
            if (OnCancel != null)
                OnCancel(this, new EventArgs());
        }

        #region DataSetBookmark Implementation
        /// <summary>
        /// Holds a cursor position, which is relative to the loaded window; the Bookmark getter
        /// leaves Page at -1.
        /// </summary>
        private class DataSetBookmark
        {
            public long Position
            {
                get { return this.mPosition; }
            }

            public long Page
            {
                get { return this.mPage; }
            }
            

            internal long mPosition = -1;
            internal long mPage = -1;            
        }

        DataSetBookmark mBookmark;        

        /// <summary>
        /// A fresh bookmark is made on each read. Restoring one sets the same offset within
        /// whatever window is loaded then, which PositionChanging turns into an absolute row.
        /// </summary>
        public object Bookmark
        {            
            get {                
                mBookmark = new DataSetBookmark();                
                mBookmark.mPosition = this.mCursor.Position;                
                return mBookmark;
            }
            set {
                WaitForLoad();                                
                mCursor.Position = Convert.ToInt32(((DataSetBookmark)value).Position);
            }
        }
        #endregion DataSetBookmark Implementation

        public event EventHandler OnCancel;


        /// <summary>
        /// Reports pending edits in the loaded window only.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return this.mDataSet.HasChanges();
            }
            set
            {
                throw new Exception("Not implemented yet.");
            }
        }

        /// <summary>
        /// Reloads the same window with the current filter; the row count is not recomputed.
        /// </summary>
        public void Requery()
        {
            WaitForLoad();
            mLoader.RunWorkerAsync();
        }

        #endregion IDataSet Members

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new IDataSetEnumerator(this);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The clone runs the query again on the same connection, so edits not yet written by
        /// Update are not carried over. The bookmark setter on the clone waits for the clone's own
        /// first load.
        /// </summary>
        public object Clone()
        {
            WaitForLoad();
            N49WindowedDataSet newDataSet;            
            newDataSet = (N49WindowedDataSet)new N49WindowedDataSet(mCon,(Query)this.mParser.Query);
            newDataSet.Bookmark = this.Bookmark;
            newDataSet.mDirty = this.mDirty;
            return newDataSet;
        }

        #endregion

        /// <summary>
        /// With events on, the row comes through the cursor. While they are suppressed, it is read
        /// directly from the table at the window-relative index. Either way the row is wrapped in
        /// the OblaLor.Tools row type, or null is returned when there is none.
        /// </summary>
        public IDataRow CurrentRow
        {
            get
            {
                
                WaitForLoad();
                if (FireEvents)
                {
                    if (mCursor.Position < 0)
                        return null;

                    if (mCursor.Current == null)
                        return null;
                    else
                        return new OblaLor.Tools.AccpacDataRow(((DataRowView)mCursor.Current).Row);
                }
                else
                {
                    int actual=GetActualRow();
                    if (actual == -1)
                        return null;
                    else
                        return new OblaLor.Tools.AccpacDataRow(mDataSet.Tables[0].Rows[actual]);
                }
            }
            set { throw new Exception("Not implemented yet."); }
        }

        public bool GoTo(string strFieldName, string strFieldValue)
        {            
            throw new Exception("The method or operation is not implemented.");
        }

        public bool GoTo(string[] strFieldNames, string[] strFieldValues)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Each Call helper below does nothing while events are suppressed.
        /// </summary>
        private void CallOnAfterInsert()
        {
            if (!mFireEvents)
                return;

            if (OnAfterInsert != null)
                OnAfterInsert(this, null);
        }

        private void CallOnBeforeInsert(ref bool bCancel)
        {
            if (!mFireEvents)
                return;

            if (OnBeforeInsert != null)
                OnBeforeInsert(this, ref bCancel);
        }

        private void CallOnNewRow(DataRowView sender)
        {
            if (!mFireEvents)
                return;

            if (OnNewRow != null)
            {
                OnNewRow(new OblaLor.Tools.AccpacDataRow(sender.Row));                
            }
        }

        /// <summary>
        /// The dirty mark is set only when events are on.
        /// </summary>
        private void CallOnChanged(object FieldName)
        {
            if (!mFireEvents)
                return;
            if (OnChanged != null)
                OnChanged(this, FieldName);

            mDirty = true;
        }
        /// <summary>
        /// OnScroll is also withheld when the result has no rows.
        /// </summary>
        private void CallOnScroll()
        {
            if (!mFireEvents)
                return;

            if (RecordCount > 0)
            {
                if (OnScroll != null)
                    OnScroll(this, null);
            }
        }

        private void CallOnAfterUpdate()
        {
            if (!mFireEvents)
                return;

            if (OnAfterUpdate != null)
                OnAfterUpdate(this, null);
        }

        private void CallOnBeforeUpdate()
        {
            if (!mFireEvents)
                return;
            if (OnBeforeUpdate != null)
                OnBeforeUpdate(this, null);
        }

        /// <summary>
        /// Returns false without asking handlers while events are suppressed. Otherwise the next
        /// row is passed only when positioned inside the data and the current row is not deleted.
        /// The BOF and EOF calls wait for any running load.
        /// </summary>
        private bool CallOnRowChanging(int iIndex)
        {
            if (!mFireEvents)
                return false;
            OnRowChangingEventArgs e = new OnRowChangingEventArgs();
            e.bCancel = false;
            e.rowNextRow = null;

            if (OnRowChanging != null)
            {
                if (!BOF() && !EOF())
                {
                    DataRowView drv = (DataRowView)mCursor.Current;
                    if (drv.Row.RowState != DataRowState.Deleted){
                        e.rowNextRow = (OblaLor.IDataRow)drv.Row;
                    }
                    OnRowChanging(this, e);
                }
                else
                {
                    OnRowChanging(this, e);
                }                
            }
            return e.bCancel;
        }

        /// <summary>
        /// QueryParser is used for parsing a QueryType into its component
        /// parts, reducing the query for window construction, and ensuring
        /// that key fields are built into the binding such that the window
        /// contents can be updated
        /// </summary>
        private class QueryParser
        {
            #region Public properties

            /// <summary>
            /// Key columns under their source names, as resolved by GetActualFieldName.
            /// </summary>
            public FieldList KeyFields
            {
                get
                {
                    return mKeyFields;
                }
            }

            /// <summary>
            /// Same key columns under the names the query's result uses, for use in the outer
            /// windowing query.
            /// </summary>
            public FieldList AliasedKeyFields
            {
                get
                {
                    return mAliasedKeyFields;
                }
            }

            public FieldList Fields
            {
                get
                {
                    return mFields;
                }
            }

            /// <summary>
            /// The query text as given to the constructor, with its case unchanged.
            /// </summary>
            public string Query
            {
                get
                {
                    return mInitQuery;
                }
            }

            /// <summary>
            /// Changing the filter can be vetoed by OnBeforePaging. Otherwise it recounts rows and
            /// always requests a new window, even if the current index is inside the old one.
            /// Assigning the same text does nothing.
            /// </summary>
            public string Filter
            {
                get
                {
                    return mFilter;
                }
                set
                {
                    if (!mFilter.Equals(value))
                    {
                        bool bCancel = false;
                        if (OnBeforePaging != null)
                        {
                            OnBeforePaging(this, ref bCancel);
                        }
                        if (!bCancel)
                        {
                            mFilter = value;
                            SetNumRows();
                            if (OnPagingNeeded != null)
                                OnPagingNeeded(this, EventArgs.Empty);
                        }
                    }
                }
            }

            public event BeforePagingEventHandler OnBeforePaging;
            public event EventHandler OnPagingNeeded;
            public event EventHandler RowChanging;
            /// <summary>
            /// The total number of rows in the unwindowed dataset
            /// </summary>
            public long NumRows
            {
                get
                {
                    return mlNumRows;
                }
            }           

            /// <summary>
            /// The current window size of the dataset
            /// </summary>
            public long WindowSize
            {
                get
                {
                    return mlWindowSize;
                }
                set
                {
                    mlWindowSize = value;
                }
            }
            public event NumRowsChanged OnNumRowsChanged;

            internal long TopRowLoaded
            {
                get
                {
                    return mlTopWindowLoaded;
                }
            }

            internal string TableName
            {
                get
                {
                    return mTableName;
                }
            }

            /// <summary>
            /// Setting a new index first recomputes the wanted window centred on it. It then asks
            /// for a load only when a loaded window exists and the index lies outside its half-open
            /// range; otherwise it raises RowChanging so the cursor can follow.
            /// </summary>
            public long CurrentRowIndex
            {
                get
                {
                    return mlCurrentRow;
                }
                set
                {
                    if (mlCurrentRow != value)
                    {
                        mlCurrentRow = value;
                        // The window is centred on the row and clamped to the result. For example,
                        // with 5000 rows and a window of 1000, row 2500 gives top 2000 and bottom
                        // 3000. Row 4900 gives top 4000 and bottom 5000, and row 100 gives top 0
                        // and bottom 1000.
                        mlTopWindowCurrent = Math.Max(0, Math.Min((mlNumRows - WindowSize), (mlCurrentRow - (WindowSize >> 1))));
                        mlBottomWindowCurrent = Math.Min(mlNumRows, Math.Max(WindowSize, (mlCurrentRow + (WindowSize >> 1))));
                        // While the loaded top equals the loaded bottom, for example when the
                        // count was 0 from the start and the bounds are never set, no load is
                        // requested.
                        if (mlTopWindowLoaded != mlBottomWindowLoaded && ((mlCurrentRow < mlTopWindowLoaded) || (mlCurrentRow >= mlBottomWindowLoaded)))
                        {
                            bool bCancel = false;
                            if (OnBeforePaging != null)
                            {
                                OnBeforePaging(this, ref bCancel);
                            }

                            if (!bCancel)
                            {
                                if (OnPagingNeeded != null)
                                    OnPagingNeeded(this, EventArgs.Empty);
                            }
                        }
                        else
                        {
                            if (RowChanging != null)
                            {
                                RowChanging(this, EventArgs.Empty);
                            }
                        }
                    }
                }
            }

            #endregion Public properties

            #region Private elements
            FieldList mKeyFields;
            FieldList mAliasedKeyFields;
            FieldList mFields;

            /// <summary>
            /// Tokens of the query, split on spaces and semicolons and uppercased, used to map
            /// result aliases back to source column names.
            /// </summary>
            ArrayList mQueryTokens = new ArrayList();
            string mFilter = string.Empty;
            N49AbstractConnection mConnection;
            string mInitQuery;

            DataSet mColumnInfo;
            string mTableName;

            /// <summary>
            /// The Loaded pair is the range actually fetched, set by GetQuery. The Current pair is
            /// the range wanted for the current row, set whenever the index changes.
            /// </summary>
            long mlNumRows = 0;
            long mlWindowSize = 1000;
            /// <summary>
            /// -1 means no row is current yet, so the first assignment of 0 counts as a change.
            /// </summary>
            long mlCurrentRow = -1;
            long mlTopWindowLoaded;
            long mlBottomWindowLoaded;
            long mlTopWindowCurrent;
            long mlBottomWindowCurrent;
            #endregion Private elements

            /// <summary>
            /// Schema, keys and count are read here, so a bad query fails at construction. The
            /// table name is the first token after the last FROM in the original text; for example,
            /// "SELECT A FROM T ORDER BY A" gives T.
            /// </summary>
            public QueryParser(N49AbstractConnection con, string strQuery)
            {
                mConnection = con;
                mInitQuery = strQuery;
                mQueryTokens.Clear();
                mQueryTokens.AddRange(strQuery.Split(" ;".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));

                for (int idx = 0; idx < mQueryTokens.Count; idx++)
                {
                    mQueryTokens[idx] = mQueryTokens[idx].ToString().ToUpper();
                }
                try
                {
                    GetColumnInfo();
                    mKeyFields = GetKeys(mInitQuery);
                    SetNumRows();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "Error Encountered");
                    throw;
                }
                mFields = GetFields(mColumnInfo.Tables[0].Columns);
                mTableName = mInitQuery.Substring(mInitQuery.LastIndexOf("FROM") + 4);
                string[] tokens=mTableName.Split(" ".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
                mTableName = tokens[0];
            }

            /// <summary>
            /// Uppercases the whole filter clause, literal values included, and rewrites the column
            /// it names to the source column name. A CONVERT with a bracketed or quoted column
            /// becomes CAST ( [column] AS VARCHAR ), up to the first closing parenthesis after the
            /// column name.
            /// </summary>
            private string ValidateFilter(string strFilterIndex)
            {
                string val = strFilterIndex.ToUpper();
                if (!val.Equals(string.Empty))
                {
                    if (val.Contains("CONVERT"))
                    {
                        int idx = val.IndexOf("CONVERT");
                        char openChar;
                        int begin;
                        if (val.IndexOf("CONVERT([") == -1)
                        {
                            begin = val.IndexOf("CONVERT(\"")+9;
                            openChar = '"';
                        }
                        else
                        {
                            begin = val.IndexOf("CONVERT([")+9;
                            openChar = '[';
                        }
                        int rparen2 = val.IndexOf(')', begin);
                        string FieldName = val.Substring(begin, val.IndexOf(openChar == '[' ? ']' : openChar, begin) - begin);
                        FieldName = GetActualFieldName(FieldName);
                        val = val.Substring(0, idx) + "CAST ( [" + FieldName + "] AS VARCHAR ) " + val.Substring(rparen2 + 1);
                    }
                    else
                    {
                        // Without brackets, the column is taken from just after WHERE up to the
                        // equals sign, or up to LIKE. When WHERE is absent, IndexOf returns -1, so
                        // the start is 4, which is just past " AND".
                        int begin ;
                        int len;
                        if (val.Contains("["))
                        {
                            begin = val.IndexOf("[") + 1;
                            len = val.IndexOf("]") - begin;
                        }
                        else
                        {
                            begin = val.IndexOf("WHERE") + 5;
                            len = val.IndexOf("=") - begin;
                            if (len < 0)
                            {
                                len = val.IndexOf("LIKE") - begin - 1;
                            }
                        }
                        string Field = val.Substring(begin, len);
                        string actual = GetActualFieldName(Field).Replace("\"", string.Empty);
                        if (!Field.Equals(actual))
                        {
                            val=val.Replace(Field, actual);
                        }
                    }
                }
                return val;
            }

            /// <summary>
            /// Adds the filter with AND when the original query already contains WHERE, and with
            /// WHERE otherwise; an empty filter gives an empty string.
            /// </summary>
            private string GetFilterSQL()
            {
                string strFilterSQLValue = string.Empty;
                if (!string.IsNullOrEmpty(mFilter))
                {                    
                    if (mInitQuery.IndexOf("WHERE") >= 0)
                    {
                        strFilterSQLValue = " AND " + mFilter;
                    }
                    else
                    {
                        strFilterSQLValue =  " WHERE " + mFilter ;
                    }
                }
                return ValidateFilter(strFilterSQLValue);
            }

            /// <summary>
            /// Cuts the first ORDER BY clause, up to the next closing parenthesis or the end, out
            /// of the source and returns it through strOrderBy. For example, "SELECT A FROM T ORDER
            /// BY A" gives "ORDER BY A" and "SELECT A FROM T ".
            /// </summary>
            public string RemoveOrderByClause(string strSource,ref string strOrderBy, ref string strStripped)
            {
                strStripped=strSource;
                int lastIdx=-1;
                int orderByIdx=strStripped.IndexOf("ORDER BY");
                if (orderByIdx != -1)
                {
                    lastIdx = strStripped.IndexOf(")",orderByIdx);
                    if (lastIdx == -1)
                        lastIdx = strStripped.Length ;                                        
                    strOrderBy = strStripped.Substring(orderByIdx, lastIdx-orderByIdx );
                    strStripped = strStripped.Substring(0,orderByIdx) + strStripped.Substring(lastIdx,strStripped.Length-lastIdx);
                }
                return strStripped;
            }

            /// <summary>
            /// Builds the query for one window: the first WindowSize rows of the query without its
            /// ORDER BY, filtered, with that ORDER BY put back outside.
            /// </summary>
            public string GetUnWindowedString()
            {
                string strFilterSQL = GetFilterSQL();
                string strStripped=string.Empty;
                string strOrderBy=string.Empty;
                RemoveOrderByClause(mInitQuery,ref strOrderBy,ref strStripped);

                string strQry="SELECT * FROM (Select Top "+ WindowSize +" * FROM (" + strStripped +") AS A ";

                if ( ! string.IsNullOrEmpty(strFilterSQL))
                {
                    // The leading WHERE or AND that GetFilterSQL added is dropped, because a WHERE
                    // is written here explicitly. For example, " WHERE NAME = 1" becomes " NAME =
                    // 1".
                    int yIdx = strFilterSQL.IndexOf("WHERE");
                    int iIdx = strFilterSQL.IndexOf("AND");
                    if (yIdx == 0 || yIdx == 1)
                        strFilterSQL = strFilterSQL.Substring(5 + yIdx);
                    if (iIdx == 0 || iIdx == 1)
                        strFilterSQL = strFilterSQL.Substring(3 + iIdx);
                    strQry = strQry + " WHERE " + strFilterSQL;
                }
                // Rows before the window are skipped by excluding the first mlTopWindowCurrent
                // values of the first key, ordered by that key. For example, top 2000 with a
                // window of 1000 takes the first 1000 rows whose key is not among the lowest 2000.
                if (mlTopWindowCurrent != 0)
                {
                    strQry += (string.IsNullOrEmpty(strFilterSQL) ? " WHERE " : " AND ") + mAliasedKeyFields[0].FieldName + " NOT IN (SELECT TOP " + mlTopWindowCurrent + " " + mKeyFields[0].FieldName + " " + strStripped.Substring(strStripped.IndexOf("FROM")) + GetFilterSQL() + " Order By "+mAliasedKeyFields[0].FieldName+") ";
                }
                strQry += " ) AS A " + strOrderBy;
                return strQry;
            }

            /// <summary>
            /// Must be called for each fetch, because it records the wanted window as the loaded
            /// one that CurrentRowIndex later compares against.
            /// </summary>
            public string GetQuery()
            {
                mlTopWindowLoaded = mlTopWindowCurrent;
                mlBottomWindowLoaded = mlBottomWindowCurrent;
                return GetUnWindowedString();
            }

            /// <summary>
            /// Replaces the first "SELECT " with "SELECT TOP n ". The match is case sensitive.
            /// </summary>
            public string AddTopToQuery(int iNumRows, string strQuery)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT TOP " + iNumRows.ToString() + " " + strQuery.Substring(strQuery.IndexOf("SELECT ") + 7));
                return sb.ToString();
            }

            /// <summary>
            /// Reads only the schema, from a one-row version of the query, so that columns and
            /// constraints are known without fetching data.
            /// </summary>
            private void GetColumnInfo()
            {
                DbDataAdapter oda = mConnection.GetNewDataAdapter();
                DbCommand command = mConnection.GetNewCommand();
                command.Connection = mConnection.OpenConnectionObject();
                command.CommandText = AddTopToQuery(1, mInitQuery);
                oda.SelectCommand = command;
                mColumnInfo = new DataSet();
                oda.FillSchema(mColumnInfo, SchemaType.Mapped);
            }

            private string commaSeparatedListOfColumnNamesValue = null;
            /// <summary>
            /// Built once from the schema columns, each name in double quotes, and then cached.
            /// </summary>
            private string CommaSeparatedListOfColumnNames
            {
                get
                {
                    if (commaSeparatedListOfColumnNamesValue != null)
                    {
                        return commaSeparatedListOfColumnNamesValue;
                    }
                    else
                    {
                        StringBuilder sb = new StringBuilder();
                        bool firstValue = true;
                        foreach (DataColumn dk in mColumnInfo.Tables[0].Columns)
                        {
                            if (!firstValue)
                            {
                                sb.Append(", ");
                            }
                            sb.Append("\"" + dk.ColumnName + "\"");
                            firstValue = false;
                        }
                        commaSeparatedListOfColumnNamesValue = sb.ToString();
                        return commaSeparatedListOfColumnNamesValue;
                    }
                }
            }

            /// <summary>
            /// mKeys are the FIELDS needed to find unique row, not the key index number
            /// </summary>
            private FieldList GetKeys(string mInitQuery)
            {
                Constraint c;

                FieldList keys = new FieldList();
                mAliasedKeyFields = new FieldList();
                // Only constraints whose exact type is UniqueConstraint supply keys; with no
                // constraints at all, the first column is used as the key.
                int ic = mColumnInfo.Tables[0].Constraints.Count;
                if(ic>0){
                    for (int idx = 0; idx < ic; idx++)
                    {
                        c = mColumnInfo.Tables[0].Constraints[idx];

                        if (c.GetType().Equals(typeof(UniqueConstraint)))
                        {
                            UniqueConstraint keyConstraint = (UniqueConstraint)c;
                            foreach (DataColumn dk in keyConstraint.Columns)
                            {
                                Field fld = new Field();
                                fld.FieldName = GetActualFieldName(dk.ColumnName);
                                fld.SetFieldType(dk.DataType);

                                Field alias= new Field();
                                alias.FieldName = dk.ColumnName;
                                alias.SetFieldType(dk.DataType);
                                keys.Add(fld);
                                mAliasedKeyFields.Add(alias);
                            }
                        }
                    }
                }
                else{
                    Field fld = new Field();
                    fld.FieldName = GetActualFieldName(mColumnInfo.Tables[0].Columns[0].ColumnName);
                    fld.SetFieldType(mColumnInfo.Tables[0].Columns[0].DataType);

                    Field alias = new Field();
                    alias.FieldName = mColumnInfo.Tables[0].Columns[0].ColumnName;
                    alias.SetFieldType(mColumnInfo.Tables[0].Columns[0].DataType);
                    keys.Add(fld);
                    mAliasedKeyFields.Add(alias);
                }
                return keys;
            }

            /// <summary>
            /// Counts the rows of the query, without its ORDER BY, after the filter; the result
            /// column is named NUMROWS.
            /// </summary>
            internal string GetCountString()
            {
                string strTemp=string.Empty;
                string strOrderBy = string.Empty;
                string strStripped = string.Empty;
                string strFilterSQL=GetFilterSQL();
                RemoveOrderByClause(mInitQuery,ref strOrderBy,ref strStripped);

                string strSQL = "SELECT COUNT(*) AS NUMROWS FROM ( " + strStripped +" ) AS A ";

                if ( ! string.IsNullOrEmpty(strFilterSQL))
                {
                    int yIdx = strFilterSQL.IndexOf("WHERE");
                    int iIdx = strFilterSQL.IndexOf("AND");
                    if (yIdx == 0 || yIdx == 1)
                        strFilterSQL = strFilterSQL.Substring(5 + yIdx);
                    if (iIdx == 0 || iIdx == 1)
                        strFilterSQL = strFilterSQL.Substring(3 + iIdx);
                    strSQL = strSQL + " WHERE " + strFilterSQL;
                }
                return strSQL;
            }

            /// <summary>
            /// If the name follows AS in the query, returns the token two places before it. For
            /// example, in "SELECT ID AS CODE, NAME FROM T", CODE gives ID. The tokens are
            /// uppercase, so a mapped name comes back uppercase; an unmatched name comes back with
            /// trailing commas and spaces trimmed.
            /// </summary>
            private string GetActualFieldName(string strColumnName)
            {
                strColumnName = strColumnName.TrimEnd(", ".ToCharArray());
                int idx;
                bool bFound = false;
                for (idx = 1; idx < mQueryTokens.Count && !bFound; idx++)
                {
                    if (strColumnName.ToUpper().Equals(mQueryTokens[idx].ToString().ToUpper().TrimEnd(", ".ToCharArray())))
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound )
                {
                    if (mQueryTokens[idx - 1].ToString().ToUpper().TrimEnd().Equals("AS"))
                    {
                        return mQueryTokens[idx - 2].ToString();
                    }
                }
                return strColumnName;
            }


            /// <summary>
            /// Same lookup as GetActualFieldName, but the search starts at the third token.
            /// </summary>
            private string GetAliasOrActual(string strColumnName)
            {
                strColumnName = strColumnName.TrimEnd(", ".ToCharArray());
                int idx;
                bool bFound = false;
                for (idx = 2; idx < mQueryTokens.Count && !bFound; idx++)
                {
                    if (strColumnName.ToUpper().Equals(mQueryTokens[idx].ToString().ToUpper().TrimEnd(", ".ToCharArray())))
                    {
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    if (mQueryTokens[idx - 1].ToString().ToUpper().TrimEnd().Equals("AS"))
                    {
                        return mQueryTokens[idx - 2].ToString();
                    }
                }
                return strColumnName;
            }

            /// <summary>
            /// Recounts the rows. Only when the count changes are both window ranges reset to start
            /// at row 0 and OnNumRowsChanged raised. A failed count is shown in a message box and
            /// swallowed, leaving the old count in place.
            /// </summary>
            public void SetNumRows()
            {
                string Query=string.Empty;
                try
                {
                    Query = GetCountString();
                    DataSet countset = new DataSet();
                    DbDataAdapter oda=mConnection.GetNewDataAdapter();
                    DbCommand command=mConnection.GetNewCommand();
                    command.Connection = mConnection.OpenConnectionObject();
                    command.CommandText=Query;
                    oda.SelectCommand = command; 
                    oda.Fill(countset);
                    long NewNum=long.Parse(countset.Tables[0].Rows[0]["NUMROWS"].ToString());
                    if(mlNumRows!=NewNum){
                        mlNumRows=NewNum;
                        mlTopWindowLoaded = 0;
                        mlBottomWindowLoaded = mlTopWindowLoaded + WindowSize;
                        mlTopWindowCurrent = mlTopWindowLoaded;
                        mlBottomWindowCurrent = mlBottomWindowLoaded;
                        if (OnNumRowsChanged != null)
                            OnNumRowsChanged(this, NumRows);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "Error Encountered");
                }
            }

            /// <summary>
            /// Expects "FIELD=VALUE". It counts rows with a smaller value and rows with an equal
            /// value, and if any are equal, the smaller count becomes the new current index. For
            /// values 10, 20, 30, 30 and 40, "K=30" gives index 2. This matches the row's position
            /// when rows are sorted ascending on that field.
            /// </summary>
            internal int Find(string strFilterIndex)
            {
                string[] flds=strFilterIndex.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                string strStripped=string.Empty;
                string strOrderBy=string.Empty;

                RemoveOrderByClause(mInitQuery,ref strOrderBy,ref strStripped);

                // GetCountString adds a WHERE only when there is a filter, so the condition joins
                // with AND in that case and starts its own WHERE otherwise.
                string Query=GetCountString() + (string.IsNullOrEmpty(mFilter) ? " WHERE " : " AND ") +flds[0]+" < " + flds[1];
                    DataSet countstuff=new DataSet();
                    DbDataAdapter oda=mConnection.GetNewDataAdapter();
                    DbCommand command=mConnection.GetNewCommand();
                    command.Connection = mConnection.OpenConnectionObject();
                    command.CommandText = Query;
                    oda.SelectCommand = command;
                   
                    oda.Fill(countstuff);
                    int idx = -1;
                    DataSet matchstuff = new DataSet();
                    command.CommandText = GetCountString() + (string.IsNullOrEmpty(mFilter) ? " WHERE " : " AND ") + flds[0] + " = " + flds[1];
                    oda.Fill(matchstuff);
                    if (countstuff.Tables[0].Rows.Count != 0 && long.Parse(matchstuff.Tables[0].Rows[0]["NUMROWS"].ToString()) > 0)
                    {
                        idx = int.Parse(countstuff.Tables[0].Rows[0]["NUMROWS"].ToString());
                        CurrentRowIndex = idx;
                    }
                    return idx;
            }
            
            /// <summary>
            /// Each column's name, value, type and key flag, in column order; key flags come from
            /// comparing names with KeyFields exactly, case included.
            /// </summary>
            public FieldList GetFields(DataRow row)
            {
                FieldList flds = new FieldList();
                Field fld;
                int Index = 0;
                // A deleted row keeps only its original values.
                DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Default;
                foreach (DataColumn col in row.Table.Columns)
                {
                    fld = new Field();
                    fld.FieldName = row.Table.Columns[Index].ColumnName;
                    fld.FieldValue = row[col, version];
                    fld.SetFieldType(row.Table.Columns[Index].DataType);
                    fld.KeyField = IsFieldKey(row.Table.Columns[Index].ColumnName);
                    flds.Add(fld);
                    Index++;
                }
                return flds;
            }

            /// <summary>
            /// Same as the row version but without values, used to describe the query's columns
            /// from the schema.
            /// </summary>
            public FieldList GetFields(DataColumnCollection cols)
            {
                FieldList flds = new FieldList();
                Field fld;                
                foreach (DataColumn col in cols)
                {
                    fld = new Field();
                    fld.FieldName = col.ColumnName;
                    fld.SetFieldType(col.DataType);
                    fld.KeyField = IsFieldKey(col.ColumnName);
                    flds.Add(fld);                    
                }
                return flds;
            }

            private bool IsFieldKey(string strFieldName)
            {
                foreach (Field fld in this.KeyFields)
                {
                    if (fld.FieldName.Equals(strFieldName))
                        return true;
                }
                return false;
            }            
        }
    }
}
