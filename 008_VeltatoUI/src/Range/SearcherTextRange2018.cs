/*
 * A WinForms From/To text range control whose finder buttons open a modal frmSearcher over the
 * host's DataTable and write the chosen value into the matching box. The host must set DbData,
 * ReturnFieldName and SearcherFields before a finder is used. The host can also set
 * CurrentlyLoading while that data is still being prepared. Each finder click first calls
 * CheckCurrentlyLoading, which blocks with a wait cursor while pumping UI messages until the flag
 * clears or the user gives up. Only then does it open the dialog. The Load handler adds "Finder"
 * tooltips, and SetMaxLength limits both boxes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Veltato.UI.Searcher;
using Veltato.UI.Searcher.Forms;

namespace Veltato.UI.Range
{
    public partial class SearcherTextRange2018 : UserControl
    {
        public SearcherTextRange2018()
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
        /// The getter reads only FromTextBox, while the setter keeps both boxes on the same casing.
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
            // Toggling the label changes the width available to the boxes, so the layout is
            // recomputed immediately.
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
        /// Passed unchanged to frmSearcher in GetValue, together with the text of the box whose
        /// finder was clicked.
        /// </summary>
        public string ReturnFieldName { get; set; }
        public List<SearcherField> SearcherFields { get; set; }

        /// <summary>
        /// The To limit comes first in the argument list, the reverse of the on-screen order.
        /// </summary>
        public void SetMaxLength(int toMaxLength, int fromMaxLength)
        {
            this.ToTextBox.MaxLength = toMaxLength;
            this.FromTextBox.MaxLength = fromMaxLength;
        }


        /// <summary>
        /// Each box gets half of what remains after the fixed controls and six margins. With
        /// designer sizes, 406 - (30+24+75+20+24+18) = 215, so each box is 107. The controls are
        /// then placed in sequence: FromTextBox at 33, FromSearcher at 143, CopyButton at 170,
        /// ToLabel at 248, ToTextBox at 271 and ToSearcher at 381.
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

        /// <summary>
        /// Read only by CheckCurrentlyLoading. While it is true, a finder click waits before
        /// opening the searcher.
        /// </summary>
        public bool CurrentlyLoading { get; set; }

        private void FromSearcher_Click(object sender, EventArgs e)
        {
            // Runs before the dialog opens. If the user cancels the wait, GetValue still opens the
            // searcher with whatever DbData holds at that moment.
            CheckCurrentlyLoading();
            String availableValue = this.GetValue(this.FromTextBox.Text);
            if (!String.IsNullOrEmpty(availableValue))
            {
                this.FromTextBox.Text = availableValue;
            }
        }

        private void ToSearcher_Click(object sender, EventArgs e)
        {
            CheckCurrentlyLoading();
            String availableValue = this.GetValue(this.ToTextBox.Text);
            if (!String.IsNullOrEmpty(availableValue))
            {
                this.ToTextBox.Text = availableValue;
            }
        }

        /// <summary>
        /// Returns at once when CurrentlyLoading is false. Otherwise it loops until the flag is
        /// seen false after a sleep, or until the user presses Cancel on the prompt.
        /// </summary>
        private void CheckCurrentlyLoading()
        {
            try
            {
                if (CurrentlyLoading)
                {
                    Cursor.Current = Cursors.WaitCursor;
                    int time = 0;
                    bool continueLoop = true;
                    // Pending UI messages are processed after each sleep, so work marshalled to the
                    // UI thread can clear CurrentlyLoading while this loop runs. The first prompt
                    // comes after 22 sleeps, about 11 s. After each OK the prompt comes back every
                    // 500 ms.
                    while (continueLoop)
                    {
                        System.Threading.Thread.Sleep(500);
                        Application.DoEvents();

                        // In the first 21 passes the flag is only checked, with no prompt. After
                        // that, each pass with the flag still set asks the user whether to keep
                        // waiting.
                        if (CurrentlyLoading && time > 20)
                        {
                            DialogResult result = MessageBox.Show("Searcher Finder is still loading. Continue to wait?", "Confirmation", MessageBoxButtons.OKCancel);
                            if (result == DialogResult.Cancel)
                            {
                                continueLoop = false;
                            }
                        }
                        else if (!CurrentlyLoading)
                        {
                            continueLoop = false;
                        }

                        time++;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception raised during the wait, including from handlers run by DoEvents,
                // is shown to the user instead of propagating to the click handler.
                MessageBox.Show($"Error: {ex.Message}");
            }
            finally
            {
                // Restores the cursor whether the wait ended normally, was cancelled or failed.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Gives the dialog's ReturnValue only on OK with a non-null value. Any other outcome
        /// returns an empty string, which the callers treat as "leave the box unchanged".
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
                // An empty From sets To back to LastValue, the same text the designer assigns to
                // ToTextBox.
                ToTextBox.Text = Constants.LastValue;
            }
            else
            {
                ToTextBox.Text = FromTextBox.Text;
            }

        }

        private void CopyButton_KeyDown(object sender, KeyEventArgs e)
        {
            // On Tab, focus moves to ToTextBox with its text selected, so the next typing
            // overwrites it.
            if (e.KeyCode.Equals(Keys.Tab))
            {
                this.ToTextBox.Focus();
                this.ToTextBox.SelectAll();
            }
        }

        private void SearcherTextRange2018_Load(object sender, EventArgs e)
        {
            // A new ToolTip is created each time Load fires, and both finder buttons get the same
            // text.
            ToolTip toolTip = new ToolTip();
            toolTip.SetToolTip(this.FromSearcher, "Finder");
            toolTip.SetToolTip(this.ToSearcher, "Finder");
        }

        internal class Constants
        {
            internal const String LastValue = "ZZZZZZZZZ";
        }
    }
}
