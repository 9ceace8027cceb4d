/*
 * A composite input made of a text box and a search button. Text, CharacterCasing and
 * SelectionStart pass straight through to the inner box. Clicking the button or pressing F5 in the
 * box opens frmSearcher as a modal dialog, built from DbData, ReturnFieldName, InitialValue and
 * SearcherFields. These must therefore be set before a search starts. A chosen value replaces the
 * text, and the inner box's TextChanged then raises this control's OnTextChanged event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using Veltato.UI.Searcher.Forms;

namespace Veltato.UI.Searcher
{
    /// <summary>
    /// This class when instantiated will invoke a search form to return a searched for value,
    /// and will replace the text value with the selected value.
    /// </summary>
    public partial class SearcherTextBox : UserControl
    {
        public DataTable DbData { get; set; }
        public string ReturnFieldName { get; set; }
        public string InitialValue { get; set; }
        public List<SearcherField> SearcherFields { get; set; }

        public string ReturnValue { get; set; }

        public override string Text
        {
            get { return DataTextBox.Text; }
            set { DataTextBox.Text = value; }
        }

        public CharacterCasing CharacterCasing
        {
            get { return DataTextBox.CharacterCasing; }
            set { DataTextBox.CharacterCasing = value; }
        }

        public int SelectionStart
        {
            get { return DataTextBox.SelectionStart; }
            set { DataTextBox.SelectionStart = value; }
        }

        public event EventHandler OnTextChanged;

        public SearcherTextBox()
        {
            InitializeComponent();
        }

        private void SearcherButton_Click(object sender, EventArgs e)
        {
            this.InvokeSearcher();
        }

        /// <summary>
        /// F5 runs the search before the key is forwarded to this control's own KeyDown listeners,
        /// so they see the key after the text may already have been replaced.
        /// </summary>
        private void DataTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                this.InvokeSearcher();
            }
            this.OnKeyDown(e);
        }

        /// <summary>
        /// This method will open the Search form and update the Text value with the selected value.
        /// </summary>
        public void InvokeSearcher()
        {
            // The text changes only when the dialog closes with OK and gives a non-null value;
            // Cancel or a null value leaves it untouched.
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            using (frmSearcher searcherForm = new frmSearcher(DbData, this.ReturnFieldName, this.InitialValue, this.SearcherFields, "Veltato Business Solutions"))
            {
                DialogResult outcome = searcherForm.ShowDialog();

                if (outcome == DialogResult.OK)
                {
                    if (searcherForm.ReturnValue != null)
                    {
                        DataTextBox.Text = searcherForm.ReturnValue;
                    }
                }
            }
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Re-raises the inner box's change as OnTextChanged with this control as sender, so
        /// subscribers are told of typed edits and search results alike.
        /// </summary>
        private void DataTextBox_TextChanged(object sender, EventArgs e)
        {
            if (OnTextChanged != null)
            {
                OnTextChanged(this, new EventArgs());
            }
        }
    }
}
