/*
 * Opens a searcher form over an in-memory customer table, sets its find-by column, filter mode and
 * text, and reads the matching customer IDs back from its grid. The tests share the "Windows"
 * collection, so they never run in parallel with the setup tool tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Veltato.UI.Searcher.Forms;
using Xunit;

namespace Connect.Tests.VeltatoUI
{
    [Collection("Windows")]
    public class SearcherTests
    {
        private static DataTable Customers()
        {
            var table = new DataTable("ARCUS");
            table.Columns.Add("IDCUST", typeof(string));
            table.Columns.Add("NAMECUST", typeof(string));
            // "Brown" occurs at the start of one name and in the middle of another, and a quote
            // and a percent sign can be tested; "Sale 500 Units" would match "50%" if % acted as a
            // wildcard.
            foreach (var row in new[] { "1100|Brown Ltd", "1200|Mount Brown Inc", "1300|O'Brien & Sons", "1400|Sale 50% Off", "1500|Sale 500 Units" })
                table.Rows.Add(row.Split('|'));
            return table;
        }

        private static void Pump(int milliseconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>Picks the name column and the filter mode, types the text, waits out the typing pause, and reads the grid.</summary>
        private static List<string> Find(frmSearcher form, string mode, string text)
        {
            var findBy = (ComboBox)form.Controls.Find("cmbFindBy", true)[0];
            var filterType = (ComboBox)form.Controls.Find("cmbFilterType", true)[0];
            findBy.SelectedItem = "NAMECUST";
            filterType.SelectedItem = mode;
            form.Controls.Find("edtFilter", true)[0].Text = text;
            Pump(1500);
            var grid = (DataGridView)form.Controls.Find("grdDisplay", true)[0];
            // IDs come back in grid order, so the Contains check sorts both sides and compares
            // only which rows match.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["IDCUST"].Value).ToList();
        }

        private static void WithSearcher(Action<frmSearcher> use)
        {
            // Built over the five customers with IDCUST as the column it returns, then shown and
            // pumped so its controls are ready.
            using (var form = new frmSearcher(Customers(), "IDCUST", "", null, "Connect Tests"))
            {
                form.Show();
                Pump(300);
                use(form);
                form.Close();
            }
        }

        [Fact]
        public void StartsWithAndContainsNarrowTheGridAndSelectReturnsTheRow()
        {
            WithSearcher(form =>
            {
                Assert.Equal(new[] { "1200", "1100" }.OrderBy(s => s), Find(form, "Contains", "Brown").OrderBy(s => s));
                // Mount Brown Inc contains Brown but does not start with it, which leaves only
                // 1100.
                Assert.Equal(new[] { "1100" }, Find(form, "Starts With...", "Brown"));

                ((Button)form.Controls.Find("cmdSelect", true)[0]).PerformClick();
                // With one row left, Select returns that row's IDCUST.
                Assert.Equal("1100", form.ReturnValue);
            });
        }

        [Fact]
        public void TypedQuotesAndWildcardsMatchLiterally()
        {
            WithSearcher(form =>
            {
                Assert.Equal(new[] { "1400" }, Find(form, "Contains", "50%"));
                Assert.Equal(new[] { "1300" }, Find(form, "Contains", "O'B"));
            });
        }
    }
}
