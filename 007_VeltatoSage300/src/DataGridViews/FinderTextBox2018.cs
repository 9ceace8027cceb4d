/*
 * A composite text box with a finder button, bound to a Sage 300 view. Pressing F5 in the text box
 * or clicking the button runs InvokeFinder, which opens a ViewFinder on the current
 * Sage300Session, seeded with the typed text and the configured view, fields and filter. If the
 * user picks a record, the text box shows the returned value and Findered is raised. The inner
 * TextBox's change, key and leave events are passed on through this control's own events.
 */
using Veltato.Sage300.Core;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Veltato.Sage300.DataGridViews
{
    public class FinderTextBox2018 : UserControl
    {
        protected Button FinderButton;
        private TextBox DataTextBox;

        public String ViewID { get; set; }
        public int[] DisplayFields { get; set; }
        public int ReturnField { get; set; }
        /// <summary>
        /// When set, takes precedence over ReturnField in InvokeFinder and makes the full result
        /// available through ReturnValues.
        /// </summary>
        public int[] ReturnFields { get; set; }
        public override string Text
        {
            get
            {
                return DataTextBox.Text;
            }
            set
            {
                DataTextBox.Text = value;
            }
        }
        /// <summary>
        /// Only assigned when ReturnFields is set, so in single-field mode it keeps whatever it
        /// last held.
        /// </summary>
        public object ReturnValues { get; private set; }
        public CharacterCasing CharacterCasing
        {
            get
            {
                return DataTextBox.CharacterCasing;
            }
            set
            {
                DataTextBox.CharacterCasing = value;
            }
        }
        public int MaxLength
        {
            get
            {
                return DataTextBox.MaxLength;
            }
            set
            {
                DataTextBox.MaxLength = value;
            }
        }
        public string Filter { get; set; }
        public int SelectionStart
        {
            get
            {
                return DataTextBox.SelectionStart;
            }
            set
            {
                DataTextBox.SelectionStart = value;
            }
        }
        public event EventHandler FinderTextBoxChanged;
        public event EventHandler Findered;
        public event EventHandler FinderTextBoxLeave;

        public FinderTextBox2018() : base()
        {
            InitializeComponent();
        }

        private void FinderButton_Click(object sender, EventArgs e)
        {
            InvokeFinder();
        }

        private void DataTextBox_TextChanged(object sender, EventArgs e)
        {
            // Passes the inner TextBox as sender, unlike FinderTextBoxLeave, which passes this
            // control.
            FinderTextBoxChanged?.Invoke(sender, e);
        }

        private void DataTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                InvokeFinder();
            }
            // Re-raises every key, F5 included, to this control's KeyDown subscribers after the
            // finder has closed.
            OnKeyDown(e);
        }

        public void InvokeFinder()
        {
            Cursor = Cursors.WaitCursor;
            AccpacFinder.ViewFinder finder = new AccpacFinder.ViewFinder();
            finder.Session = Sage300Session.GetSession();
            finder.ViewID = ViewID;
            finder.DisplayFieldIDs = DisplayFields;
            if (ReturnFields != null)
            {
                finder.ReturnFieldIDs = ReturnFields;
            }
            else
            {
                finder.ReturnFieldIDs = new int[] { ReturnField };
            }
            finder.InitKeyType = AccpacFinder.tagInitKeyType.KEY_VALUE_AS_INIT_KEY;
            // The current text is used as the starting key, so the finder opens positioned near
            // what was typed.
            finder.InitKeyValue = DataTextBox.Text;
            finder.Filter = Filter;
            // Finder() returns false when nothing is chosen, which leaves the text and
            // ReturnValues untouched.
            if (finder.Finder())
            {
                if (ReturnFields != null)
                {
                    ReturnValues = finder.ReturnFieldValues;
                    // With several return fields, the first one in ReturnFields order is the value
                    // shown in the box.
                    DataTextBox.Text = Convert.ToString(finder.ReturnFieldValues[0]);
                }
                else
                {
                    // In single-field mode, ReturnFieldValues is converted directly to text rather
                    // than indexed.
                    DataTextBox.Text = Convert.ToString(finder.ReturnFieldValues);
                }
                // Raised after the text is set, so handlers already see the chosen value, and
                // FinderTextBoxChanged has fired first if the text changed.
                Findered?.Invoke(this, new EventArgs());
            }
            Cursor = Cursors.Default;
        }

        private void DataTextBox_Leave(object sender, EventArgs e)
        {
            FinderTextBoxLeave?.Invoke(this, new EventArgs());
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.DataTextBox = new System.Windows.Forms.TextBox();
            this.FinderButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // DataTextBox
            // 
            this.DataTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.DataTextBox.Location = new System.Drawing.Point(0, 0);
            this.DataTextBox.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.DataTextBox.Name = "DataTextBox";
            this.DataTextBox.Size = new System.Drawing.Size(144, 20);
            this.DataTextBox.TabIndex = 2;
            this.DataTextBox.TextChanged += new System.EventHandler(this.DataTextBox_TextChanged);
            this.DataTextBox.Leave += new System.EventHandler(this.DataTextBox_Leave);
            this.DataTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DataTextBox_KeyDown);
            // 
            // FinderButton
            // 
            this.FinderButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.FinderButton.BackgroundImage = global::Veltato.Sage300.Properties.Resources.finder2018;
            this.FinderButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.FinderButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.FinderButton.Location = new System.Drawing.Point(147, 0);
            this.FinderButton.Margin = new System.Windows.Forms.Padding(0);
            this.FinderButton.Name = "FinderButton";
            this.FinderButton.Size = new System.Drawing.Size(22, 20);
            this.FinderButton.TabIndex = 3;
            this.FinderButton.UseVisualStyleBackColor = true;
            this.FinderButton.Click += new System.EventHandler(this.FinderButton_Click);
            // 
            // FinderTextBox2018
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FinderButton);
            this.Controls.Add(this.DataTextBox);
            this.Name = "FinderTextBox2018";
            this.Size = new System.Drawing.Size(169, 20);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
