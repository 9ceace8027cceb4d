/*
 * Lays out six labelled edit boxes in a two-column table. When the named connection has a saved
 * portal file, the constructor fills the boxes from the deserialized CustomerPortal. AddRow fixes
 * each box's name, and both the constructor's lookups and the saving code depend on those names.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Altezo_Connect_V2
{
    /// <summary>
    /// Edits the customer portal details of one connection. ConnectionForm reads the boxes back by
    /// name when it saves, so the names must stay as they are.
    /// </summary>
    public class CustomerPortalControl : UserControl
    {
        private TableLayoutPanel table;

        /// <summary>
        /// A null or unsaved connection name starts with empty boxes.
        /// </summary>
        public CustomerPortalControl(string connectionName)
        {
            InitializeComponent();
            if (connectionName != null && File.Exists(Helpers.CustomerPortalFile(connectionName)))
            {
                CustomerPortal portal;
                using (var stream = File.OpenRead(Helpers.CustomerPortalFile(connectionName)))
                    portal = (CustomerPortal)new XmlSerializer(typeof(CustomerPortal)).Deserialize(stream);
                // Find searches nested controls because the boxes sit inside the table, not
                // directly on this control. Taking [0] relies on InitializeComponent having
                // created every one of these names.
                this.Controls.Find("imageSrcTextBox", true)[0].Text = portal.ImageSrc;
                this.Controls.Find("titleTextBox", true)[0].Text = portal.Title;
                this.Controls.Find("phoneTextBox", true)[0].Text = portal.PhoneNumber;
                this.Controls.Find("websiteTextBox", true)[0].Text = portal.Website;
                this.Controls.Find("addressTextBox", true)[0].Text = portal.Address;
                this.Controls.Find("contentRichTextBox", true)[0].Text = portal.Content;
            }
        }

        private void AddRow(string label, Control box, string name)
        {
            box.Name = name;
            box.Dock = DockStyle.Fill;
            // The label is added before its box so the two-column table puts them in one row with
            // the label on the left.
            this.table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            this.table.Controls.Add(box);
        }

        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill };
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            AddRow("Image Source:", new TextBox(), "imageSrcTextBox");
            AddRow("Title:", new TextBox(), "titleTextBox");
            AddRow("Phone:", new TextBox(), "phoneTextBox");
            AddRow("Website:", new TextBox(), "websiteTextBox");
            AddRow("Address:", new TextBox(), "addressTextBox");
            AddRow("Content:", new RichTextBox { Height = 80 }, "contentRichTextBox");
            this.Controls.Add(this.table);
            this.Name = "CustomerPortalControl";
            this.Size = new System.Drawing.Size(487, 244);
        }
    }
}
