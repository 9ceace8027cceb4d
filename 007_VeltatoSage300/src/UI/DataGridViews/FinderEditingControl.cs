using System;
using System.Windows.Forms;

namespace Veltato.Sage300.UI.DataGridViews
{
    /// <summary>
    /// Editing control the grid hosts for DataGridViewFinderCell. It is a FinderTextBox, so editing
    /// a cell also offers the finder button and F5.
    /// </summary>
    public class FinderEditingControl : FinderTextBox, IDataGridViewEditingControl
    {
        int rowIndex;
        DataGridView parentGridView;
        bool valueChanged;

        #region Methods

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        #endregion

        #region Properties

        public DataGridView EditingControlDataGridView
        {
            get
            {
                return parentGridView;
            }
            set
            {
                parentGridView = value;
            }
        }

        ///
        /// Sets the  object that contains the value to be edited.
        public object EditingControlFormattedValue
        {
            get
            {
                return this.Text;
            }
            set
            {
                if (value is String)
                    this.Text = (String)value;
            }
        }

        /// Sets the index of the row containing the cell being edited.
        public int EditingControlRowIndex
        {
            get
            {
                return rowIndex;
            }
            set
            {
                rowIndex = value;
            }
        }

        ///
        /// Signals that there is a change going on the this control.
        public bool EditingControlValueChanged
        {
            get
            {
                return valueChanged;
            }
            set
            {
                valueChanged = value;
            }
        }

        ///
        /// Selects which keys will be forwarded to the datagrid.
        /// Note: Currently handles the home, end, left, right and F5 keys.
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Modifier bits are masked off, so Shift+Left or Ctrl+F5 match the same cases as the
            // plain key.
            Keys key = keyData & Keys.KeyCode;
            switch (key)
            {
                // These keys stay with the control: caret movement stays inside the text, and F5
                // reaches the finder instead of moving to another cell.
                case Keys.Home:
                case Keys.End:
                case Keys.Left:
                case Keys.Right:
                case Keys.F5:                    
                    return true;
                case Keys.Tab:
                case Keys.Return:                    
                    // Tab and Return commit the value first. The key then goes to the grid
                    // whenever the grid wants it.
                    OnLeave(new EventArgs());                    
                    return !dataGridViewWantsInputKey;
                default:                    
                    return !dataGridViewWantsInputKey;
            }
        }
        ///
        /// Gets the  to use for the editing panel (the small window that sits next to the cell currently being edited). 
        /// Note: Currently always uses the same cursor for the edit panel.
        public Cursor EditingPanelCursor
        {
            get
            {
                return this.Cursor;
            }
        }

        ///
        /// Gets the formatted value of the cell.

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        ///
        /// Prepares the editing control for editing.
        /// Note: Currently does nothing, because we want to be able to use F5 and not have the text highlighted.
        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        ///
        /// Gets a boolean indicating whether the editing control needs to be repositioned when its  changes.
        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region EventHandlers

        /// <summary>
        /// The text is loaded from the current cell with surrounding spaces trimmed. A null cell
        /// leaves the text as it was.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            if (this.parentGridView.CurrentCell.Value != null)
            {
                this.Text = this.parentGridView.CurrentCell.Value.ToString().Trim();
            }
            base.OnEnter(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            // The button is kept out of the tab order, so Tab leaves the cell instead of stopping
            // on the button.
            this.FinderButton.TabStop = false;
            base.OnLoad(e);
        }

        /// <summary>
        /// Every leave marks the cell dirty and commits, even when the text is unchanged, so the
        /// grid always reads the value back. Tab and Return also call this before the grid handles
        /// the key, so it can run twice.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            valueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            parentGridView.CommitEdit(DataGridViewDataErrorContexts.LeaveControl);
            base.OnLeave(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Only the key that starts editing reaches this control, as the grid sends it here and
            // not to the inner text box. It replaces the text, and later keys go to the text box.
            if (!Char.IsControl(e.KeyChar))
            {
                this.Text = e.KeyChar.ToString();
                this.SelectionStart = 1;
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
        #endregion
    }
}
