using System;
using System.Windows.Forms;

namespace Veltato.UI.Searcher.Forms
{
    public class SearcherEditingControl : SearcherTextBox, IDataGridViewEditingControl
    {
        private int rowIndex;
        private DataGridView parentGridView; // holds the grid that hosts the cell being edited.
        private bool valueChanged; // Indicates whether the value of the cell's editing control has changed.
        private string tempKey;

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
            return !dataGridViewWantsInputKey;
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            if (!string.IsNullOrEmpty(this.tempKey))
            {
                string currentCell;
                //make sure the previous cell's value is not sitting in the textbox
                if (parentGridView.CurrentCell.Value == null)
                {
                    currentCell = string.Empty;
                }
                else
                {
                    currentCell = parentGridView.CurrentCell.Value.ToString().Trim();
                }

                if (!this.Text.Equals(currentCell.Trim()))
                {
                    //reset the grid value
                    if (parentGridView.CurrentCell.Value != null)
                    {
                        this.Text = parentGridView.CurrentCell.Value.ToString().Trim();
                    }
                }

                //set the control to the pressed key only
                this.Text = this.tempKey;
                this.tempKey = string.Empty;

                //move the curser to the end of the string
                if (this.Text.Length == 1)
                {
                    this.SelectionStart = 1;
                }
            }

            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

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
            this.tempKey = e.KeyChar.ToString();
            base.OnKeyPress(e);
        }
    }
}
