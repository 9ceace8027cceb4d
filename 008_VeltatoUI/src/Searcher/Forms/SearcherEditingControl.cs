using System;
using System.Windows.Forms;

namespace Veltato.UI.Searcher.Forms
{
    /// <summary>
    /// Lets a SearcherTextBox edit a DataGridView cell. The grid drives it through
    /// IDataGridViewEditingControl.
    /// </summary>
    public class SearcherEditingControl : SearcherTextBox, IDataGridViewEditingControl
    {
        private int rowIndex;
        private DataGridView parentGridView; // holds the grid that hosts the cell being edited.
        private bool valueChanged; // Indicates whether the value of the cell's editing control has changed.

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public DataGridView EditingControlDataGridView
        {
            get { return parentGridView; }
            set { parentGridView = value; }
        }

        public object EditingControlFormattedValue
        {
            get { return Text; }
            set
            {
                if (value is string)
                    Text = (string)value;
            }
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex; }
            set { rowIndex = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged; }
            set { valueChanged = value; }
        }

        /// <summary>
        /// Tab and Return first commit the edit through OnLeave, then leave the key to the grid
        /// when the grid wants it, so it can move to the next cell. Left, Right, Home and End stay
        /// here to move the caret inside the text. F5 stays here so it opens the search.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Tab:
                case Keys.Return:
                    OnLeave(new EventArgs());
                    return !dataGridViewWantsInputKey;
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.F5:
                    return true;
            }
            // Any other key goes to the control unless the grid claims it.
            return !dataGridViewWantsInputKey;
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        /// <summary>
        /// parentGridView must already have been set by the grid before focus arrives.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            //sets the control value to the same as what is seen in the grid
            //when the control is first activated
            if (parentGridView.CurrentCell.Value != null)
            {
                this.Text = parentGridView.CurrentCell.Value.ToString().Trim();
            }
            base.OnEnter(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.SearcherButton.TabStop = false;        // don't allow tab stops on the search button
            base.OnLoad(e);
        }

        /// <summary>
        /// Leaving always marks the cell dirty and commits, so the control's text is written back
        /// to the cell even when it was not changed.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            valueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
            this.parentGridView.CommitEdit(DataGridViewDataErrorContexts.LeaveControl);
            base.OnLeave(e);
        }

        //capture what key was pressed and place in temp
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            //only the key that starts editing reaches this control, as the grid sends it here and not
            //to the inner text box; it replaces the text, and later keys go to the text box
            if (!char.IsControl(e.KeyChar))
            {
                this.Text = e.KeyChar.ToString();
                // The caret goes after the typed character so the following keys append to it.
                this.SelectionStart = 1;
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }
    }
}
