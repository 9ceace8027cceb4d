/*
 * Declares a callback that reports a row count together with its sender.
 */
namespace DorleBex
{
    public delegate void NumRowsChanged(object sender, long NumRows);
}
