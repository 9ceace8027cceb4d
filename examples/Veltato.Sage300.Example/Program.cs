// A short example of 007's controls: signs on to the Sage 300 stand-in (SAMLTD, ADMIN / ADMIN) and shows
// them in one window. The order details are read from the SQL Server stand-in, which must be running.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Veltato.Sage300;
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Connection;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.DataGrid.Orders.Details;
using Veltato.Sage300.DataGridViews;
using Veltato.Sage300.DrillDownForms.IC;
using Veltato.Sage300.Range;
using Veltato.Sage300.UI.DataGrid;
using Veltato.Sage300.UI.DataGridViews;

namespace Veltato.Sage300.Example
{
    /// <summary>
    /// Builds one window showing the library's controls, after signing on and storing the database
    /// login.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The same customer view feeds the finder box, the range, and the grid's finder cells.
        /// </summary>
        const string CustomerView = "AR0024"; // fields 1 IDCUST, 2 CUSTNAME

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // The sign-on comes first. The message button later calls GetSession() without
            // arguments to read this session's company.
            Sage300Session.GetSession("ADMIN", "ADMIN", "SAMLTD");
            // The SQL Server stand-in's login, stored as DatabaseCredentialsForm stores what is typed in it.
            ConnectionBuilder.SetStoredCredentials("sa", "StubPass1");

            // Two columns, with labels at a fixed 150 wide and controls filling the rest. The add
            // helper fills them one row at a time.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150));
            layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            Action<string, Control> add = (label, control) =>
            {
                layout.Controls.Add(new Label { Text = label, AutoSize = true });
                layout.Controls.Add(control);
            };

            // ReturnField 1 puts IDCUST into the box, while fields 1 and 2 are shown in the
            // finder.
            var customer = new FinderTextBox { ViewID = CustomerView, DisplayFields = new[] { 1, 2 }, ReturnField = 1, Width = 200 };
            add("Customer (F5 / finder)", customer);
            add("Customers from / to", new Sage300TextRange { ViewID = CustomerView, DisplayFields = new[] { 1, 2 }, ReturnField = 1, Width = 450 });

            // KeyColumn matches the Name of the finder column added below.
            var lines = new Sage300DataGridView { KeyColumn = "Customer", Width = 450, Height = 90 };
            var finderColumn = new DataGridViewFinderColumn { Name = "Customer", HeaderText = "Customer (F5, Insert, Delete)", Width = 200 };
            // Settings made on the cell template carry over to the cells of rows added later, such
            // as the row added below.
            var cell = (DataGridViewFinderCell)finderColumn.CellTemplate;
            cell.ViewID = CustomerView;
            cell.DisplayFields = new[] { 1, 2 };
            cell.ReturnField = 1;
            lines.Columns.Add(finderColumn);
            lines.Columns.Add("Note", "Note");
            lines.Rows.Add("C1001", "first row");
            add("Sage300DataGridView", lines);

            // The lines of order ORD000001 (ORDUNIQ 1), read through the session's database connection.
            var details = new OrderDetailsGrid { Width = 920, Height = 90 };
            foreach (string field in new[] { "ITEM", "DESCR", "QUANTITY", "UNITPRICE" })
                details.Fields.Add(new AccpacDataGridField(field));
            // Besides detail fields, the grid pulls fields from the order header, the customer and
            // the item's location details.
            details.Fields.Add(new AccpacDataGridField("ORDERNO", AccpacDataGridField.FieldSource.DetailsHeader));
            details.Fields.Add(new AccpacDataGridField("CUSTNAME", AccpacDataGridField.FieldSource.DetailsCustomer));
            details.Fields.Add(new AccpacDataGridField("ONHAND", AccpacDataGridField.FieldSource.LocationDetails));
            // Loads the lines of the order whose ORDUNIQ is 1.
            details.LoadData(1);
            add("OrderDetailsGrid", details);

            var itemsButton = new Button { Text = "Item LAMP100...", AutoSize = true };
            // A new drill-down form for the item is opened on each click.
            itemsButton.Click += (s, e) => new Items("LAMP100").Show();
            add("Items drill-down", itemsButton);

            var messagesButton = new Button { Text = "Messages...", AutoSize = true };
            // customer.Text is read at click time, so the message shows whatever the box holds
            // then.
            messagesButton.Click += (s, e) => new MessageForm(new List<N49Message>
            {
                new N49Message("Signed on", "ADMIN signed on to " + Sage300Session.GetSession().CompanyID + "."),
                new N49Message("Customer", "The customer box holds '" + customer.Text + "'.") { Type = N49Message.MessageType.Warning }
            }).ShowDialog();
            add("MessageForm", messagesButton);

            var form = new Form { Text = "Veltato.Sage300 example - SAMLTD", Width = 1100, Height = 440 };
            form.Controls.Add(layout);
            // Application.Run keeps the program alive until the window is closed.
            Application.Run(form);
        }
    }
}
