/*
 * A WinForms control for entering a From/To text range, with a finder button beside each box that
 * opens a modal frmSearcher dialog over the DataTable the host supplies. The host must set DbData,
 * ReturnFieldName and SearcherFields before either finder is clicked, because GetValue passes them
 * straight to the dialog. A value chosen in the dialog replaces the text in the box whose button
 * was clicked. The copy button fills To from From. A Resize handler lays the seven child controls
 * out in one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Veltato.UI.Searcher;
using Veltato.UI.Searcher.Forms;

namespace Veltato.UI.Range
{
    public partial class SearcherTextRange : UserControl
    {
        public SearcherTextRange()
        {
            this.InitializeComponent();
        }

        public String FromValue
        {
            get { return this.FromTextBox.Text; }
            set { this.FromTextBox.Text = value; }
        }

        public String ToValue
        {
            get { return this.ToTextBox.Text; }
            set { this.ToTextBox.Text = value; }
        }

        /// <summary>
        /// The getter reports only FromTextBox, while the setter applies the same casing to both
        /// boxes so they stay in step.
        /// </summary>
        public CharacterCasing CharacterCasing
        {
            get { return this.FromTextBox.CharacterCasing; }
            set {
                FromTextBox.CharacterCasing = value;
                ToTextBox.CharacterCasing = value;
            }
        }

        public Boolean ShowFromLabel
        {
            get { return this.FromLabel.Visible; }
            // Hiding or showing the label changes the space left for the text boxes, so the row
            // layout is recomputed right away.
            set
            {
                FromLabel.Visible = value;
                Sage300TextRange_Resize(this, new EventArgs());
            }
        }
        // THESE HAVE TO BE SET ****************************************************
        // THE COLUMN THAT HAS THE RECORD INDENTIFIER()
        // because the values are usually name other than the description

        public DataTable DbData { get; set; }
        /// <summary>
        /// Both are handed to frmSearcher unchanged in GetValue, along with the current text of the
        /// box whose finder was clicked.
        /// </summary>
        public string ReturnFieldName { get; set; }
        public List<SearcherField> SearcherFields { get; set; }

        /// <summary>
        /// Both boxes share the width left after the fixed-width controls and six right margins.
        /// With the designer sizes: 406 - (30 + 24 + 75 + 20 + 24 + 3*6) = 215, so each box is 107
        /// wide, and integer division drops the odd pixel. The remaining controls are then chained
        /// left to right, each one margin after the previous right edge, so ToSearcher ends at 381
        /// + 24 = 405.
        /// </summary>
        private void Sage300TextRange_Resize(object sender, EventArgs e)
        {
            int marginWidth = this.FromLabel.Margin.Right;
            int fromLabelWidth = this.FromLabel.Visible ? this.FromLabel.Width : 0;
            int textBoxWidth = this.Width - (fromLabelWidth + this.FromSearcher.Width + this.CopyButton.Width + this.ToLabel.Width + this.ToSearcher.Width + (marginWidth * 6));

            this.FromTextBox.Width = textBoxWidth / 2;
            this.ToTextBox.Width = textBoxWidth / 2;

            this.FromLabel.Left = 0;

            if (this.FromLabel.Visible)
            {
                this.FromTextBox.Left = this.FromLabel.Width + marginWidth;
            }
            else
            {
                this.FromTextBox.Left = 0;
            }

            this.FromSearcher.Left = this.FromTextBox.Left + this.FromTextBox.Width + marginWidth;
            this.CopyButton.Left = this.FromSearcher.Left + this.FromSearcher.Width + marginWidth;
            this.ToLabel.Left = this.CopyButton.Left + this.CopyButton.Width + marginWidth;
            this.ToTextBox.Left = this.ToLabel.Left + this.ToLabel.Width + marginWidth;
            this.ToSearcher.Left = this.ToTextBox.Left + this.ToTextBox.Width + marginWidth;
        }

        private void FromSearcher_Click(object sender, EventArgs e)
        {
            // An empty result means the dialog was cancelled or returned nothing, so the current
            // text is kept.
            String availableValue = this.GetValue(this.FromTextBox.Text);
            if (!String.IsNullOrEmpty(availableValue))
            {
                this.FromTextBox.Text = availableValue;
            }
        }

        private void ToSearcher_Click(object sender, EventArgs e)
        {
            String availableValue = this.GetValue(this.ToTextBox.Text);
            if (!String.IsNullOrEmpty(availableValue))
            {
                this.ToTextBox.Text = availableValue;
            }
        }

        /// <summary>
        /// Returns the dialog's ReturnValue only when the dialog closes with OK and the value is
        /// non-null. Every other outcome gives an empty string.
        /// </summary>
        private string GetValue(String initValue)
        {
            String retVal = String.Empty;

            using (frmSearcher f = new frmSearcher(this.DbData, this.ReturnFieldName, initValue, SearcherFields, "Veltato Business Solutions"))
            {
                DialogResult result = f.ShowDialog();
                if (result == DialogResult.OK)
                    if (f.ReturnValue != null)
                    {
                        retVal = f.ReturnValue;
                    }
            }
            if (retVal != String.Empty)
            {
                return retVal;
            }

            return "";
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(FromTextBox.Text))
            {
                // An empty From resets To to LastValue, the same text the designer puts in
                // ToTextBox at start.
                ToTextBox.Text = Constants.LastValue;
            }
            else
            {
                ToTextBox.Text = FromTextBox.Text;
            }

        }

        private void CopyButton_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab moves focus to ToTextBox and selects its text, so the next typing replaces it.
            if (e.KeyCode.Equals(Keys.Tab))
            {
                this.ToTextBox.Focus();
                this.ToTextBox.SelectAll();
            }
        }

        internal class Constants
        {
            internal const String LastValue = "ZZZZZZZZZ";
        }
    }
}
