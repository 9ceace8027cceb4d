/*
 * Checks that FormSizer and GridSizer carry a window's bounds and column widths from one form to
 * the next form with the same Name. The first form is shown, moved, resized and closed so the
 * values are saved. A second form built by Window is then shown and must come up with them. Runs
 * in the "Windows" collection.
 */
using System.Drawing;
using System.Windows.Forms;
using Veltato.UI.Forms;
using Veltato.UI.Grids;
using Xunit;

namespace Connect.Tests.Libraries
{
    /// <summary>Veltato.UI's FormSizer and GridSizer (L5): what one window saves on closing, the next one of that name loads.</summary>
    [Collection("Windows")]
    public class SizerTests
    {
        static Form Window(out DataGridView grid)
        {
            // Manual start position makes the form keep its Bounds rather than being placed by
            // Windows. The Name is what links the first and second form.
            var form = new Form { Name = "SizerTestForm", StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(0, 0, 300, 200) };
            grid = new DataGridView { Name = "grid" };
            grid.Columns.Add("Amount", "Amount");
            form.Controls.Add(grid);
            // The sizer objects are not kept in variables; the test only relies on the load and
            // save they do on the form and grid.
            new FormSizer(form);
            new GridSizer(grid);
            return form;
        }

        [Fact]
        public void WindowBoundsAndColumnWidthsAreKept()
        {
            DataGridView grid;
            // The values vary with the clock second, which makes it unlikely that a leftover from
            // an earlier run matches by chance.
            int width = 90 + System.DateTime.Now.Second;
            var bounds = new Rectangle(30, 40, 420 + System.DateTime.Now.Second, 260);
            using (Form first = Window(out grid))
            {
                first.Show();
                first.Bounds = bounds;
                grid.Columns[0].Width = width;
                first.Close();
            }

            using (Form second = Window(out grid))
            {
                second.Show();
                Assert.Equal(bounds, second.Bounds);
                Assert.Equal(width, grid.Columns[0].Width);
                second.Close();
            }
        }
    }
}
