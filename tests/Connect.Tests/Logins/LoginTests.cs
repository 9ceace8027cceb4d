/*
 * Tests portal login requests against the login tables in the company database. TYPE 200 logs in,
 * 201 changes a password, 202 asks for a reset token by email, and 203 resets with that token. The
 * last test covers the gate in front of ordinary requests sent to a ServerManager. Almost every
 * test begins with AddJane, which builds the tables, shows that the user is refused before import,
 * imports the user and logs in. Request builds the envelope, and Login and Token return the
 * XML/LOGIN text: an id, a token, or "Failed".
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Connect.Tests.Service;
using LorraTo;
using LorraTo.Authentication;
using LorraTo.Security;
using LorraTo.Settings;
using Xunit;

namespace Connect.Tests.Logins
{
    /// <summary>
    /// Portal logins (TYPE 200-203) kept in the company database on the SQL Server stand-in, and the login gate that
    /// ConnectionWorker puts before other requests.
    /// </summary>
    public class LoginTests : IDisposable
    {
        const string source = "MSSQL"; // the login bridges read any source's DatabaseSettings alike
        readonly Portal portal = new Portal();

        public LoginTests()
        {
            SqlStandIn.Start();
            System.Data.SqlClient.SqlConnection.ClearAllPools(); // a pooled connection still holds the last test's database file
        }

        public void Dispose()
        {
            portal.Dispose();
        }

        static string Request(string source, int type, string login)
        {
            return $"<XML><SOURCE>{source}</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>{type}</TYPE><LOGIN>{login}</LOGIN></XML>";
        }

        /// <summary>Makes the tables as the setup tool does, answers a login request, then imports jane / secret as the users form does.</summary>
        string AddJane(string source)
        {
            // Initialize creates the tables. Logging in before Import answers "Failed", so a login
            // that is not in the table is refused.
            var logins = new N49Login(portal.Source(source).DatabaseSettings);
            logins.Initialize();
            Assert.Equal("Failed", Login(source, "jane", "secret"));
            // Logins has four slots. The LOGIN1 sent in requests matches the first slot, and the
            // others are left empty.
            logins.Import(new[] { new N49Login { Logins = new[] { "jane", "", "", "" }, Password = "secret", Email = "jane@smith.example" } });
            return Login(source, "jane", "secret");
        }

        string Login(string source, string login1, string password)
        {
            return portal.Run(source, Request(source, 200, $"<LOGIN1>{login1}</LOGIN1><PASSWORD>{password}</PASSWORD>")).SelectSingleNode("XML/LOGIN").InnerText;
        }

        string Token(string source, string email)
        {
            return portal.Run(source, Request(source, 202, $"<LOGIN1>jane</LOGIN1><EMAIL>{email}</EMAIL>")).SelectSingleNode("XML/LOGIN").InnerText;
        }

        [Fact]
        public void LoginAnswersTheUsersId()
        {
            // The first user imported gets ID 1.
            Assert.Equal("1", AddJane(source));
        }

        [Fact]
        public void LoginThroughAnInstructionCopiesTheUser()
        {
            AddJane(source);
            // The instruction maps ARCUS rows to logins, using IDCUST as the login, EMAIL as the
            // email and PHONE as the default password.
            new N49Login(portal.Source(source).DatabaseSettings).SaveN49LoginInstructions(new N49LoginInstruction { Type = "Customer", TableName = "ARCUS", Login1ColumnName = "IDCUST", EmailColumnName = "EMAIL", DefaultPasswordColumnName = "PHONE" });

            XmlNode answer = portal.Run(source, Request(source, 200, "<LOGIN1>C1002</LOGIN1><PASSWORD>555-0102</PASSWORD>")).SelectSingleNode("XML/LOGIN");

            // A customer row logging in with its phone number is copied in as user 2 and marked
            // NEW. Later logins with the same values return the same id.
            Assert.Equal("2", answer["ID"].InnerText);
            Assert.NotNull(answer["NEW"]);
            Assert.Equal("2", Login(source, "C1002", "555-0102"));
        }

        [Fact]
        public void ChangePasswordLogsInWithTheNewOne()
        {
            AddJane(source);

            // A change-password request answers with the user's id under XML/LOGIN/ID. The new
            // password then works and the old one is refused.
            XmlDocument answer = portal.Run(source, Request(source, 201, "<LOGIN1>jane</LOGIN1><OLDPASSWORD>secret</OLDPASSWORD><NEWPASSWORD>better</NEWPASSWORD>"));

            Assert.Equal("1", answer.SelectSingleNode("XML/LOGIN/ID").InnerText);
            Assert.Equal("1", Login(source, "jane", "better"));
            Assert.Equal("Failed", Login(source, "jane", "secret"));
        }

        [Fact]
        public void ResetSetsThePasswordOfTheRequestedToken()
        {
            AddJane(source);
            // Importing the same login again without an Email still leaves an address that the
            // token request below matches.
            new N49Login(portal.Source(source).DatabaseSettings).Import(new[] { new N49Login { Logins = new[] { "jane", "", "", "" }, Password = "secret" } });
            string token = Token(source, "jane@smith.example");

            XmlDocument answer = portal.Run(source, Request(source, 203, $"<TOKEN>{token}</TOKEN><PASSWORD>fresh</PASSWORD>"));

            Assert.Equal("1", answer.SelectSingleNode("XML/LOGIN/ID").InnerText);
            Assert.Equal("1", Login(source, "jane", "fresh"));
        }

        [Fact]
        public void WrongPasswordOldPasswordEmailOrTokenIsRefused()
        {
            AddJane(source);

            Assert.Equal("Failed", Login(source, "jane", "wrong"));
            // Four empty login slots are refused even with the correct password.
            Assert.Equal("Failed", new N49Login(portal.Source(source).DatabaseSettings).Login(new[] { "", "", "", "" }, "secret").SelectSingleNode("XML/LOGIN").InnerText);
            Assert.Equal("Failed", portal.Run(source, Request(source, 201, "<LOGIN1>jane</LOGIN1><OLDPASSWORD>wrong</OLDPASSWORD><NEWPASSWORD>better</NEWPASSWORD>")).SelectSingleNode("XML/LOGIN").InnerText);
            new N49Login(portal.Source(source).DatabaseSettings).Import(new[] { new N49Login { Logins = new[] { "john", "", "", "" }, Password = "other", Email = "john@smith.example" } });
            // ID 1 with the second user's password is refused, so the old password is checked
            // against the user that ID names.
            Assert.Equal("Failed", portal.Run(source, Request(source, 201, "<ID>1</ID><OLDPASSWORD>other</OLDPASSWORD><NEWPASSWORD>better</NEWPASSWORD>")).SelectSingleNode("XML/LOGIN").InnerText);
            Assert.Equal("Failed", Token(source, "other@smith.example"));
            Assert.Equal("Failed", portal.Run(source, Request(source, 203, "<TOKEN>not-a-token</TOKEN><PASSWORD>fresh</PASSWORD>")).SelectSingleNode("XML/LOGIN").InnerText);
            // The original password still works, so none of the refused requests changed the user.
            Assert.Equal("1", Login(source, "jane", "secret"));
        }

        [Fact]
        public void GateRefusesAWrongLoginDoesNoWorkAndTheLogMasksThePassword()
        {
            AddJane("MSSQL");
            // A format template: {0} is filled with the password, and the request sets CUSTNAME
            // for customer C1003.
            string update = "<XML><SOURCE>MSSQL</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>1</TYPE><VIEW>ARCUS</VIEW><LIST><FIELD><NAME>CUSTNAME</NAME><VALUE>'Gated'</VALUE></FIELD></LIST>"
                + "<PARAM>IDCUST = 'C1003'</PARAM><LOGIN><LOGIN1>jane</LOGIN1><PASSWORD>{0}</PASSWORD></LOGIN></XML>";
            string query = "<XML><SOURCE>MSSQL</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>1</TYPE><VIEW>ARCUS</VIEW><LIST><FIELD><NAME>CUSTNAME</NAME></FIELD></LIST><PARAM>IDCUST = 'C1003'</PARAM><KEY>IDCUST</KEY><PAGE>1,1</PAGE></XML>";
            var log = new StringBuilder();
            var manager = new ServerManager();
            // The log is appended to and read under the same lock.
            manager.OnMessage += (s, e) => { lock (log) log.AppendLine(e.Message); };
            int port = ServerManagerTests.FreePort();
            manager.Start(port);
            try
            {
                // A wrong login gets only "Failed" back. The query, run through the Portal and not
                // through the gate, shows the customer name unchanged.
                Assert.Equal("<XML><LOGIN>Failed</LOGIN></XML>", ServerManagerTests.Send(port, string.Format(update, "wrong")).DocumentElement.OuterXml);
                Assert.Equal("Lakeside Wholesale", portal.Run("MSSQL", query).SelectSingleNode("//CUSTNAME").InnerText);
                ServerManagerTests.Send(port, string.Format(update, "secret"));
                Assert.Equal("Gated", portal.Run("MSSQL", query).SelectSingleNode("//CUSTNAME").InnerText);
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion fails.
                manager.Stop();
            }
            string text;
            lock (log) text = log.ToString();
            // The logged request shows the PASSWORD element masked, and the correct password
            // appears nowhere in the text.
            Assert.Contains("<PASSWORD>*****</PASSWORD>", text);
            Assert.DoesNotContain("secret", text);
        }
    }
}
