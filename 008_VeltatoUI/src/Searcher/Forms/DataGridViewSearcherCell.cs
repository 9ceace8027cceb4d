/*
 * A grid cell whose editing is done by SearcherEditingControl. It holds a search data table, a
 * return field name, an initial value and a field list. Each time editing begins, it copies them
 * into the grid's editing control. F5 on the cell enters edit mode and opens the search at once.
 * Clone carries these settings over because the grid creates cells by cloning a template cell; a
 * clone without them would start the search with no data or fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

namespace Veltato.UI.Searcher.Forms
{
    public class DataGridViewSearcherCell : DataGridViewTextBoxCell
    {
        public string returnFieldName;
        private DataTable dbData;
        private string initialValue;

        public DataTable DbData
        {
            get { return dbData; }
            set { dbData = value; }
        }

        public string ReturnFieldName
        {
            get { return returnFieldName; }
            set { returnFieldName = value; }
        }

        public string InitialValue
        {
            get { return initialValue; }
            set { initialValue = value; }
        }

        private List<SearcherField> searcherFields { get; set; }

        public List<SearcherField> SearcherFields
        {
            get { return searcherFields; }
            set { searcherFields = value; }
        }

        public string ReturnValue { get; set; }

        public override object Clone()
        {
            // Table and list are assigned by reference, so every cell cloned from one template
            // shares the same DataTable and SearcherFields list.
            DataGridViewSearcherCell cell = (DataGridViewSearcherCell)base.Clone();
            cell.DbData = this.DbData;
            cell.ReturnFieldName = this.ReturnFieldName;
            cell.InitialValue = this.InitialValue;
            cell.SearcherFields = this.SearcherFields;
            return cell;
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // The cast assumes the grid's current editing control is the type returned by
            // EditType. initialFormattedValue is converted with ToString, so it must not be null.
            SearcherEditingControl searchEditingControl = (SearcherEditingControl)DataGridView.EditingControl;
            searchEditingControl.DbData = this.DbData;
            searchEditingControl.ReturnFieldName = this.ReturnFieldName;
            searchEditingControl.InitialValue = this.InitialValue;
            searchEditingControl.SearcherFields = this.SearcherFields;
            searchEditingControl.Text = initialFormattedValue.ToString();
        }

        public override Type EditType
        {
            get { return typeof(SearcherEditingControl); }
        }

        public override Type ValueType
        {
            get { return typeof(string); }
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            return base.SetValue(rowIndex, value);
        }

        protected override void OnKeyDown(KeyEventArgs e, int rowIndex)
        {
            if (e.KeyCode == Keys.F5)
            {
                // Editing is started first so an editing control exists. The as-cast means nothing
                // is searched if the grid ends up with some other control.
                DataGridView.BeginEdit(false);
                SearcherEditingControl editor = DataGridView.EditingControl as SearcherEditingControl;
                if (editor != null) editor.InvokeSearcher();
            }
            else
            {
                base.OnKeyDown(e, rowIndex);
            }
        }
    }
}
