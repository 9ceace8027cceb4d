namespace Veltato.Sage300.Range
{
    using System;
    using System.Windows.Forms;

    public class Sage300TextRange : UserControl
    {
        private TextBox FromTextBox;
        private Button FromFinder;
        private Button ToFinder;
        private Button CopyButton;
        private TextBox ToTextBox;
        private Label FromLabel;
        private Label ToLabel;

        private System.ComponentModel.IContainer components = null;

        public Sage300TextRange()
        {
            this.InitializeComponent();
        }

        public string FromValue { get { return FromTextBox.Text; } set { FromTextBox.Text = value; } }
        public string ToValue { get { return ToTextBox.Text; } set { ToTextBox.Text = value; } }

        public CharacterCasing CharacterCasing
        {
            get
            {
                return FromTextBox.CharacterCasing;
            }
            set
            {
                FromTextBox.CharacterCasing = value;
                ToTextBox.CharacterCasing = value;
            }
        }

        public bool ShowFromLabel
        {
            get
            {
                return FromLabel.Visible;
            }
            set
            {
                FromLabel.Visible = value;
                this.Sage300TextRange_Resize(this, new EventArgs());
            }
        }

        public string ViewID { get; set; }
        public int[] DisplayFields { get; set; }
        public int ReturnField { get; set; }

        private void Sage300TextRange_Resize(object sender, EventArgs e)
        {
            int margin = FromLabel.Margin.Right;
            int labelWidth = (FromLabel.Visible ? FromLabel.Width : 0);
            int textboxWidth = (this.Width - (labelWidth + FromFinder.Width + CopyButton.Width + ToLabel.Width + ToFinder.Width + (margin * 6)));
            FromTextBox.Width = textboxWidth / 2;
            ToTextBox.Width = textboxWidth / 2;
            FromLabel.Left = 0;
            if (FromLabel.Visible)
            {
                FromTextBox.Left = FromLabel.Width + margin;
            }
            else
            {
                FromTextBox.Left = 0;
            }
            FromFinder.Left = FromTextBox.Left + FromTextBox.Width + margin;
            CopyButton.Left = FromFinder.Left + FromFinder.Width + margin;
            ToLabel.Left = CopyButton.Left + CopyButton.Width + margin;
            ToTextBox.Left = ToLabel.Left + ToLabel.Width + margin;
            ToFinder.Left = ToTextBox.Left + ToTextBox.Width + margin;
        }

        private void FromFinder_Click(object sender, EventArgs e)
        {
            string initValue = this.GetValue(FromTextBox.Text);
            if (!string.IsNullOrEmpty(initValue))
            {
                FromTextBox.Text = initValue;
            }
        }

        private void ToFinder_Click(object sender, EventArgs e)
        {
            string initValue = this.GetValue(ToTextBox.Text);
            if (!string.IsNullOrEmpty(initValue))
            {
                ToTextBox.Text = initValue;
            }
        }

        private string GetValue(string initValue)
        {
            var x = new AccpacFinder.ViewFinder();
            x.ViewID = this.ViewID;
            x.DisplayFieldIDs = this.DisplayFields;
            x.ReturnFieldIDs = new int[] { this.ReturnField };
            x.InitKeyType = AccpacFinder.tagInitKeyType.KEY_VALUE_AS_INIT_KEY;
            x.InitKeyValue = initValue;
            x.Session = Veltato.Sage300.Core.Sage300Session.GetSession();
            if (x.Finder())
            {
                return x.ReturnFieldValues as string;
            }
            return "";
        }

        private void CopyButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(FromTextBox.Text))
            {
                ToTextBox.Text = Constants.LastValue;
            }
            else
            {
                ToTextBox.Text = FromTextBox.Text;
            }
        }

        private void CopyButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Tab))
            {
                ToTextBox.Focus();
                ToTextBox.SelectAll();
            }
        }

        internal class Constants
        {
            internal const string LastValue = "ZZZZZZZZZ";
        }

        #region Component Designer generated code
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
            this.FromTextBox = new System.Windows.Forms.TextBox();
            this.FromFinder = new System.Windows.Forms.Button();
            this.ToFinder = new System.Windows.Forms.Button();
            this.ToTextBox = new System.Windows.Forms.TextBox();
            this.CopyButton = new System.Windows.Forms.Button();
            this.ToLabel = new System.Windows.Forms.Label();
            this.FromLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // FromTextBox
            // 
            this.FromTextBox.Location = new System.Drawing.Point(33, 1);
            this.FromTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.FromTextBox.Name = "FromTextBox";
            this.FromTextBox.Size = new System.Drawing.Size(100, 20);
            this.FromTextBox.TabIndex = 0;
            // 
            // FromFinder
            // 
            this.FromFinder.BackgroundImage = global::Veltato.Sage300.Properties.Resources.Search_4;
            this.FromFinder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.FromFinder.Location = new System.Drawing.Point(139, -1);
            this.FromFinder.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.FromFinder.Name = "FromFinder";
            this.FromFinder.Size = new System.Drawing.Size(24, 23);
            this.FromFinder.TabIndex = 1;
            this.FromFinder.UseVisualStyleBackColor = true;
            this.FromFinder.Click += new System.EventHandler(this.FromFinder_Click);
            // 
            // ToFinder
            // 
            this.ToFinder.BackgroundImage = global::Veltato.Sage300.Properties.Resources.Search_4;
            this.ToFinder.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ToFinder.Location = new System.Drawing.Point(382, -1);
            this.ToFinder.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.ToFinder.Name = "ToFinder";
            this.ToFinder.Size = new System.Drawing.Size(24, 23);
            this.ToFinder.TabIndex = 4;
            this.ToFinder.UseVisualStyleBackColor = true;
            this.ToFinder.Click += new System.EventHandler(this.ToFinder_Click);
            // 
            // ToTextBox
            // 
            this.ToTextBox.Location = new System.Drawing.Point(276, 1);
            this.ToTextBox.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ToTextBox.Name = "ToTextBox";
            this.ToTextBox.Size = new System.Drawing.Size(100, 20);
            this.ToTextBox.TabIndex = 3;
            this.ToTextBox.Text = "ZZZZZZZZZ";
            // 
            // CopyButton
            // 
            this.CopyButton.Location = new System.Drawing.Point(169, -1);
            this.CopyButton.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.CopyButton.Name = "CopyButton";
            this.CopyButton.Size = new System.Drawing.Size(75, 23);
            this.CopyButton.TabIndex = 2;
            this.CopyButton.Text = "Copy ->";
            this.CopyButton.UseVisualStyleBackColor = true;
            this.CopyButton.Click += new System.EventHandler(this.CopyButton_Click);
            this.CopyButton.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CopyButton_KeyDown);
            // 
            // ToLabel
            // 
            this.ToLabel.AutoSize = true;
            this.ToLabel.Location = new System.Drawing.Point(250, 4);
            this.ToLabel.Name = "ToLabel";
            this.ToLabel.Size = new System.Drawing.Size(20, 13);
            this.ToLabel.TabIndex = 5;
            this.ToLabel.Text = "To";
            // 
            // FromLabel
            // 
            this.FromLabel.AutoSize = true;
            this.FromLabel.Location = new System.Drawing.Point(-3, 4);
            this.FromLabel.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.FromLabel.Name = "FromLabel";
            this.FromLabel.Size = new System.Drawing.Size(30, 13);
            this.FromLabel.TabIndex = 6;
            this.FromLabel.Text = "From";
            // 
            // Sage300TextRange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.FromLabel);
            this.Controls.Add(this.ToLabel);
            this.Controls.Add(this.FromTextBox);
            this.Controls.Add(this.FromFinder);
            this.Controls.Add(this.CopyButton);
            this.Controls.Add(this.ToFinder);
            this.Controls.Add(this.ToTextBox);
            this.Name = "Sage300TextRange";
            this.Size = new System.Drawing.Size(406, 22);
            this.Resize += new System.EventHandler(this.Sage300TextRange_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
