/*
 * A DataGridView with keyboard row editing. Insert adds a blank row below the current one, but
 * only when KeyColumn names a column whose cell in the current row holds a non-empty string, then
 * moves to that column in the new row. Delete removes the current row unless it is the grid's
 * new-row placeholder. Insert also works while a cell is being edited: the editing control's
 * KeyDown commits the typed text first, then inserts the row.
 */
using System.Windows.Forms;

namespace Veltato.Sage300.DataGridViews
{
    public class Sage300DataGridView : DataGridView
    {
        public Sage300DataGridView()
        {
            InitializeComponent();
        }

        public string KeyColumn { get; set; }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
            {
                CreateNewRow();
            }
            else if (e.KeyCode == Keys.Delete)
            {
                DataGridViewRow currentRow = GetCurrentRow();
                if (currentRow != null && !currentRow.IsNewRow)
                {
                    Rows.Remove(currentRow);
                }
            }
            // The base handler runs after the custom Insert and Delete handling.
            base.OnKeyDown(e);
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            e.Control.KeyDown += new KeyEventHandler(Control_KeyDown);            
            base.OnEditingControlShowing(e);
        }

        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Insert)
            {
                if (EditingControl != null)
                {
                    // Copies the editor's text into the cell so the key check in CreateNewRow sees
                    // what was just typed.
                    this.CurrentCell.Value = EditingControl.Text;
                }
                CreateNewRow();
            }
        }

        /// <summary>
        /// Falls back to the row of CurrentCell when CurrentRow is null, and returns null when
        /// neither is set.
        /// </summary>
        private DataGridViewRow GetCurrentRow()
        {
            if (CurrentRow != null)
            {
                return CurrentRow;
            }
            else
            {
                if (CurrentCell != null)
                {
                    return Rows[CurrentCell.RowIndex];
                }
            }
            return null;
        }

        private void CreateNewRow()
        {
            if (!string.IsNullOrEmpty(KeyColumn))
            {
                DataGridViewRow row = GetCurrentRow();
                if (row != null)
                {
                    // A value that is not a string becomes null through "as", so no row is
                    // inserted.
                    string key = row.Cells[KeyColumn].Value as string;
                    if (!string.IsNullOrEmpty(key))
                    {
                        if (IsCurrentCellInEditMode)
                        {
                            // Ends the edit so it is committed before rows shift and the current
                            // cell moves.
                            EndEdit();
                        }
                        // For example, if the current row has index 3, one row is inserted at 4.
                        // The current row keeps index 3, so focus moves to the KeyColumn cell of
                        // row 4.
                        Rows.Insert(row.Index + 1, 1);
                        CurrentCell = this[KeyColumn, row.Index + 1];
                    }
                }
            }
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // Sage300DataGridView
            // 
            this.AllowUserToResizeRows = false;
            this.RowHeadersVisible = false;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
