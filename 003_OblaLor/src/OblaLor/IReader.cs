/*
 * Forward-only reader: Read advances to the next row, and the indexers return fields by position
 * or name.
 */
namespace OblaLor
{
    public interface IReader
    {
        bool Read();
        void Close();

        object this[int index] { get; }
        object this[string index] { get; }
    }
}
