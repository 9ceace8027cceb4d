/*
 * Presents one table of an ADO.NET DataSet as a cursor. m_iIndex runs from cBOF (-1) up to the row
 * count, which counts as EOF, and m_dsCurrentDataRow wraps the row at that index or is null. Moves
 * (MoveFirst, MoveLast, MoveNext, MovePrevious, GoTo, Find) first let OnRowChanging handlers veto,
 * then shift the index past rows in Deleted state, then raise OnScroll. Subclasses load, save and
 * remove rows through the abstract members, and Update runs SaveDataSource before accepting
 * changes. Most events go through a CallOn helper that does nothing while FireEvents is false, and
 * several methods switch it off briefly so their inner moves stay silent.
 */
using System;
using System.Data;
using System.Windows;
using System.Data.SqlClient;
using System.Collections;

namespace OblaLor.Tools
{
    /// <summary>
    /// This is the implementation for IDataSet
    /// </summary>
    public abstract class N49AbstractDataSet : Entity, IDataSet
    {
        #region Variables
        /// <summary>
        /// Index just before the first row. NewRow also compares FieldIndex results against it,
        /// because FieldIndex returns -1 for a missing column.
        /// </summary>
        protected const int cBOF = -1;
        protected const int cINDEX_FIRST = 0;
        /// <summary>
        /// Key used by navigation and lookups. NewRow, TableName, Update, Cancel and RemoveAll use
        /// Tables[0] instead.
        /// </summary>
        protected string m_strTableName;
        protected DataSet m_dsGen;
        /// <summary>
        /// Record pointer, kept between -1 (BOF) and Rows.Count (EOF) by the move methods.
        /// </summary>
        protected int m_iIndex;
        /// <summary>
        /// Null at BOF and EOF; CurrentRow rebuilds it when it is null but the pointer is on a row.
        /// </summary>
        protected AccpacDataRow m_dsCurrentDataRow;
        protected bool m_bContainsAuditInfo;
        protected BrataVio.N49AbstractConnection m_con;
        protected System.Data.Common.DbDataAdapter m_daGen;
        protected System.Data.Common.DbCommandBuilder m_cmdBldr;
        /// <summary>
        /// Set by NewRow and by CallOnChanged, and cleared by Update, RejectChanges and Cancel.
        /// </summary>
        protected bool m_Dirty = false;
        protected bool mFireEvents = true;
        /// <summary>
        /// Query text kept so that Requery and Clone can reload by casting it back to Query.
        /// </summary>
        protected string mQuery = String.Empty;
        #endregion

        #region Events
        public event OnChangedEvent OnChanged;
        public event EventHandler OnScroll;
        public event EventHandler OnBeforeUpdate;
        public event OnRowChangingEvent OnRowChanging;
        public event OnBeforeInsertEvent OnBeforeInsert;
        public event EventHandler OnAfterInsert;
        public event OnNewRowEvent OnNewRow;
        public event EventHandler OnAfterUpdate;
        public event OnBeforeDeleteEvent OnBeforeDelete;
        public event EventHandler OnAfterDelete;
        public event EventHandler OnCancel;
        #endregion

        #region Operators
        /// <summary>
        /// Lets an instance be passed wherever a plain DataSet is expected, by returning the
        /// wrapped m_dsGen.
        /// </summary>
        public static implicit operator DataSet(N49AbstractDataSet dsSource)
        {
            return dsSource.DataSet;
        }
        #endregion

        #region Abstract Members
        /// <summary>
        /// The two Init hooks load data; the constructor picks InitDataNoConstraint when
        /// constraints are not to be enforced. SaveDataSource backs Update, RemoveRowEx backs
        /// RemoveRow and GetNewInstance backs Clone.
        /// </summary>
        protected abstract void InitData(BrataVio.N49AbstractConnection con, string strTableName, Query qry);
        protected abstract void InitDataNoConstraint(BrataVio.N49AbstractConnection con, string strTableName, Query qry);
        protected abstract string GetSelectCommand();
        protected abstract bool SaveDataSource();
        protected abstract bool RemoveRowEx(IDataRow row);
        protected abstract N49AbstractDataSet GetNewInstance();
        #endregion
        #region Constructor and Destructor
        protected N49AbstractDataSet()
        {
        }
        public N49AbstractDataSet(BrataVio.N49AbstractConnection con, string strTableName, Query qry)
        {
            // Stored before InitData runs, so a later Requery or Clone reruns the same query.
            mQuery = qry.ToString();
            m_con = con;
            InitData(con, strTableName, qry);
        }
        public N49AbstractDataSet(BrataVio.N49AbstractConnection con, string strTableName, Query qry, bool bEnforceConstraints)
        {
            mQuery = qry.ToString();
            m_con = con;
            if (bEnforceConstraints)
            {
                InitData(con, strTableName, qry);
            }
            else
            {
                InitDataNoConstraint(con, strTableName, qry);
            }
        }

        /// <summary>
        /// Only drops references. Dispose, not this finalizer, releases the adapter and builder and
        /// closes the connection.
        /// </summary>
        ~N49AbstractDataSet()
        {
            m_dsGen = null;
            m_iIndex = 0;
        }
        #endregion
        
        #region Public Properties
        /// <summary>
        /// Indicates whether Events are enabled or disabled
        /// </summary>
        public bool FireEvents
        {
            get { return mFireEvents; }
            set { mFireEvents = value; }
        }
        /// <summary>
        /// Moves to the first record.
        /// </summary>
        public void MoveFirst()
        {
            // Handlers are asked about row 0; a veto leaves the pointer where it was.
            if (CallOnRowChanging(cINDEX_FIRST))
                return;

            if (m_dsGen.Tables[m_strTableName].Rows.Count == 0) // there is no record.
            {
                m_iIndex = cBOF;
                m_dsCurrentDataRow = null;
            }
            else // there are records, must move next
            {
                // Starting from -1 and calling MoveNext with events off lands on the first row
                // that is not Deleted. Only the single OnScroll below reaches listeners.
                m_iIndex = cBOF;
                bool bTemp = this.FireEvents;
                this.FireEvents = false;
                MoveNext();
                this.FireEvents = bTemp;
                CallOnScroll();
            }


        }

        /// <summary>
        /// Moves to the last record.
        /// </summary>
        public void MoveLast()
        {
            // On an empty table this asks about index -1, which counts as BOF, so handlers get a
            // null next row.
            if (CallOnRowChanging((m_dsGen.Tables[m_strTableName].Rows.Count - 1)))
                return;

            // Setting the pointer to EOF and then moving back lands on the last row that is not
            // Deleted.
            m_iIndex = m_dsGen.Tables[m_strTableName].Rows.Count;
            m_dsCurrentDataRow = null;
            bool bTemp = this.FireEvents;
            this.FireEvents = false;
            MovePrevious();
            this.FireEvents = bTemp;
            CallOnScroll();
        }

        /// <summary>
        /// Returns true when a row is reached and also when a handler vetoes the move. Returns
        /// false when the move runs off the end. Example: 3 rows with row 2 Deleted and the pointer
        /// at 1: the index goes to 2, which is skipped, then to 3 (EOF), so the pointer ends at 3,
        /// the current row is null and the result is false.
        /// </summary>
        public bool MoveNext()
        {
            if (CallOnRowChanging(m_iIndex + 1))
                return true;

            m_iIndex++;

            bool value = true;
           
            
            if (EOF())
            {
                // Clamping to Count keeps repeated MoveNext calls at EOF instead of pushing the
                // index past it.
                m_iIndex = m_dsGen.Tables[m_strTableName].Rows.Count;
                m_dsCurrentDataRow = null;
                value = false;
            }
            else
            {
                m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
            }

            // Walks forward over rows in Deleted state, which stay in Rows until changes are
            // accepted.
            while (m_dsCurrentDataRow != null 
                && m_dsCurrentDataRow.Row().RowState == DataRowState.Deleted)
            {
                m_iIndex++;
                if (EOF())
                {
                    value = false;
                    m_iIndex = m_dsGen.Tables[m_strTableName].Rows.Count;
                    m_dsCurrentDataRow = null;
                }
                else
                    m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);


            }
            CallOnScroll();
            return value;
        }

        /// <summary>
        /// Methods that follows the XBase interface. Moves the record pointer 
        /// to the previous record.
        /// </summary>
        /// <returns></returns>
        public bool MovePrevious()
        {
            // A veto returns true without moving, the same as in MoveNext.
            if (CallOnRowChanging(m_iIndex - 1))
                return true;

            m_iIndex--;
           
            bool value = true;
           
            
            if (BOF())
            {
                // Clamped to -1 so repeated MovePrevious calls stay at BOF.
                m_iIndex = cBOF;
                m_dsCurrentDataRow = null;
                value = false;

            }
            else
            {
                m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
            }

            // When the decrement reaches BOF the stale Deleted row is kept, so the loop runs once
            // more and then takes the BOF branch. Example: row 0 Deleted and pointer at 1: index 0
            // is Deleted, index -1 is reached, and the next pass sets the row to null and the
            // result to false.
            while (m_dsCurrentDataRow != null
                && m_dsCurrentDataRow.Row().RowState == DataRowState.Deleted)
            {
                if (BOF())
                {
                    m_iIndex = cBOF;
                    m_dsCurrentDataRow = null;
                    value = false;
                }
                else
                {
                    m_iIndex--;

                    if (!BOF())
                    {
                        m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
                    }
                }
                    
            }
            CallOnScroll();
            return value;
        }


        /// <summary>
        /// Returns EOF status of the IDataSet 
        /// </summary>
        /// <returns></returns>
        public bool EOF()
        {
            return IsIndexEOF(m_iIndex);
        }

        private bool IsIndexEOF(int iIndex)
        {
            // An empty table counts as EOF at any index, including -1.
            int iCount = m_dsGen.Tables[m_strTableName].Rows.Count;
            if (iCount == 0)
                return true;
            // Any index past the end counts as EOF; with 3 rows, index 5 or 3 gives true and index
            // 2 gives false.
            if (iIndex >= iCount)
                iIndex = iCount;
            return iIndex == iCount;
        }

        /// <summary>
        /// Returns BOF status of the IDataSet 
        /// </summary>
        /// <returns></returns>
        public bool BOF()
        {
            return IsIndexBOF(m_iIndex);
        }

        private bool IsIndexBOF(int iIndex)
        {
            // Any index below -1 is treated as BOF.
            if (iIndex < cBOF)
                iIndex = cBOF;
            return iIndex == cBOF;
        }

 

        /// <summary>
        /// Enables user to access a property of the current row 
        /// of the dataset using a zero-based property column index.
        /// </summary>
        public object this[int index]
        {
            get
            {
                // At BOF or EOF this returns String.Empty rather than null. String values lose
                // trailing blanks, so "ABC   " comes back as "ABC".
                if (!BOF() && !EOF())
                {
                    if (m_dsCurrentDataRow[index].GetType().Equals(typeof(string)))
                        return m_dsCurrentDataRow[index].ToString().TrimEnd();
                    else return m_dsCurrentDataRow[index];
                }
                else
                    return String.Empty;
            }
            // Writes to the current row without checking BOF or EOF. OnChanged is raised, and
            // Dirty set, only when IsChanged sees a real difference and events are enabled.
            set
            {
                object oldValue = m_dsCurrentDataRow[index];
                m_dsCurrentDataRow[index] = value;
                if (IsChanged(oldValue, value))
                    CallOnChanged(m_dsCurrentDataRow.m_row.Table.Columns[index].ColumnName);
            }


        }

        /// <summary>
        /// Enables the user to add a value to a specified column within the dataset.
        /// </summary>
        public object this[string index]
        {
            get
            {
                if (!BOF() && !EOF())
                {
                    if (m_dsCurrentDataRow[index].GetType().Equals(typeof(string)))
                        return m_dsCurrentDataRow[index].ToString().TrimEnd();
                    else return m_dsCurrentDataRow[index];
                }
                else
                    return String.Empty;
            }
            set
            {

                // Same as the ordinal setter, but the field name is passed to OnChanged exactly as
                // the caller gave it.
                object oldValue = m_dsCurrentDataRow[index];
                m_dsCurrentDataRow[index] = value;
                if (IsChanged(oldValue, value))
                    CallOnChanged(index);

            }
        }


        /// <summary>
        /// The method returns the number of fields that a certain record contains.
        /// </summary>
        /// <returns></returns>
        public long FieldCount()
        {
            return m_dsGen.Tables[m_strTableName].Columns.Count;
        }


        /// <summary>
        /// The method searches the whole dataset for records specified by the filter expression.
        /// </summary>
        /// <param name="strFilter">The filter expression.</param>
        /// <returns>The method returns true if a matching row is found, and false otherwise.</returns>
        public bool Exist(string strFilter)
        {
            //store current row;
            int iCurrent = m_iIndex;
            // Events are off so that Find and GoTo raise neither RowChanging nor Scroll, and the
            // pointer is then put back where it was.
            bool bTemp = this.FireEvents;
            this.FireEvents = false;
          
            
            IDataRow row = Find(strFilter);
            GoTo(iCurrent);
            
            
            this.FireEvents = bTemp;

            if (row == null)
                return false;
            else return true;
        }

        /// <summary>
        /// Moves the pointer to the first match. Returns null when nothing matches, when a handler
        /// vetoes the move, or when anything throws (for example a bad filter expression passed to
        /// Select); otherwise returns the new current row.
        /// </summary>
        public IDataRow Find(string strFilterExpression)
        {



            try
            {

                DataRow[] rows = m_dsGen.Tables[m_strTableName].Select(strFilterExpression);
                if (rows == null || rows.Length == 0)
                {
                    return null;
                }
                else if (!CallOnRowChanging(m_dsGen.Tables[m_strTableName].Rows.IndexOf(rows[0])))
                {
                    GoTo(m_dsGen.Tables[m_strTableName].Rows.IndexOf(rows[0]));

                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            return this.CurrentRow;

        }

        /// <summary>
        /// Returns the array of rows based on the selection.
        /// </summary>
        /// <param name="strFilterIndex"></param>
        /// <returns></returns>
        public IDataRow[] FindRows(string strFilterIndex)
        {
            // Returns null rather than an empty array when nothing matches, and leaves the pointer
            // alone.
            DataRow[] rows = m_dsGen.Tables[m_strTableName].Select(strFilterIndex);
            if (rows == null || rows.Length == 0)
                return null;
            AccpacDataRow[] accpacRows = new AccpacDataRow[rows.Length];
            for (int i = 0; i < accpacRows.Length; i++)
                accpacRows[i] = new AccpacDataRow(rows[i]);
            return accpacRows;
        }

        /// <summary>
        /// Returns the array select rows filtered by the filter index.
        /// </summary>
        /// <param name="strDistinctColumn">The column to whose values would be filtered.</param>
        /// <param name="strFilterIndex"></param>
        /// <returns></returns>
        public IDataRow[] FindDistinctRows(string strDistinctColumn, string strFilterIndex)
        {
            DataRow[] rows = m_dsGen.Tables[m_strTableName].Select(strFilterIndex);
            if (rows == null || rows.Length == 0)
                return null;

            // Keeps the first row seen for each distinct string form of the column. Example:
            // values A, B, A give two rows, the first A and the B. DBNull values all collapse into
            // one key, the empty string. The output follows Hashtable enumeration order, not table
            // order.
            IDictionary ht = new Hashtable();
            for (int i = 0; i < rows.Length; i++)
            {
                if (!ht.Contains(rows[i][strDistinctColumn].ToString()))
                     ht.Add(rows[i][strDistinctColumn].ToString(), rows[i]);
            }
            AccpacDataRow[] accpacRows = new AccpacDataRow[ht.Values.Count];
            IDictionaryEnumerator idEnum = (ht as IDictionary).GetEnumerator();
            int index = 0;
            while (idEnum.MoveNext())
                accpacRows[index++] = new AccpacDataRow(idEnum.Value as DataRow);

            return accpacRows;
        }

        public IDataRow CurrentRow
        {
            // When the cached wrapper is null but the pointer is on a row, the getter rebuilds it
            // and raises OnScroll. At BOF or EOF it returns null.
            get
            {
                if (m_dsCurrentDataRow == null)
                {
                    if (!EOF() && !BOF())
                    {
                        m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
                        CallOnScroll();
                    }
                }



                return m_dsCurrentDataRow;
            }
            // The cast means only AccpacDataRow instances can be assigned; any other IDataRow
            // throws InvalidCastException.
            set { m_dsCurrentDataRow = (AccpacDataRow)value; }
        }

        public bool Dirty
        {
            get { return m_Dirty; }
            set { m_Dirty = value; }
        }
        /// <summary>
        /// Pending changes are saved through Update first, then the stored query is reloaded; the
        /// pointer is not reset here.
        /// </summary>
        public void Requery()
        {
            Update();
            InitData(m_con, m_strTableName, (Query)mQuery);
        }

        public int RecordCount
        {
            // Rows.Count includes rows in Deleted state until changes are accepted.
            get { return m_dsGen.Tables[m_strTableName].Rows.Count; }
        }

        public string FieldName(int index)
        {
            return m_dsGen.Tables[m_strTableName].Columns[index].ColumnName;
        }

        public int FieldIndex(string strFieldName)
        {
            // The name lookup on Columns yields null for an unknown column, which is reported as
            // -1.
            DataColumn col = m_dsGen.Tables[m_strTableName].Columns[strFieldName];
            if (col != null)
                return col.Ordinal;
            else
                return -1;
        }

        public IDataRow NewRow()
        {
            return NewRow(false);
        }
        /// <summary>
        /// Creates a row, lets handlers fill it, adds it to the table, points the cursor at it and
        /// marks the set Dirty. Returns null if OnBeforeInsert cancels.
        /// </summary>
        public IDataRow NewRow(bool bInsertAfterCurrentRow)
        {
            int iCurrent = m_iIndex;

            // At BOF there is no row to insert after, so the new row is appended.
            if (m_iIndex == cBOF)
                bInsertAfterCurrentRow = false;


            bool bCancel = false;
            CallOnBeforeInsert(ref bCancel);
            if (bCancel)
                return null;

            // The row is built but not yet in the table, so OnNewRow handlers can set defaults
            // before it is added.
            m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[0].NewRow());
           
            CallOnNewRow(m_dsCurrentDataRow);

            // Audit fields are filled only when a session is open and all four audit columns
            // exist.
            if (N49Session.IsSessionOpen)
            {
                if (FieldIndex(AccpacDataRow.cFIELD_AUDTDATE) != cBOF &&
                    FieldIndex(AccpacDataRow.cFIELD_AUDTORG) != cBOF &&
                    FieldIndex(AccpacDataRow.cFIELD_AUDTTIME) != cBOF &&
                    FieldIndex(AccpacDataRow.cFIELD_AUDTUSER) != cBOF)
                    m_dsCurrentDataRow.AdjustAuditInfo(N49Session.GetInstance());
            }

            // iCurrent equals RecordCount when the pointer is at EOF, since the count is read
            // before the add. Example: 5 rows, pointer 2, insert after: the row goes in at 3 and
            // the pointer becomes 3. With the pointer at 5 the row is appended instead.
            if (!bInsertAfterCurrentRow || iCurrent == RecordCount)
            {
                m_dsGen.Tables[0].Rows.Add(m_dsCurrentDataRow.Row());
                m_iIndex = RecordCount - 1;
            }
            else
            {
                m_iIndex = iCurrent + 1;

                m_dsGen.Tables[0].Rows.InsertAt(m_dsCurrentDataRow.Row(), iCurrent + 1);
            }

            // Forces the Added state so that Update and Cancel treat the row as new.
            if(m_dsGen.Tables[0].Rows[m_iIndex].RowState != DataRowState.Added)
                m_dsGen.Tables[0].Rows[m_iIndex].SetAdded();


            CallOnScroll();
            CallOnAfterInsert();
            // Set directly, so it holds even while events are disabled.
            Dirty = true;
            return m_dsCurrentDataRow;
        }
        void CallOnAfterInsert()
        {
            if (!FireEvents) return;
            if (OnAfterInsert != null)
                OnAfterInsert(this, null);
        }
        void CallOnBeforeInsert(ref bool bCancel)
        {
            if (!FireEvents) return;
            if (OnBeforeInsert != null)
                OnBeforeInsert(this, ref bCancel);
        }
        void CallOnNewRow(IDataRow sender)
        {
            if (!FireEvents) return;
            if (OnNewRow != null)
                OnNewRow(sender);
        }
        public System.Data.DataSet DataSet { get { return m_dsGen; } }
        /// <summary>
        /// Reads the first table's name, not m_strTableName.
        /// </summary>
        public string TableName { get { return m_dsGen.Tables[0].TableName; } }
        /// <summary>
        /// Retrieves the record pointer of the dataset.
        /// </summary>
        public int Index
        {
            get { return m_iIndex; }
        }

        /// <summary>
        /// Moves the record pointer to the target record.
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        public bool GoTo(int iIndex)
        {
            // On an empty table the index is stored as given, no event fires and false is
            // returned. A negative index goes to BOF and a too-large one to the last row, both
            // returning false. If the landing row is Deleted, a silent MoveNext moves forward,
            // possibly to EOF, and true is still returned for an in-range index. No OnRowChanging
            // check is made here.
            if (this.m_dsGen.Tables[this.m_strTableName].Rows.Count > 0)
            {
                if (iIndex < (0))
                {
                    m_iIndex = -1;
                    m_dsCurrentDataRow = null;
                    CallOnScroll();
                    return false;
                }

                if (iIndex > (m_dsGen.Tables[m_strTableName].Rows.Count - 1))
                {
                    m_iIndex = this.m_dsGen.Tables[this.m_strTableName].Rows.Count - 1;
                    m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
                    if (m_dsCurrentDataRow.m_row.RowState == System.Data.DataRowState.Deleted)
                    {
                        bool bTemp = this.FireEvents;
                        this.FireEvents = false;
                        MoveNext();
                        this.FireEvents = bTemp;
                    }

                    CallOnScroll();
                    return false;
                }

                m_iIndex = iIndex;
                m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
                if (m_dsCurrentDataRow.m_row.RowState == System.Data.DataRowState.Deleted)
                {
                    bool bTemp = this.FireEvents;
                    this.FireEvents = false;
                    MoveNext();
                    this.FireEvents = bTemp;
                }


                CallOnScroll();
                return true;
            }
            else
            {
                m_iIndex = iIndex;
                return false;
            }
        }
        /// <summary>
        /// Dirty is set only when events are on, because of the early return.
        /// </summary>
        void CallOnChanged(object FieldName)
        {
            if (!FireEvents) return;
           
            if (OnChanged != null)
                OnChanged(this, FieldName);
            Dirty = true;
        }
        void CallOnScroll()
        {
            if (!FireEvents) return;
            // Listeners are never told of a scroll on an empty table.
            if (RecordCount > 0)
            {
                if (OnScroll != null)
                    OnScroll(this, null);
            }
        }
        void CallOnAfterUpdate()
        {
            if (!FireEvents) return;
            if (OnAfterUpdate != null)
                OnAfterUpdate(this, null);
        }
        void CallOnBeforeUpdate()
        {
            if (!FireEvents) return;
            if (OnBeforeUpdate != null)
                OnBeforeUpdate(this, null);
        }
        /// <summary>
        /// Returns true to cancel the move and false when events are off. rowNextRow carries the
        /// target row, or null when the target is BOF, EOF or Deleted. The row is read from
        /// Tables[0], while the bounds checks use m_strTableName.
        /// </summary>
        bool CallOnRowChanging(int iIndex)
        {
            if (!FireEvents) return false;
            OnRowChangingEventArgs e = new OnRowChangingEventArgs();
            e.bCancel = false;
            e.rowNextRow = null;
            if (OnRowChanging != null)
            {
                if (!IsIndexBOF(iIndex) && !IsIndexEOF(iIndex))
                {
                    IDataRow nextRow = new AccpacDataRow(m_dsGen.Tables[0].Rows[iIndex]);
                    if (nextRow.Row().RowState != DataRowState.Deleted)
                        e.rowNextRow = nextRow;
                    OnRowChanging(this, e);
                }
                else
                    OnRowChanging(this, e);
            }



            return e.bCancel;
        }
        bool IsChanged(Object OldValue, Object value)
        {
            // A null new value counts as a change unless the old value is DBNull.
            if (value == null)
                return !(OldValue is DBNull);
            // Strings are compared without trailing blanks, so "AB " against "AB" is no change. An
            // int old value converts the new one, so "5" against 5 is no change. Decimals are
            // compared numerically, so 1.50m equals 1.5. Other types compare ToString forms.
            if (OldValue.GetType().Equals(typeof(string)))
            {
                OldValue = OldValue.ToString().TrimEnd();
                value = value.ToString().TrimEnd();
            }
            else if (OldValue.GetType().Equals(typeof(int)))
                value = Convert.ToInt32(value);
            else if (OldValue.GetType().Equals(typeof(decimal)))
            {
                value = Convert.ToDecimal(value);
                return (!Convert.ToDecimal(OldValue).Equals((decimal)value));
            }

            return (!OldValue.ToString().Equals(value.ToString()));




        }
        public bool Update()
        {


            bool success = true;

            // OnBeforeUpdate runs before saving. OnAfterUpdate runs and Dirty is cleared whether
            // or not SaveDataSource succeeds.
            CallOnBeforeUpdate();

            success = SaveDataSource();

            if (success)
            {

                DataSet.EndInit();
                // Only after a successful save are rows still marked Added switched to Modified,
                // and then AcceptChanges leaves every row Unchanged.
                foreach (DataRow row in DataSet.Tables[0].Rows)
                {
                    if (row.RowState == DataRowState.Added)
                        row.SetModified();
                }
                DataSet.AcceptChanges();




            }

            CallOnAfterUpdate();
            Dirty = false;
            return success;
        }
        public void Dispose()
        {
            // After this m_dsGen is null, so no navigation or field access can follow.
            m_dsGen.Dispose();
            m_daGen.Dispose();
            m_cmdBldr.Dispose();
            m_daGen = null;
            m_dsGen = null;
            m_cmdBldr = null;
            m_con.Close();
            System.GC.Collect();
        }
        public void RejectChanges()
        {
            // Restores the last accepted values; the pointer and the cached row wrapper are not
            // touched.
            this.DataSet.RejectChanges();
            Dirty = false;
        }
        public void Cancel()
        {
            // Events stay off for the whole method, which is why OnCancel is raised directly
            // below. FireEvents ends up true whatever it was before.
            FireEvents = false;
            Dirty = false;
            // Rows with Added state are gathered before RejectChanges, since afterwards they no
            // longer report that state.
            ArrayList newRows = new ArrayList();
            foreach (DataRow row in DataSet.Tables[0].Rows)
            {
                if (row.RowState == DataRowState.Added)
                    newRows.Add(row);
            }
            DataSet.RejectChanges();
            foreach (DataRow row in newRows)
            {
                // IndexOf gives -1 for rows no longer in the table, so only rows still present are
                // removed.
                if (this.DataSet.Tables[0].Rows.IndexOf(row) > (cBOF))
                    DataSet.Tables[0].Rows.Remove(row);
            }
            DataSet.AcceptChanges();
            if (OnCancel != null)
                OnCancel(this, new EventArgs());
            // Runs silently from the current pointer, skipping rows in Deleted state.
            this.MoveNext();
            FireEvents = true;
        }

        public void RemoveAll()
        {
            // Clears the rows of Tables[0] without moving the pointer.
            DataSet.Tables[0].Clear();
        }
        #endregion

        #region Implementation of IDataSet

        public bool RemoveRow(IDataRow row)
        {
            bool bCancel = false;
            bool bSuccess = false;

            // No current row means nothing is removed and false is returned before OnBeforeDelete
            // is raised.
            if (this.CurrentRow == null)
                return false;

            CallOnBeforeDelete(ref bCancel);
            if (!bCancel)
            {
                //Disable Events
                bool bTemp = FireEvents;
                // Events are off during the removal and the follow-up move, so the OnScroll call
                // below has no effect and only OnAfterDelete reaches listeners.
                FireEvents = false;

                int iCurrentIndex = this.m_iIndex;
                bool bChangedRow = false;
                if (row.Equals(this.m_dsCurrentDataRow))
                    bChangedRow = true;
               
               
                bSuccess  = RemoveRowEx(row);

                

                // When the removed row was the current one, the pointer moves on so it does not
                // stay on that row.
                if (bChangedRow)
                    bChangedRow = MoveNext();


              
                CallOnScroll();
                
                //reset events
                FireEvents = bTemp;
                CallOnAfterDelete();
            }



            return bSuccess;
        }
        void CallOnAfterDelete()
        {
            if (!FireEvents) return;
            if (OnAfterDelete != null)
                OnAfterDelete(this, null);
        }
        void CallOnBeforeDelete(ref bool bCancel)
        {
            if (!FireEvents) return;
            if (OnBeforeDelete != null)
                OnBeforeDelete(this, ref bCancel);
        }

        public object Bookmark
        {
            get
            {
                // The bookmark is just the boxed index; setting it requires an int and goes
                // through GoTo.
                return m_iIndex;
            }
            set
            {
                this.GoTo((int)value);
            }
        }
       

        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator() { return new IDataSetEnumerator((IDataSet)this); }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The copy's data comes from InitData with the stored query, not from this set's
            // m_dsGen. It is then positioned at the same index and given the same Dirty flag.
            N49AbstractDataSet newSet = GetNewInstance();
            newSet.m_strTableName = m_strTableName;
            // The copy gets its own adapter, builder and data set, so disposing either copy
            // leaves the other working.
            newSet.InitData(m_con, m_strTableName, (Query)mQuery);
            newSet.m_con = m_con;
            newSet.GoTo(m_iIndex);
            newSet.Dirty = Dirty;
            newSet.mQuery = mQuery;
            return newSet;
        }

        /// <summary>
        /// Scans from the top for the first row that is not Deleted whose field matches, ignoring
        /// case and trailing blanks, so "abc  " matches "ABC". No OnRowChanging check is made. When
        /// nothing matches, the pointer goes to BOF and the result is false.
        /// </summary>
        public bool GoTo(string strFieldName, String strFieldValue)
        {
            int iCurrentIndex = m_iIndex;
            bool bFound = false;
            m_iIndex = 0;

            while (!EOF())
            {
                if (m_dsGen.Tables[m_strTableName].Rows[m_iIndex].RowState != DataRowState.Deleted)
                {
                    if (m_dsGen.Tables[m_strTableName].Rows[m_iIndex][strFieldName].ToString().TrimEnd().ToUpper().Equals(strFieldValue.TrimEnd().ToUpper()))
                    {
                        m_dsCurrentDataRow = new AccpacDataRow(m_dsGen.Tables[m_strTableName].Rows[m_iIndex]);
                        CallOnScroll();
                        bFound = true;
                        break;
                    }
                }
                m_iIndex++;

            }
            if (!bFound)
            {
                m_iIndex = cBOF; m_dsCurrentDataRow = null;
                CallOnScroll();
            }
            return bFound;
        }

        public bool GoTo(string[] strFieldNames, String[] strFieldValues)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
