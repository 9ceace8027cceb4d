using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Veltato.Sage300.Core;

namespace Veltato.Sage300.UI.DataGrid
{
    /// <summary>
    /// Read-only grid of the rows that belong to one key value (the lines of one order, say),
    /// with the columns of Fields; each kind of grid gives the bridge that builds its query.
    /// </summary>
    public class AccpacDataGrid : UserControl
    {
        protected DataGridView Grid;

        public List<AccpacDataGridField> Fields { get; } = new List<AccpacDataGridField>();

        public AccpacDataGrid()
        {
            Grid = new DataGridView();
            Grid.Dock = DockStyle.Fill;
            Grid.ReadOnly = true;
            Grid.AllowUserToAddRows = false;
            Grid.AllowUserToDeleteRows = false;
            Grid.RowHeadersVisible = false;
            Grid.Name = "Grid";
            Controls.Add(Grid);
        }

        /// <summary>
        /// Each kind of grid overrides this with its own bridge.
        /// </summary>
        internal virtual AccpacDataGridBridge GetNewBridge()
        {
            return null;
        }

        /// <summary>
        /// Shows the rows that belong to keyValue, read through connection, or through the
        /// current Sage 300 session's database when none is given.
        /// </summary>
        public void LoadData(object keyValue, IDbConnection connection = null)
        {
            AccpacDataGridBridge bridge = GetNewBridge();
            bridge.Fields.AddRange(Fields);
            Grid.DataSource = bridge.GetData(connection ?? Sage300Session.GetIDbConnection(false), keyValue);
        }
    }
}
