/*
 * A grid text cell edited through a FinderEditingControl. The cell holds the finder settings:
 * view, display fields, return field and filter. Clone copies them so new cells made from a column
 * template keep them, and they are pushed into the editing control each time editing starts. F5 on
 * the cell starts editing and opens the finder at once.
 */
using System;
using System.Windows.Forms;

namespace Veltato.Sage300.UI.DataGridViews
{
    public class DataGridViewFinderCell : DataGridViewTextBoxCell
    {
        int[] displayFields;
        int returnField;
        string viewID;
        string filter;

        public int[] DisplayFields
        {
            get { return displayFields; }
            set { displayFields = value; }
        }
        public int ReturnField
        {
            get { return returnField; }
            set { returnField = value; }
        }
        public string ViewID
        {
            get { return viewID; }
            set { viewID = value; }
        }
        public string Filter
        {
            get { return filter; }
            set { filter = value; }
        }

        public override object Clone()
        {
            DataGridViewFinderCell c = base.Clone() as DataGridViewFinderCell;
            c.ViewID = this.ViewID;
            // Only the array reference is copied, so the clone and the original share one
            // DisplayFields array.
            c.DisplayFields = this.DisplayFields;
            c.ReturnField = this.ReturnField;
            c.Filter = this.Filter;
            return c;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // The cast depends on EditType, which makes the grid create a FinderEditingControl as
            // the editor.
            FinderEditingControl ctl = DataGridView.EditingControl as FinderEditingControl;
            ctl.ViewID = ViewID;
            ctl.DisplayFields = DisplayFields;
            ctl.ReturnField = ReturnField;
            ctl.Filter = Filter;

            ctl.Text = initialFormattedValue.ToString();
            // The editor's length limit follows the cell's MaxInputLength.
            ctl.MaxLength = this.MaxInputLength;
        }

        public override Type EditType
        {
            get { return typeof(FinderEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            return base.SetValue(rowIndex, value);
        }

        ///
        /// Check the keys the are being entered in the text box
        protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
        {
            if (e.KeyCode == Keys.F5)
            {
                // Passing false starts editing without selecting the existing text.
                DataGridView.BeginEdit(false);
                FinderEditingControl c = DataGridView.EditingControl as FinderEditingControl;
                // EditingControl can be null when editing did not begin, so the finder opens only
                // if an editor exists.
                if (c != null) c.InvokeFinder();
            }
            else
            {
                base.OnKeyDown(e, rowIndex);
            }
        }
    }
}
