/*
 * Calls Veltato.Sage300.Core directly to check connection info, the stored-credential connection
 * and data adapter, error collection and logging, and date conversion. The class fixture supplies
 * a data folder. The constructor puts that folder in SAGE300_STUB_DATA before GetSession runs, and
 * starts SqlStandIn so the adapter query has a server. Each test gets a new session signed on as
 * ADMIN to SAMLTD.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using AccpacCOMAPI;
using Connect.Tests.Sage300Core;
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Connection;
using Veltato.Sage300.Core.ExtensionMethods;
using Veltato.Sage300.Core.Messages;
using Xunit;

namespace Connect.Tests.Libraries
{
    /// <summary>Veltato.Sage300.Core's own jobs (L2) on the Sage 300 and SQL Server stand-ins.</summary>
    public class Sage300CoreTests : IClassFixture<Sage300StubFolder>
    {
        readonly AccpacSession session;

        public Sage300CoreTests(Sage300StubFolder stub)
        {
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", stub.Folder);
            SqlStandIn.Start();
            session = Sage300Session.GetSession("ADMIN", "ADMIN", "SAMLTD");
        }

        [Fact]
        public void ConnectionInfoAndBuilderReachTheCompanyDatabase()
        {
            var info = new Sage300ConnectionInfo(session);
            // Server is the SQL host and port, and Location is the company database name.
            Assert.Equal(new[] { "localhost,14330", "SAMLTD" }, new[] { info.Server, info.Location });
            Assert.Equal(Sage300ConnectionInfo.DatabaseType.MSSQL, info.DBType);

            // The SQL login is stored before the connection is requested, and the data adapter
            // then reads ARCUS through that connection.
            ConnectionBuilder.SetStoredCredentials("sa", "StubPass1");
            IDbConnection connection = Sage300Session.GetIDbConnection();
            var data = new DataSet();
            Sage300Session.GetIDbDataAdapter("SELECT CUSTNAME FROM ARCUS WHERE IDCUST = 'C1001'", connection).Fill(data);
            Assert.Equal("Harbor Hardware", data.Tables[0].Rows[0][0]);
        }

        [Fact]
        public void SessionErrorsGoThroughErrorManagerIntoTheLog()
        {
            var errors = new ErrorManager();
            AccpacDBLink link = session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_READWRITE);
            AccpacView view;
            // Opening an unknown view fails. Record.Exception catches the failure so it can be
            // passed to AddError with the session, instead of ending the test.
            Exception ex = Record.Exception(() => link.OpenView("XX0000", out view));
            errors.AddError(ex, session);

            N49Message message = Assert.Single(errors.Messages);
            Assert.Equal(N49Message.MessageType.Error, message.Type);
            Assert.Contains("XX0000", message.Message);
            // After AddError, ErrorManager holds exactly one error message naming the view, and
            // the session's own error list is empty.
            Assert.Equal(0, session.Errors.Count);

            // A random temp folder keeps runs apart. LoggingExtension writes exactly one .log file
            // under its "logs" subfolder, and the folder is deleted afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "corelog-" + Path.GetRandomFileName());
            new LoggingExtension(folder).Write(errors.Messages);
            Assert.Contains("XX0000", File.ReadAllText(Directory.GetFiles(Path.Combine(folder, "logs"), "*.log").Single()));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DateFormatterConvertsBetweenSageAndDotNetForms()
        {
            // The date is 2025-06-05 14:37:12.450. The Accpac time form is HHMMSS plus hundredths,
            // so 450 ms becomes "45".
            var date = new DateTime(2025, 6, 5, 14, 37, 12, 450);
            Assert.Equal("05/06/2025", Sage300DateFormatter.FormatDate(date, Sage300DateFormatter.DateFormat.DDMMYYYY, "/"));
            Assert.Equal("2025-06-05", Sage300DateFormatter.FormatDate(date, "-"));
            Assert.Equal("20250605", Sage300DateFormatter.DateTimeToAccpacDate(date));
            Assert.Equal("14371245", Sage300DateFormatter.DateTimeToAccpacTime(date));
            // Reading "14371245" back gives the time with 0 ms, so the hundredths are dropped on
            // the way in. An Accpac date of "0" maps to DateTime.MinValue.
            Assert.Equal(date.AddMilliseconds(-450), Sage300DateFormatter.AccpacDateTimeToDateTime("20250605", "14371245"));
            Assert.Equal(DateTime.MinValue, Sage300DateFormatter.AccpacDateToDateTime("0"));
            Assert.Equal(new DateTime(2025, 6, 5), Sage300DateFormatter.AccpacDataSourceDateToDateTime("05/06/2025"));
            // June 2025 starts on a Sunday and has 30 days. Its Monday-to-Friday days are 4 full
            // weeks (20) plus Monday the 30th, which makes 21.
            Assert.Equal(21, Sage300DateFormatter.WorkDays(2025, 6));
        }
    }
}
