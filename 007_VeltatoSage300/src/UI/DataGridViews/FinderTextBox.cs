/*
 * A user control made of a text box and a search button that opens an Accpac view finder. F5 in
 * the box or a button click runs InvokeFinder. It seeds the finder with the box text, the filter
 * and the field lists. On a selection it writes the chosen value back into the box and raises
 * Findered. Text, MaxLength, CharacterCasing and SelectionStart pass straight through to the inner
 * text box. Its TextChanged and Leave events are re-raised as FinderTextBoxChanged and
 * FinderTextBoxLeft, with the inner box as sender.
 */
using Veltato.Sage300.Core;
using System;
using System.Windows.Forms;

namespace Veltato.Sage300.UI.DataGridViews
{
    public partial class FinderTextBox : UserControl
    {
        public event EventHandler FinderTextBoxChanged;
        public event EventHandler FinderTextBoxLeft;
        public event EventHandler Findered;

        string viewID;
        public string ViewID
        {
            get { return viewID; }
            set { viewID = value; }
        }

        int[] displayFields;
        public int[] DisplayFields
        {
            get { return displayFields; }
            set { displayFields = value; }
        }

        int returnField;
        public int ReturnField
        {
            get { return returnField; }
            set { returnField = value; }
        }
        /// <summary>
        /// When set, this takes precedence over ReturnField and the finder returns several values.
        /// </summary>
        public int[] ReturnFields { get; set; }

        public override string Text
        {
            get { return DataTextBox.Text; }
            set { DataTextBox.Text = value; }
        }
        /// <summary>
        /// This is assigned only on the ReturnFields path, so otherwise it keeps any earlier
        /// result.
        /// </summary>
        public object ReturnValues { get; private set; }

        public System.Windows.Forms.CharacterCasing CharacterCasing
        {
            get { return DataTextBox.CharacterCasing; }
            set { DataTextBox.CharacterCasing = value; }
        }

        #region Filter

        public int MaxLength
        {
            get { return DataTextBox.MaxLength; }
            set { DataTextBox.MaxLength = value; }
        }
        public string Filter { get; set; }

        #endregion

        public int SelectionStart
        {
            get { return this.DataTextBox.SelectionStart; }
            set { this.DataTextBox.SelectionStart = value; }
        }

        public FinderTextBox()
        {
            InitializeComponent();
            DataTextBox.TextChanged += DataTextBox_TextChanged;
            DataTextBox.Leave += DataTextBox_Leave;
        }

        private void DataTextBox_Leave(object sender, EventArgs e)
        {
            if (this.FinderTextBoxLeft != null)
            {
                this.FinderTextBoxLeft(sender, e);
            }
        }

        private void DataTextBox_TextChanged(object sender, EventArgs e)
        {
            if (FinderTextBoxChanged != null)
            {
                FinderTextBoxChanged(sender, e);
            }
        }

        private void FinderButton_Click(object sender, EventArgs e)
        {
            this.InvokeFinder();
        }

        private void DataTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                this.InvokeFinder();
            }
            // The key is forwarded to this control's own KeyDown after the finder closes, so
            // subscribers also see F5.
            this.OnKeyDown(e);
        }

        public void InvokeFinder()
        {
            this.Cursor = Cursors.WaitCursor;

            AccpacFinder.ViewFinder viewFinder = new AccpacFinder.ViewFinder();
            viewFinder.Session = Sage300Session.GetSession();
            viewFinder.ViewID = this.ViewID;
            viewFinder.DisplayFieldIDs = this.displayFields;
            // With ReturnFields null and ReturnField 3, the finder is asked for fields {3}.
            if (this.ReturnFields != null)
                viewFinder.ReturnFieldIDs = this.ReturnFields;
            else
                viewFinder.ReturnFieldIDs = new int[] { this.ReturnField };

            viewFinder.InitKeyType = AccpacFinder.tagInitKeyType.KEY_VALUE_AS_INIT_KEY;

            // The current box text is passed as the initial key value.
            viewFinder.InitKeyValue = this.DataTextBox.Text;
            viewFinder.Filter = this.Filter;
            // A false result leaves the text unchanged and raises no Findered.
            if (viewFinder.Finder())
            {
                if (this.ReturnFields != null)
                {
                    this.ReturnValues = viewFinder.ReturnFieldValues;
                    // The first returned value fills the box. If it is not a string, the cast
                    // gives null, and the text box shows empty text.
                    this.DataTextBox.Text = viewFinder.ReturnFieldValues[0] as string;
                }
                else
                    this.DataTextBox.Text = viewFinder.ReturnFieldValues as string;

                // Findered is raised with this control as sender, unlike the two re-raised text
                // box events.
                this.Findered?.Invoke(this, new EventArgs());
            }
            this.Cursor = Cursors.Default;
        }
    }
}
