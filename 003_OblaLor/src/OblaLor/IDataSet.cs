/*
 * Declares a cursor-based record set. A current row is moved by MoveFirst, MoveNext and GoTo, and
 * EOF and BOF mark the ends. The set also offers filter-based search, row insertion and removal,
 * saving or discarding edits, and access to the underlying DataSet. Events report scrolling,
 * edits, inserts, updates and deletes, and the before-insert and before-delete handlers can cancel
 * through their ref flag.
 */
using System;
using System.Collections;
using System.Data;

namespace OblaLor
{
    public interface IDataSet : IEnumerable, ICloneable
    {
        bool FireEvents { get; set; }
        IDataRow CurrentRow { get; set; }

        void MoveFirst();
        void MoveLast();
        bool MoveNext();
        bool MovePrevious();
        bool EOF();
        bool BOF();
        long FieldCount();

        int RecordCount { get; }

        bool Exist(string strFilter);
        /// <summary>
        /// Find returns one row and FindRows returns every row for a filter string.
        /// </summary>
        IDataRow Find(string strFilterIndex);
        IDataRow[] FindRows(string strFilterIndex);
        IDataRow[] FindDistinctRows(string strDistinctColumn, string strFilterIndex);
        bool Update();
        void RejectChanges();
        bool RemoveRow(IDataRow row);
        void RemoveAll();
        void Dispose();
        IDataRow NewRow();
        IDataRow NewRow(bool bAfterCurrentRecord);

        object this[int index] { get; set; }
        object this[string index] { get; set; }

        DataSet DataSet { get; }
        string TableName { get; }

        string FieldName(int index);
        int FieldIndex(string strFieldName);

        int Index { get; }

        /// <summary>
        /// Moves the current row by index, or by matching one or more field values, and reports
        /// success.
        /// </summary>
        bool GoTo(int iIndex);
        bool GoTo(string strFieldName, string strFieldValue);
        bool GoTo(string[] strFieldNames, string[] strFieldValues);
        void Cancel();

        object Bookmark { get; set; }
        bool Dirty { get; set; }

        void Requery();

        event EventHandler OnScroll;
        event OnChangedEvent OnChanged;
        event OnBeforeInsertEvent OnBeforeInsert;
        event EventHandler OnAfterInsert;
        event OnNewRowEvent OnNewRow;
        event EventHandler OnAfterUpdate;
        event OnBeforeDeleteEvent OnBeforeDelete;
        event EventHandler OnAfterDelete;
        event EventHandler OnBeforeUpdate;
        event OnRowChangingEvent OnRowChanging;
        event EventHandler OnCancel;
    }
}
