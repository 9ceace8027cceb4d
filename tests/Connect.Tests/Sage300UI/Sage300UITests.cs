/*
 * Tests two kinds of Sage 300 UI controls: an OrderDetailsGrid loaded from SQL Server through
 * SqlStandIn, and the finders of FinderTextBox and Sage300TextRange. xUnit builds a new instance
 * for each test, so the constructor gives every test its own empty SAGE300_STUB_DATA folder, makes
 * sure the server is listening, and opens an ADMIN session on SAMLTD before any control is used.
 * OrderLines loads order 1 with the requested fields and reads back the DataTable bound to the
 * grid, and Column turns one of its columns into trimmed strings.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Veltato.Sage300.Core;
using Veltato.Sage300.DataGrid.Orders.Details;
using Veltato.Sage300.Range;
using Veltato.Sage300.UI.DataGrid;
using Veltato.Sage300.UI.DataGridViews;
using Xunit;
using Source = Veltato.Sage300.UI.DataGrid.AccpacDataGridField.FieldSource;

namespace Connect.Tests.Sage300UI
{
    /// <summary>007's order details grid on the SQL Server stand-in, and its finder text boxes on the Sage 300 stand-in.</summary>
    [Collection("Windows")]
    public class Sage300UITests
    {
        public Sage300UITests()
        {
            // The folder must be set before the server and session start, because SqlStandIn
            // serves whatever folder this variable names.
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(Path.GetTempPath(), "connect-tests", Guid.NewGuid().ToString("N")));
            // Start is empty, but calling it runs SqlStandIn's static constructor, which starts
            // the server once and waits for it.
            SqlStandIn.Start();
            Sage300Session.GetSession("ADMIN", "ADMIN", "SAMLTD");
        }

        /// <summary>Loads the lines of order 1 (ORD000001) into an OrderDetailsGrid with these fields and gives back what it shows.</summary>
        private static DataTable OrderLines(params AccpacDataGridField[] fields)
        {
            using (var grid = new OrderDetailsGrid())
            using (var connection = new SqlConnection(SqlStandIn.ConnectionString))
            {
                grid.Fields.AddRange(fields);
                grid.LoadData(1, connection);
                // This throws if the grid has no child control named "Grid" or its source is not a
                // DataTable; the table is taken before the using blocks dispose the grid and
                // connection.
                return (DataTable)((DataGridView)grid.Controls["Grid"]).DataSource;
            }
        }

        private static string[] Column(DataTable table, string name)
        {
            // Convert.ToString turns DBNull into "", so a missing value compares as an empty
            // string; Trim drops trailing blanks.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name]).Trim()).ToArray();
        }

        [Fact]
        public void TheOrderDetailsQueryReturnsTheOrdersLinesWithTheirHeaderAndCustomer()
        {
            DataTable lines = OrderLines(new AccpacDataGridField("ITEM"), new AccpacDataGridField("QUANTITY"),
                new AccpacDataGridField("ORDERNO", Source.DetailsHeader), new AccpacDataGridField("CUSTNAME", Source.DetailsCustomer));
            Assert.Equal(new[] { "LAMP-100", "LAMP-200" }, Column(lines, "ITEM"));
            // Quantities are compared as decimals, so the column's numeric type and scale do not
            // matter.
            Assert.Equal(new[] { 10m, 14m }, lines.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["QUANTITY"])));
            Assert.Equal(new[] { "ORD000001", "ORD000001" }, Column(lines, "ORDERNO"));
            Assert.Equal(new[] { "Harbor Hardware", "Harbor Hardware" }, Column(lines, "CUSTNAME"));

            // The customer comes from the order header even when no header column is shown.
            Assert.Equal(new[] { "Harbor Hardware", "Harbor Hardware" }, Column(OrderLines(new AccpacDataGridField("CUSTNAME", Source.DetailsCustomer)), "CUSTNAME"));
        }

        [Fact]
        public void ItemColumnsLocationColumnsAndSeveralItemOptionalFieldsJoinTogether()
        {
            DataTable lines = OrderLines(new AccpacDataGridField("CATEGORY", Source.DetailsItemHeader), new AccpacDataGridField("ONHAND", Source.LocationDetails),
                new AccpacDataGridField("COLOR", Source.DetailsItemOptionalFields), new AccpacDataGridField("WATTS", Source.DetailsItemOptionalFields));
            Assert.Equal(new[] { "LIGHT", "LIGHT" }, Column(lines, "CATEGORY"));
            Assert.Equal(new[] { 120m, 45m }, lines.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["ONHAND"])));
            Assert.Equal(new[] { "Black", "White" }, Column(lines, "COLOR"));
            // The second line's item has no WATTS optional field, so its null comes back as "".
            Assert.Equal(new[] { "40", "" }, Column(lines, "WATTS"));

            // Comment and instruction text columns together with another column of each.
            lines = OrderLines(new AccpacDataGridField("COMMENT", Source.Comments), new AccpacDataGridField("UNIQUIFIER", Source.Comments),
                new AccpacDataGridField("INSTRUCTION", Source.DetailsInstructions), new AccpacDataGridField("COINTYPE", Source.DetailsInstructions));
            // Only COMMENT is checked; the main point is that the query still loads with two
            // comment and two instruction columns.
            Assert.Equal(new[] { "", "" }, Column(lines, "COMMENT"));
        }

        [Fact]
        public void TheFinderFillsTheTextBoxWithTheValueItReturns()
        {
            using (var box = new FinderTextBox { ViewID = "AR0024", DisplayFields = new[] { 1, 2 }, ReturnField = 1 })
            {
                int found = 0;
                box.Findered += (s, e) => found++;
                box.Text = "C1001X";
                // "C1001X" is not a customer number, and the finder settles on the next one,
                // C1002, writing field 1 into the text box.
                box.InvokeFinder();
                Assert.Equal("C1002", box.Text.Trim());
                Assert.Equal(1, found);

                box.ReturnFields = new[] { 1, 2 };
                box.Text = "C1003";
                box.InvokeFinder();
                Assert.Equal("C1003", box.Text.Trim());
                // With two return fields, ReturnValues holds an object array, and index 1 is
                // display field 2, the customer name.
                Assert.Equal("Lakeside Wholesale", Convert.ToString(((object[])box.ReturnValues)[1]).Trim());

                // Nothing found: the typed text stays and Findered is not raised.
                box.Text = "ZZZ";
                box.InvokeFinder();
                Assert.Equal("ZZZ", box.Text);
                // The count stays at 2 from the two earlier finds.
                Assert.Equal(2, found);
            }
        }

        [Fact]
        public void TheRangesFromFinderFillsTheFromBox()
        {
            using (var form = new Form())
            {
                var range = new Sage300TextRange { ViewID = "AR0024", DisplayFields = new[] { 1, 2 }, ReturnField = 1, FromValue = "C1001X" };
                form.Controls.Add(range);
                // The form is shown because PerformClick does nothing on a control that cannot be
                // selected.
                form.Show();
                ((Button)range.Controls["FromFinder"]).PerformClick();
                Assert.Equal("C1002", range.FromValue.Trim());
                form.Close();
            }
        }
    }
}
