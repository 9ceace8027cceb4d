// Example of 003_OblaLor: runs each of its jobs once on the stand-ins and prints what it did (README, Examples).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BrataVio;
using DorleBex;
using OblaLor;
using OblaLor.Activation;
using OblaLor.ErrorHandler;
using OblaLor.Forms;
using OblaLor.PortCommunication;
using OblaLor.Reports;
using OblaLor.Tools;

/// <summary>
/// Runs each library job once, in order, sharing one signed-on session and the connections opened
/// from it. Most steps print their result to the console.
/// </summary>
static class Program
{
    /// <summary>
    /// Temporary folder that holds the schema, error, settings and report files. Main creates it
    /// before any of them are written.
    /// </summary>
    static readonly string Work = Path.Combine(Path.GetTempPath(), "oblalor-example");

    /// <summary>
    /// Returns the first column of the first row, trimmed, or "(none)" when the query yields no
    /// row. The reader is closed before returning so the connection can run the next query.
    /// </summary>
    static string Read(N49Connection conn, string sql)
    {
        IReader reader = conn.OpenQueryReadOnly(new Query(sql));
        string value = reader.Read() ? reader[0].ToString().Trim() : "(none)";
        reader.Close();
        return value;
    }

    /// <summary>Shows a form modally and closes it from a timer, optionally acting on it first.</summary>
    static DialogResult ShowBriefly(Func<DialogResult> show, Action<Form> act)
    {
        // A Windows Forms timer ticks on the message loop that the modal dialog runs. So it fires
        // while show() is still blocking, about half a second after the dialog opens.
        var timer = new System.Windows.Forms.Timer { Interval = 500 };
        timer.Tick += (s, e) =>
        {
            // Stopped on its first tick, so the forms are acted on only once.
            timer.Stop();
            // OpenForms is copied with ToList first. Closing a form removes it from
            // Application.OpenForms, and changing that collection while enumerating it would
            // throw.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // A given action replaces the default close, so it must close or dismiss the form
                // itself. Otherwise show() never returns.
                if (act != null) act(form); else form.Close();
            }
        };
        timer.Start();
        return show();
    }

    /// <summary>
    /// Windows Forms dialogs need a single-threaded apartment, which Main runs in.
    /// </summary>
    [STAThread]
    static void Main()
    {
        // CreateDirectory does nothing when the folder already exists, so reruns reuse it.
        Directory.CreateDirectory(Work);
        Application.EnableVisualStyles();

        // Sign on to the Sage 300 stand-in: the Accpac mode, the query builder and the reports use this session.
        N49Session session = N49Session.CreateNewSession("", "66A", "XY", "XY0001", "ADMIN", "ADMIN", "SAMLTD", "Sample", true);
        // The Accpac-mode connections, the query builder and the reports below rely on this
        // session.
        Console.WriteLine("Session: signed on to " + session.CompanyID + " as " + session.UserID);

        // Encryptor; the Accpac-mode connections read the database login from connect.dat, encrypted with it.
        Encryptor encryptor = new Encryptor();
        // Round trip: the decrypted text printed on the next line should equal the input.
        string secret = encryptor.Encrypt("StubPass1");
        Console.WriteLine("Encryptor: StubPass1 -> " + secret + " -> " + encryptor.Decrypt(secret));
        // connect.dat sits under the install directory's Veltato folder and must exist before the
        // Accpac-mode connection is created below.
        string connectFile = N49Session.GetInstallDirectory(true) + "\\Veltato\\connect.dat";
        using (BinaryWriter writer = new BinaryWriter(File.Create(connectFile)))
        {
            // BinaryWriter writes each string with a length prefix. The file holds the encrypted
            // user name first, then the encrypted password.
            writer.Write(encryptor.Encrypt("sa"));
            writer.Write(encryptor.Encrypt("StubPass1"));
        }
        Console.WriteLine("Encryptor: wrote the database login to " + connectFile);

        // N49ConnectionFactory in its three modes.
        N49Connection accpac = N49ConnectionFactory.Create();
        // The Accpac connection takes its server and location from the system view, not from
        // arguments.
        Console.WriteLine("Factory, Accpac: " + accpac.DBType + " " + accpac.ConnectionType + " on " + accpac.Server + "/" + accpac.Location + " (from the system view), C1001 is " + Read(accpac, "SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'C1001'"));
        // The manual connection reuses the server the Accpac connection found but gives its own
        // database type and login.
        ManualConnectionInfo info = new ManualConnectionInfo { Location = "SAMLTD", Server = accpac.Server, DBType = DatabaseType.MSSQL, UserID = "sa", Password = "StubPass1" };
        N49Connection manual = N49ConnectionFactory.Create(N49ConnectionType.ManualConnection, info);
        Console.WriteLine("Factory, Manual: " + manual.ConnectionType + " on " + manual.Server + "/" + manual.Location + ", customers: " + Read(manual, "SELECT COUNT(*) FROM ARCUS"));
        // The ODBC mode takes an object array rather than a ManualConnectionInfo. Its Location is
        // what gets printed as the DSN.
        N49Connection odbc = N49ConnectionFactory.Create(N49ConnectionType.PervasiveOdbcConnection, new object[] { "SAMLTD", "sa", "StubPass1" });
        Console.WriteLine("Factory, ODBC: " + odbc.ConnectionType + " through DSN " + odbc.Location + ", C1001 is " + Read(odbc, "SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'C1001'"));
        // Closed at once because only this one query is run on it.
        odbc.Close();

        // A dataset read and updated.
        IDataSet customers = manual.OpenQuery("ARCUS", new Query("SELECT * FROM ARCUS WHERE IDCUST = 'C1001'"));
        // Reads the current credit limit of the one selected row.
        decimal limit = Convert.ToDecimal(customers["CREDITLIM"]);
        // For example, a limit of 5000 becomes 5100. Each run raises the stored value by another
        // 100.
        customers["CREDITLIM"] = limit + 100;
        // Update writes the changed row back. The Read on the next line queries the table again to
        // show the stored value, not the dataset's copy.
        customers.Update();
        Console.WriteLine("Dataset: C1001 credit limit " + limit + " -> " + Read(manual, "SELECT CREDITLIM FROM ARCUS WHERE IDCUST = 'C1001'"));

        // The query builder: create table, insert, update, select, delete.
        if (accpac.TableExists("N49EXAMPLE")) accpac.ExecuteQuery(new Query("DROP TABLE N49EXAMPLE"));
        // The table was dropped just before if it existed, so CreateTable does not collide with a
        // previous run's table.
        Query create = new Query(false) { TableName = "N49EXAMPLE" };
        create.AddDataParam(new DataParam("ID", null, TypeCode.Char, 10, 0, false));
        create.AddDataParam(new DataParam("NAME", null, TypeCode.Char, 40, 0, true));
        create.AddDataParam(new DataParam("QTY", null, TypeCode.Int32, 0, 0, true));
        Query insert = new Query(false) { TableName = "N49EXAMPLE" };
        insert.AddDataParam(new DataParam("ID", "A1", TypeCode.String));
        insert.AddDataParam(new DataParam("NAME", "Anchor", TypeCode.String));
        insert.AddDataParam(new DataParam("QTY", 3, TypeCode.Int32));
        Query update = new Query(false) { TableName = "N49EXAMPLE" };
        update.AddDataParam(new DataParam("QTY", 5, TypeCode.Int32));
        // The update, select and delete all use the same ID = 'A1' condition, so they touch only
        // the inserted row.
        update.AddWhereCondition(new OblaLor.QueryBuilder.WhereCondition(new DataParam("ID", "A1", TypeCode.String), OblaLor.QueryBuilder.WhereCondition.WhereOperator.EQUAL));
        Query select = new Query(false) { TableName = "N49EXAMPLE" };
        select.AddDataParam(new DataParam("QTY"));
        select.AddWhereCondition(new OblaLor.QueryBuilder.WhereCondition(new DataParam("ID", "A1", TypeCode.String), OblaLor.QueryBuilder.WhereCondition.WhereOperator.EQUAL));
        Query delete = new Query(false) { TableName = "N49EXAMPLE" };
        delete.AddWhereCondition(new OblaLor.QueryBuilder.WhereCondition(new DataParam("ID", "A1", TypeCode.String), OblaLor.QueryBuilder.WhereCondition.WhereOperator.EQUAL));
        // Order matters: the insert needs the table, and the update needs the inserted row. Each
        // Query's ToString gives the SQL that was run.
        foreach (Query q in new[] { create.CreateTable(), insert.Insert(), update.Update() })
        {
            accpac.ExecuteQuery(q);
            Console.WriteLine("Query builder: " + q);
        }
        // SimpleSelect builds the SQL, and Read runs its text. QTY comes back as 5 after the
        // update changed it from 3.
        Console.WriteLine("Query builder: " + select.SimpleSelect() + " -> " + Read(accpac, select.ToString()));
        // Removes the only row, so the count printed next should be 0.
        accpac.ExecuteQuery(delete.Delete());
        Console.WriteLine("Query builder: " + delete + " -> rows left: " + Read(accpac, "SELECT COUNT(*) FROM N49EXAMPLE"));

        // N49XmlActivator: tables from an XML schema.
        string schema = Path.Combine(Work, "schema.xml");
        // Two tables, each with one key field. The activator reads TABLENAME, and the name, type,
        // length and key attributes of each field.
        File.WriteAllText(schema, "<?xml version=\"1.0\"?>\n<SCHEMA>\n" +
            "  <TABLE TABLENAME=\"N49NOTES\"><FIELD name=\"NOTEID\" type=\"INT\" key=\"true\"/><FIELD name=\"TEXT\" type=\"VARCHAR\" length=\"60\"/></TABLE>\n" +
            "  <TABLE TABLENAME=\"N49TAGS\"><FIELD name=\"TAG\" type=\"VARCHAR\" length=\"20\" key=\"true\"/></TABLE>\n</SCHEMA>\n");
        // The schema is turned into tables through the SQL activator. The Accpac connection then
        // checks that both exist.
        new N49XmlActivator(new SQLActivator()).CreateSchema(schema);
        Console.WriteLine("Activator: N49NOTES exists: " + accpac.TableExists("N49NOTES") + ", N49TAGS exists: " + accpac.TableExists("N49TAGS"));

        // ErrorManager and Logger writing their files.
        ErrorManager errors = new ErrorManager();
        // The error is collected in memory and reaches disk only on the next call.
        errors.AddError("The example's error", "Example");
        string errorFile = Path.Combine(Work, "errors.txt");
        errors.WriteErrorsToFile(errorFile);
        // Only the last line of the file is shown, which should be the error just added.
        Console.WriteLine("ErrorManager: " + errorFile + ": " + File.ReadAllLines(errorFile).Last());
        Logger.GetInstance().LogExceptionInfo(new InvalidOperationException("The example's logged exception"));
        string logFile = Path.Combine(Application.StartupPath, "log.txt");
        // The log file is read from the application's startup folder, not from the work folder.
        Console.WriteLine("Logger: " + logFile + " holds the exception: " + File.ReadAllText(logFile).Contains("The example's logged exception"));

        // IniFile (an XML settings file) and the registry tools on Mono's registry.
        string ini = Path.Combine(Work, "settings.xml");
        File.WriteAllText(ini, "<?xml version=\"1.0\"?>\n<SETTINGS><DATABASE><SERVER>127.0.0.1,14330</SERVER></DATABASE></SETTINGS>\n");
        // The dotted name walks nested elements: DATABASE, then SERVER under it.
        Console.WriteLine("IniFile: DATABASE.SERVER = " + IniFile.GetInstance(ini).GetFieldValue("DATABASE.SERVER"));
        RegistryMgr registry = new RegistryMgr();
        registry.SetRegistryValue("Example", "Greeting", "hello");
        // The cast to object picks the overload that takes a default, returned when the value is
        // missing.
        Console.WriteLine("RegistryMgr: Greeting = " + registry.GetRegistryValue("Example", "Greeting", (object)"(none)"));
        // StartPosition Manual keeps the given Left and Top. Without it, showing the form would
        // place it elsewhere.
        Form sized = new Form { Name = "ExampleForm", StartPosition = FormStartPosition.Manual, Left = 40, Top = 30, Width = 320, Height = 200 };
        ConfigRegistry.SaveFormSetting(sized);
        Form restored = new Form { Name = "ExampleForm" };
        // Settings are matched by form Name, so a fresh form with the same Name gets the saved
        // placement.
        ConfigRegistry.GetFormSettings(restored);
        Console.WriteLine("ConfigRegistry: form placement saved and read back: " + restored.Left + "," + restored.Top + " " + restored.Width + "x" + restored.Height);

        // DateFormatter.
        DateTime day = new DateTime(2024, 3, 5, 13, 5, 9);
        // Shows one date in several formats, a round trip through the Accpac date string, the
        // Accpac time and a work-day count.
        Console.WriteLine("DateFormatter: " + DateFormatter.FormatDate(day, DateFormatter.DateFormat.DDMMYYYY, "/") + ", Accpac date " + DateFormatter.DateTimeToAccpacDate(day)
            + " -> " + DateFormatter.AccpacDateToDateTime("20240305").ToString("yyyy-MM-dd") + ", Accpac time " + DateFormatter.DateTimeToAccpacTime(day)
            + ", work days in February 2024: " + DateFormatter.WorkDays(2024, 2));

        // A Sage report (the stand-in's ReportSelect prints to a text file) and a Crystal report (stand-in engine).
        AccpacReportManager sage = new AccpacReportManager { ReportName = "ARCUSTL.RPT", PrintDirectory = Work, OutputName = "ARCUSTL" };
        sage.Parameters.Add(new ReportParam("FROMCUST", "C1001"));
        sage.Print();
        // Print writes ARCUSTL.txt into PrintDirectory under OutputName. Each of its lines is
        // joined with " | ".
        Console.WriteLine("Sage report: " + string.Join(" | ", File.ReadAllLines(Path.Combine(Work, "ARCUSTL.txt"))));
        string rpt = Path.Combine(Work, "customers.rpt");
        // An empty .rpt file is written so the report path exists for the Crystal manager to load.
        File.WriteAllText(rpt, "");
        CrystalReportManager crystal = new CrystalReportManager { ReportName = rpt };
        crystal.Parameters.Add(new ReportParam("Customer", "C1001"));
        crystal.Print();
        Console.WriteLine("Crystal report: " + rpt + " loaded, parameter set and sent to the printer");

        // SocketCommunicator sending to itself over 127.0.0.1.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        // Listening on port 0 lets the system choose a free port. The probe is stopped right away
        // so the server can listen on that port.
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        SocketCommunicator server = new SocketCommunicator();
        SocketCommunicator client = new SocketCommunicator();
        // Signals the main thread once data arrives on the server's receive callback.
        ManualResetEvent received = new ManualResetEvent(false);
        string text = null;
        // The handler is attached before Listen so no data is missed. TrimEnd('\0') drops the zero
        // padding left in the receive buffer.
        server.OnReceiveData += (s, e) => { text = Encoding.UTF8.GetString(e.Data).TrimEnd('\0'); received.Set(); };
        server.Listen(port);
        client.Connect("127.0.0.1", port);
        client.Send(Encoding.UTF8.GetBytes("hello over 127.0.0.1"));
        // Waits up to 5000 ms and prints "(nothing)" if no data arrived in time.
        Console.WriteLine("SocketCommunicator: port " + port + " received \"" + (received.WaitOne(5000) ? text : "(nothing)") + "\"");
        client.workSocket.Close();
        server.Close();

        // The windowed dataset and grid paging a table.
        N49Connection windowed = N49ConnectionFactory.Create(N49ConnectionType.AccpacWindowedConnection, null);
        N49WindowedDataSet page = (N49WindowedDataSet)windowed.OpenQuery(new Query("SELECT IDCUST, CUSTNAME FROM ARCUS ORDER BY IDCUST"));
        // Loading runs in the background, so RecordCount and the current row are read only after
        // WaitForLoad returns.
        page.WaitForLoad();
        Console.WriteLine("Windowed dataset: " + page.RecordCount + " rows loaded, first " + page["IDCUST"].ToString().Trim());
        WindowedGrid grid = new WindowedGrid { Dock = DockStyle.Fill };
        Form gridForm = new Form { Text = "Customers", Width = 500, Height = 300 };
        gridForm.Controls.Add(grid);
        grid.DataSource = page;
        // The action pages to the last block, waits for it to load, then closes the dialog.
        // RowCount is read afterwards.
        ShowBriefly(gridForm.ShowDialog, f => { page.PageLast(); page.WaitForLoad(); f.Close(); });
        Console.WriteLine("Windowed grid: showed " + grid.RowCount + " rows, paged to the last: " + page["IDCUST"].ToString().Trim());

        // The message, input and progress forms.
        DialogResult answer = ShowBriefly(() => N49MessageBox.Show("Hello from the example", "N49MessageBox"), null);
        Console.WriteLine("N49MessageBox: shown and closed (" + answer + ")");
        InputBox input = new InputBox("Your name?", "Oneil");
        // Clicking btnOk accepts the default text, which then appears as Answer.
        ShowBriefly(input.ShowDialog, f => f.Controls.Find("btnOk", true).OfType<Button>().First().PerformClick());
        Console.WriteLine("InputBox: answered \"" + input.Answer + "\"");
        N49Progress progress = new N49Progress { Text = "Working" };
        // Reports 25, 50, 75 and 100 percent, about 100 ms apart.
        progress.DoWork += () => { for (int i = 1; i <= 4; i++) { progress.ReportProgress(i * 25); Thread.Sleep(100); } };
        // Closing on Completed ends the ShowDialog call below, so Main continues.
        progress.Completed += () => progress.Close();
        // Work starts on Shown so the progress form is visible before the first report.
        progress.Shown += (s, e) => progress.RunWorkerAsync();
        progress.ShowDialog();
        Console.WriteLine("N49Progress: ran its work to 100% and closed");

        // The remaining connections close before the session they were opened from.
        manual.Close();
        accpac.Close();
        session.Session.Close();
    }
}
