using System.Windows.Forms;

namespace Veltato.UI.Searcher.Forms
{
    /// <summary>
    /// this column will allow users to invoke a search and select a row to return to a value
    /// to the grid cell, which the value will be stored as an integer.
    /// </summary>
    public class DataGridViewSearcherColumn : DataGridViewColumn
    {
        /// <summary>
        /// The searcher cell is the template the grid clones for every row of this column.
        /// </summary>
        public DataGridViewSearcherColumn()
            : base(new DataGridViewSearcherCell())
        {
        }
    }
}
