using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Connect.Tests.Service;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Settings.ODBC;
using Xunit;

namespace Connect.Tests.Settings
{
    /// <summary>UpdateSettings (120), TestSettings (121) and RetrieveSettings (122) run as the service joins them.</summary>
    public class SettingsJobsTests : IDisposable
    {
        /// <summary>
        /// Request template: {0} is the source name, {1} the job number (120, 121 or 122) and {2}
        /// any extra elements placed before the closing XML tag.
        /// </summary>
        const string Command = "<XML><SOURCE>{0}</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>{1}</TYPE>{2}</XML>";
        readonly Portal portal;
        /// <summary>
        /// Captured at field initialization, before the constructor changes directory, so Dispose
        /// can restore it.
        /// </summary>
        readonly string cwd = Directory.GetCurrentDirectory();

        public SettingsJobsTests()
        {
            SqlStandIn.Start();
            portal = new Portal();
            Directory.CreateDirectory(Path.Combine(portal.Folder, "Export")); // the Adagio source's export folder, beside the service
            Directory.SetCurrentDirectory(portal.Folder);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(cwd);
            portal.Dispose();
        }

        /// <summary>
        /// Runs job 121 with no extra body for the given source and returns the reply's text,
        /// "Success" or "Failed: " followed by a reason.
        /// </summary>
        string Test(string source) => portal.Run(source, string.Format(Command, source, 121, "")).DocumentElement.InnerText;

        [Fact]
        public void UpdateSettingsSavesTheSourceSignsOnAgainAndRetrieveShowsIt()
        {
            var accpac = (AccpacServerOptions)portal.Source("Accpac");
            var session = accpac.Session;
            string fields = "<LIST><FIELD><NAME>PaymentCode</NAME><VALUE>CC</VALUE></FIELD><FIELD><NAME>SageUserPassword</NAME><VALUE>**</VALUE></FIELD>"
                + "<FIELD><NAME>SqlUserPassword</NAME><VALUE>Other1</VALUE></FIELD></LIST><BANKINFO><CURRENCY>CAD</CURRENCY><BANKCODE>TDCAD</BANKCODE></BANKINFO>";

            Assert.Equal("Success", portal.Run("Accpac", string.Format(Command, "Accpac", 120, fields)).DocumentElement.InnerText);

            // Saving signs the source on again: it ends up signed in with a session object other
            // than the one held before.
            Assert.True(accpac.SignedIn);
            Assert.NotSame(session, accpac.Session);
            var saved = (AccpacServerOptions)WebConnectSettings.GetServerSettings().Find(s => s.SettingsType == WebConnectSettingsType.Accpac);
            Assert.Equal("CC", Encryptor.Decrypt(saved.CardPaymentCode));
            // The "**" sent for SageUserPassword leaves the stored password as it was.
            Assert.Equal("ADMIN", Encryptor.Decrypt(saved.Password));
            // The SQL password is compared as stored, with no Decrypt.
            Assert.Equal("Other1", saved.DatabaseSettings.DatabasePassword);
            Assert.Equal("TDCAD", saved.BanksInfo.GetBankCode("CAD"));
            var result = portal.Run("Accpac", "<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>122</TYPE><PAGE>1,1</PAGE></XML>").SelectSingleNode("XML/LIST/RESULT");
            Assert.Equal("CC", result["PaymentCode"].InnerText);
            Assert.Equal("TDCAD", result.SelectSingleNode("BankInfos/Bank[Currency='CAD']/BankCode").InnerText);
            // The retrieved record carries neither the SQL password's value nor any element whose
            // name contains "Password".
            Assert.DoesNotContain("Other1", result.OuterXml);
            Assert.Null(result.SelectSingleNode("*[contains(name(), 'Password')]"));
        }

        [Fact]
        public void ABodyEndingInAZeroByteIsRead()
        {
            // this request encrypts to a body whose last byte is 0, which the reader trims
            Assert.Equal("Success", portal.Run("Accpac", string.Format(Command, "Accpac", 121, "") + "\n").DocumentElement.InnerText);
        }

        [Theory]
        [InlineData("Accpac", "Unable to connect to Sql.")]
        [InlineData("Adagio", "Login failed for user 'sa'.")]
        [InlineData("MSSQL", "Login failed for user 'sa'.")]
        public void TestSettingsAnswersSuccessOrTheFailingDatabaseLogin(string source, string reason)
        {
            Assert.Equal("Success", Test(source));

            // The change goes straight into the live source object without saving, and the next
            // run already sees it.
            portal.Source(source).DatabaseSettings.DatabasePassword = "Wrong1";

            string answer = Test(source);
            Assert.StartsWith("Failed: ", answer);
            Assert.Contains(reason, answer);
        }

        [Fact]
        public void TestSettingsFailsOnAWrongSageOrOdbcPassword()
        {
            Assert.Equal("Success", Test("ODBC"));
            var odbc = (ODBCSettings)portal.Source("ODBC");
            // Keeps the first parameter and replaces the second with an encrypted "Pwd" key
            // holding an encrypted "Wrong1".
            odbc.Parameters = new List<KeyValuePair<string, string>> { odbc.Parameters[0], new KeyValuePair<string, string>(Encryptor.Encrypt("Pwd"), Encryptor.Encrypt("Wrong1")) };
            Assert.StartsWith("Failed: Unable to connect with ODBC credentials.", Test("ODBC"));

            var accpac = (AccpacServerOptions)portal.Source("Accpac");
            // The source is stopped before its password changes and started again once the
            // password is restored, and the final assertion confirms it signed back in.
            accpac.Stop();
            accpac.Password = Encryptor.Encrypt("WRONG");
            Assert.StartsWith("Failed: Unable to sign in to Sage.", Test("Accpac"));
            accpac.Password = Encryptor.Encrypt("ADMIN");
            accpac.Start();
            Assert.True(accpac.SignedIn);
        }
    }
}
