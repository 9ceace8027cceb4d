/*
 * A grid column whose cell template is a DataGridViewFinderCell, so its cells are finder cells.
 */
using System.Windows.Forms;

namespace Veltato.Sage300.UI.DataGridViews
{
    /// Simple finder DataGrid column type.
    public class DataGridViewFinderColumn : DataGridViewColumn
    {
        public DataGridViewFinderColumn()
            : base(new DataGridViewFinderCell())
        {
        }
    }
}
