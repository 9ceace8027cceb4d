// Runs the jobs of Veltato.UI in one window, driving it as a user would (README, Examples; under Xvfb): the searcher
// text boxes and ranges over a customer table, the numerical and searcher grid columns, FormSizer and GridSizer keeping
// the window's and the columns' sizes (Mono's registry), and the global settings forms. Each step prints what it got.
// Argument: seconds to keep the window open at the end (default 2).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Veltato.UI.Forms;
using Veltato.UI.GlobalSettings;
using Veltato.UI.Grids;
using Veltato.UI.Grids.DataGridViewColumnTypes;
using Veltato.UI.Range;
using Veltato.UI.Searcher;
using Veltato.UI.Searcher.Forms;

class ExampleForm : Form
{
    public static readonly DataTable Customers = new DataTable("ARCUS");
    public static readonly List<SearcherField> Fields = new List<SearcherField> { new SearcherField("IDCUST", "Customer"), new SearcherField("CUSTNAME", "Name") };
    public readonly SearcherTextBox Box = new SearcherTextBox { Left = 10, Top = 10, Width = 300, ReturnFieldName = "IDCUST", DbData = Customers, SearcherFields = Fields };
    public readonly SearcherTextBox2018 Box2018 = new SearcherTextBox2018 { Left = 320, Top = 10, Width = 300, ReturnFieldName = "IDCUST", DbData = Customers, SearcherFields = Fields };
    public readonly SearcherTextRange Range = new SearcherTextRange { Left = 10, Top = 45, Width = 406, ReturnFieldName = "IDCUST", DbData = Customers, SearcherFields = Fields };
    public readonly SearcherTextRange2018 Range2018 = new SearcherTextRange2018 { Left = 10, Top = 80, Width = 406, ReturnFieldName = "IDCUST", DbData = Customers, SearcherFields = Fields };
    public readonly DateRange Dates = new DateRange { Left = 10, Top = 115, Width = 406 };
    public readonly DataGridView Grid = new DataGridView { Name = "grid", Left = 10, Top = 155, Width = 610, Height = 150, AllowUserToAddRows = false };
    public readonly Button Settings = new Button { Left = 10, Top = 315, Width = 150, Text = "Global settings..." };

    static ExampleForm()
    {
        Customers.Columns.Add("IDCUST");
        Customers.Columns.Add("CUSTNAME");
        foreach (string row in new[] { "C1001|Harbor Hardware", "C1002|Jane Smith", "C1003|Lakeside Wholesale", "C1004|Brown Lamps" })
            Customers.Rows.Add(row.Split('|'));
    }

    public ExampleForm()
    {
        Name = "ExampleForm";
        Text = "Veltato.UI example";
        Width = 650;
        Height = 400;
        StartPosition = FormStartPosition.Manual;
        Controls.AddRange(new Control[] { Box, Box2018, Range, Range2018, Dates, Grid, Settings });
        var customer = new DataGridViewSearcherColumn { Name = "Customer", HeaderText = "Customer", Width = 150 };
        ((DataGridViewSearcherCell)customer.CellTemplate).DbData = Customers;
        ((DataGridViewSearcherCell)customer.CellTemplate).ReturnFieldName = "IDCUST";
        ((DataGridViewSearcherCell)customer.CellTemplate).SearcherFields = Fields;
        Grid.Columns.Add(customer);
        Grid.Columns.Add(new DataGridViewNumericalColumn { Name = "Amount", HeaderText = "Amount", ValueType = typeof(decimal), Width = 100 });
        // Mono hands a cell with no value to its editing control as null: the rows start empty instead.
        Grid.Rows.Add("", "");
        Grid.Rows.Add("", "");
        Settings.Click += (s, e) => GlobalSettingsManager.RunGlobalSettingsForm("SAMLTD");
        new FormSizer(this);
        new GridSizer(Grid);
    }
}

static class Program
{
    static readonly Queue<KeyValuePair<int, Action>> steps = new Queue<KeyValuePair<int, Action>>();
    static DateTime next;

    /// <summary>Runs the action after the given pause, on the UI thread, inside whatever dialog is open then.</summary>
    static void Then(int milliseconds, Action action) { steps.Enqueue(new KeyValuePair<int, Action>(milliseconds, action)); }

    static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true)[0]; }

    static T Open<T>() where T : Form { return Application.OpenForms.OfType<T>().Last(); }

    /// <summary>Opens the searcher with open, filters NAME by text, prints the rows it shows and selects the first.</summary>
    static void Search(string what, Action open, string mode, string text)
    {
        Then(300, () => ((Control)Open<ExampleForm>()).BeginInvoke(open));
        Then(600, () =>
        {
            var searcher = Open<frmSearcher>();
            Find<ComboBox>(searcher, "cmbFindBy").SelectedItem = "Name";
            Find<ComboBox>(searcher, "cmbFilterType").SelectedItem = mode;
            Find<TextBox>(searcher, "edtFilter").Text = text;
        });
        Then(1500, () =>
        {
            var searcher = Open<frmSearcher>();
            var rows = Find<DataGridView>(searcher, "grdDisplay").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["IDCUST"].Value);
            Console.WriteLine("{0}: names that {1} \"{2}\": {3}; selecting the first", what, mode.TrimEnd('.').ToLower(), text, string.Join(", ", rows));
            Find<Button>(searcher, "cmdSelect").PerformClick();
        });
    }

    /// <summary>Closes the message box that is open, printing its text.</summary>
    static void Dismiss(int milliseconds)
    {
        Then(milliseconds, () =>
        {
            Form box = Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name.Contains("MessageBox"));
            Console.WriteLine("  message box: " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(box)); // Mono's text field
            box.Close();
        });
    }

    [STAThread]
    static void Main(string[] args)
    {
        int hold = args.Length > 0 ? int.Parse(args[0]) : 2;
        Application.ThreadException += (s, e) => Console.WriteLine("Failed: " + e.Exception);
        string folder = Path.Combine(Path.GetTempPath(), "veltato-ui-example");
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        Directory.CreateDirectory(folder);
        GlobalSettingsManager.LocalFileLocation = Path.Combine(folder, "globalsettings.xml");

        // FormSizer and GridSizer: sizes set in a first window are saved when it closes and loaded by the next one.
        var first = new ExampleForm();
        first.Shown += (s, e) =>
        {
            first.SetBounds(40, 30, 700 + DateTime.Now.Second, 430);
            first.Grid.Columns["Amount"].Width = 120 + DateTime.Now.Second;
            Console.WriteLine("First window: set to {0}, Amount column width {1}; closing", first.Bounds, first.Grid.Columns["Amount"].Width);
            first.BeginInvoke((Action)first.Close);
        };
        Application.Run(first);

        var form = new ExampleForm();
        form.Shown += (s, e) => Console.WriteLine("Second window: opened at {0}, Amount column width {1}", form.Bounds, form.Grid.Columns["Amount"].Width);

        // The searcher text boxes: the finder button opens the searcher and the selected customer goes into the box.
        Search("SearcherTextBox", () => Find<Button>(form.Box, "SearcherButton").PerformClick(), "Contains", "Brown");
        Then(300, () => Console.WriteLine("  box holds " + form.Box.Text));
        Search("SearcherTextBox2018", () => form.Box2018.InvokeSearcher(), "Starts With...", "Jane");
        Then(300, () => Console.WriteLine("  box holds " + form.Box2018.Text));

        // The ranges: From from the searcher, then the copy button; the date range copies From to To.
        Search("SearcherTextRange From", () => Find<Button>(form.Range, "FromSearcher").PerformClick(), "Contains", "Lake");
        Then(300, () => Find<Button>(form.Range, "CopyButton").PerformClick());
        Then(100, () => Console.WriteLine("  range {0} to {1}", form.Range.FromValue, form.Range.ToValue));
        Search("SearcherTextRange2018 To", () => Find<Button>(form.Range2018, "ToSearcher").PerformClick(), "Contains", "Harbor");
        Then(300, () => Console.WriteLine("  range \"{0}\" to {1}", form.Range2018.FromValue, form.Range2018.ToValue));
        Then(100, () =>
        {
            form.Dates.FromValue = new DateTime(2025, 6, 1);
            Find<Button>(form.Dates, "CopyButton").PerformClick();
            Console.WriteLine("DateRange: {0:yyyy-MM-dd} to {1:yyyy-MM-dd}", form.Dates.FromValue, form.Dates.ToValue);
        });

        // The numerical and searcher columns show their cells; editing in them stops short on Mono, whose text box cell
        // swaps its own editing control in for the column's (README, Examples).
        Then(200, () =>
        {
            form.Grid.Rows[0].SetValues(form.Box.Text, "12.50");
            form.Grid.CurrentCell = form.Grid.Rows[0].Cells["Amount"];
            try { form.Grid.BeginEdit(true); } catch (NullReferenceException) { }
            Console.WriteLine("Grid: {0} ({1}, aligned {2}) and {3} ({4}); row 1 holds {5} {6}; Mono edits the cell with a {7}",
                form.Grid.Columns["Amount"].GetType().Name, form.Grid.Columns["Amount"].CellTemplate.GetType().Name, form.Grid.Columns["Amount"].DefaultCellStyle.Alignment,
                form.Grid.Columns["Customer"].GetType().Name, form.Grid.Columns["Customer"].CellTemplate.GetType().Name,
                form.Grid.Rows[0].Cells["Customer"].Value, form.Grid.Rows[0].Cells["Amount"].Value, form.Grid.EditingControl.GetType().Name);
            form.Grid.CancelEdit();
            form.Grid.EndEdit();
        });

        // The global settings forms: the settings file's folder is saved, then an ID and its SQL login are added and updated.
        string shared = Path.Combine(folder, "shared");
        Then(300, () => form.BeginInvoke((Action)form.Settings.PerformClick));
        Then(600, () =>
        {
            var settings = Open<GlobalSettingsForm>();
            Console.WriteLine("GlobalSettingsForm \"{0}\": saving the location {1}", settings.Text, shared);
            Find<TextBox>(settings, "TextBoxLocation").Text = shared;
            settings.BeginInvoke((Action)Find<Button>(settings, "ButtonSave").PerformClick);
        });
        Dismiss(600);
        Then(300, () => { var settings = Open<GlobalSettingsForm>(); settings.BeginInvoke((Action)Find<Button>(settings, "ButtonEdit").PerformClick); });
        Then(600, () =>
        {
            var edit = Open<Veltato.UI.GlobalSettings.Forms.ConnectionSettingsForm>();
            Find<Button>(edit, "ButtonAdd").PerformClick();
            Find<TextBox>(edit, "TextBoxAddID").Text = "SAMLTD";
            Find<Button>(edit, "ButtonClose").Focus();
            Find<TextBox>(edit, "TextBoxServer").Text = "127.0.0.1,14330";
            Find<TextBox>(edit, "TextBoxDatabase").Text = "SAMLTD";
            Find<TextBox>(edit, "TextBoxUser").Text = "sa";
            Find<TextBox>(edit, "TextBoxPassword").Text = "StubPass1";
            Console.WriteLine("ConnectionSettingsForm: added ID {0}; updating", Find<ComboBox>(edit, "ComboBoxID").Text);
            edit.BeginInvoke((Action)Find<Button>(edit, "ButtonUpdate").PerformClick);
        });
        Dismiss(600);
        Then(300, () => Open<Veltato.UI.GlobalSettings.Forms.ConnectionSettingsForm>().Close());
        Then(300, () =>
        {
            Open<GlobalSettingsForm>().Close();
            var company = GlobalSettingsManager.GetSettings()["SAMLTD"];
            Console.WriteLine("GlobalSettingsManager reads SAMLTD: " + string.Join(", ", company.Fields.Select(f => f.Key + "=" + (f.Key == "Password" ? "***" : f.Value))));
        });
        Then(hold * 1000, form.Close);

        var timer = new Timer { Interval = 50 };
        next = DateTime.Now.AddMilliseconds(1000);
        timer.Tick += (s, e) =>
        {
            if (steps.Count == 0 || DateTime.Now < next)
                return;
            next = DateTime.Now.AddMilliseconds(steps.Count > 1 ? steps.ElementAt(1).Key : 0);
            try { steps.Dequeue().Value(); }
            catch (Exception ex) { Console.WriteLine("Step failed: " + ex); }
        };
        form.Shown += (s, e) => timer.Start();
        Application.Run(form);
    }
}
