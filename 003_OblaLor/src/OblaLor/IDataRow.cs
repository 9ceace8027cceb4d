/*
 * Row contract: field access by position or name, saving, the underlying DataRow and its change
 * state.
 */
using System.Data;

namespace OblaLor
{
    public interface IDataRow
    {
        object this[int index] { get; set; }
        object this[string index] { get; set; }

        int FieldCount();
        bool Update();
        DataRow Row();

        DataRowState State { get; }
    }
}
