// Runs the jobs of Veltato.Sage300.Core on the stand-ins: the SQL Server stand-in must be listening on 127.0.0.1,14330
// (README, Examples). Each step prints what the library gave back.
using System;
using System.Data;
using System.IO;
using AccpacCOMAPI;
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Connection;
using Veltato.Sage300.Core.ExtensionMethods;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Core.SuperViews;
using Veltato.Sage300.Core.SuperViews.AP.Invoices;
using Veltato.Sage300.Core.SuperViews.AP.Payments;
using Veltato.Sage300.Core.SuperViews.AP.Vendors;
using Veltato.Sage300.Core.SuperViews.AR.CustomerGroups;
using Veltato.Sage300.Core.SuperViews.AR.Customers;
using Veltato.Sage300.Core.SuperViews.AR.Receipts;
using Veltato.Sage300.Core.SuperViews.GL.Accounts;
using Veltato.Sage300.Core.SuperViews.IC.BOM;
using Veltato.Sage300.Core.SuperViews.IC.Items;
using Veltato.Sage300.Core.SuperViews.IC.LocationDetails;
using Veltato.Sage300.Core.SuperViews.IC.OptionalFields;
using Veltato.Sage300.Core.SuperViews.IC.Pricing;
using Veltato.Sage300.Core.SuperViews.IC.ReorderQuantities;
using Veltato.Sage300.Core.SuperViews.OE.Orders;
using Veltato.Sage300.Core.SuperViews.PO.PurchaseOrders;
using Veltato.Sage300.Core.SuperViews.PO.VendorContractCosts;
using Veltato.Sage300.Core.SuperViews.YP;

/// <summary>
/// Runs the jobs of the Core library in sequence on one session and prints what each gave back.
/// </summary>
static class Program
{
    static void Main()
    {
        // Session and connection info: sign on to SAMLTD, then read its database from the system view AS0020.
        AccpacSession session = Sage300Session.GetSession("ADMIN", "ADMIN", "SAMLTD");
        // The version and install directory come from static Sage300Session calls, not from the
        // session object.
        Console.WriteLine("Session: company {0}, Sage 300 {1} in {2}", session.CompanyID, Sage300Session.GetVersionNumber(), Sage300Session.GetInstallDirectory());
        var info = new Sage300ConnectionInfo(session);
        // The connection info reads the company database's server, name, type and ODBC flag from
        // the session.
        Console.WriteLine("Connection info: DATABASE {0} -> server {1}, database {2}, type {3}, ODBC {4}", info.DBName, info.Server, info.Location, info.DBType, info.IsODBC);

        // ConnectionBuilder: the SQL login is kept in Veltato\connect.dat under the Sage 300 programs folder.
        ConnectionBuilder.SetStoredCredentials("sa", "StubPass1");
        // The builder's concrete type is chosen from the connection info, and its type name is
        // printed.
        ConnectionBuilder builder = ConnectionBuilder.GetConnectionBuilder(info);
        // The password is masked before the connection string is printed.
        Console.WriteLine("{0}: {1}", builder.GetType().Name, builder.GetConnectionString().Replace("StubPass1", "***"));
        IDbConnection connection = Sage300Session.GetIDbConnection();
        var data = new DataSet();
        // Fills a DataSet through the session's connection. Each customer row is then printed with
        // the connection's type name.
        Sage300Session.GetIDbDataAdapter("SELECT IDCUST, CUSTNAME FROM ARCUS", connection).Fill(data);
        foreach (DataRow row in data.Tables[0].Rows)
            Console.WriteLine("  ARCUS over {0}: {1} {2}", connection.GetType().Name, row["IDCUST"], row["CUSTNAME"]);

        // Each super view opens its views and composes them.
        ASuperView[] superViews = {
            new APInvoices(session), new APPayments(session), new APVendors(session), new ARCustomerGroups(session), new ARCustomers(session),
            new ARReceipts(session), new GLAccounts(session), new ICBOM(session), new ICItems(session), new ICLocationDetails(session),
            new ICOptionalFields(session), new ICPricing(session), new ICReorderQuantities(session), new OECreateOrderFromExistingOrders(session),
            new OEOrders(session), new POPurchaseOrders(session), new PORequisitions(session), new POVendorContractCosts(session), new YPProcessingCodes(session) };
        foreach (ASuperView superView in superViews)
        {
            // Each super view's parent view was opened and composed in its constructor.
            AccpacView view = superView.GetDataSource(superView.ParentViewId);
            // An empty filter browses all records. Fetch then reads the first record, and "(none)"
            // is printed when there is none.
            view.Browse("", true);
            Console.WriteLine("Super view {0,-32} {1}: {2} fields, first record {3}", superView.GetType().Name, view.ViewID, view.Fields.Count,
                view.Fetch() ? view.Fields.get_FieldByIndex(0).Value : "(none)");
        }

        // ErrorManager: the errors the session holds after a failed call, then an exception of the code's own.
        var errors = new ErrorManager();
        try
        {
            AccpacView missing;
            // Opening an unknown view ID throws, which gives the error manager session errors to
            // collect.
            superViews[0].DBLink.OpenView("XX0000", out missing);
        }
        catch (Exception ex)
        {
            // Passing the session collects the errors the session holds about the failed call,
            // along with the exception.
            errors.AddError(ex, session);
        }
        errors.AddError(new InvalidOperationException("An error of the example's own"));
        foreach (N49Message message in errors.Messages)
            Console.WriteLine("ErrorManager: {0}: {1}", message.Type, message.Title);

        // The logging extension writes the messages to logs\yyyy.MM.dd.log under the folder it is given.
        string folder = Path.Combine(Path.GetTempPath(), "veltato-core-example");
        // The folder is deleted first so only this run's log files are listed below.
        if (Directory.Exists(folder))
            Directory.Delete(folder, true);
        var log = new LoggingExtension(folder);
        // Writes each collected message, then a detail line, into dated files under logs in the
        // folder.
        log.Write(errors.Messages);
        log.Write("Example finished", LogType.Detail);
        foreach (string file in Directory.GetFiles(Path.Combine(folder, "logs")))
            Console.WriteLine("Log {0}:{1}{2}", file, Environment.NewLine, File.ReadAllText(file).TrimEnd());

        // Sage300DateFormatter.
        var date = new DateTime(2025, 6, 5, 14, 37, 12, 450);
        // Formats one date several ways, parses Accpac date and time strings back, and counts work
        // days in a month.
        Console.WriteLine("Dates: {0} | {1} | {2} | {3} | {4} | {5} | {6} work days in June 2025",
            Sage300DateFormatter.FormatDate(date, "-"), Sage300DateFormatter.FormatDate(date, Sage300DateFormatter.DateFormat.DDMMYYYY, "/"),
            Sage300DateFormatter.DateTimeToAccpacDate(date), Sage300DateFormatter.DateTimeToAccpacTime(date),
            Sage300DateFormatter.AccpacDateTimeToDateTime("20250605", "14371245"), Sage300DateFormatter.AccpacDataSourceDateToDateTime("05/06/2025").ToString("yyyy-MM-dd"),
            Sage300DateFormatter.WorkDays(2025, 6));
    }
}
