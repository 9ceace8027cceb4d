/*
 * Starts a real ServerManager on a free loopback port, in a temp folder with its own copy of
 * PortalSetup.xml, and talks to it as a client would. The client sends an 8-digit ASCII length and
 * the encrypted request, then reads the encrypted answer until the service closes the socket. The
 * tests cover the settings query (TYPE 122), the answers for an unknown source, a wrong key and a
 * cut-off body, and a settings update (TYPE 120) that repairs a source that failed to start. The
 * constructor sets the settings path before Start, so the manager reads the copied file. Dispose
 * restores the working directory and the static settings path, then deletes the folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using LorraTo;
using LorraTo.Security;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Settings.ODBC;
using Xunit;

namespace Connect.Tests.Service
{
    /// <summary>
    /// ServerManager started as AccpacService.OnStart starts it, on the PortalSetup.xml that ships with the service
    /// (copied to a temp folder), answering a client over a real socket on 127.0.0.1.
    /// </summary>
    public class ServerManagerTests : IDisposable
    {
        /// <summary>
        /// {0} takes the source name, and PAGE 1,1 asks for a single row.
        /// </summary>
        const string Request = "<XML><SOURCE>{0}</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>122</TYPE><PAGE>1,1</PAGE></XML>";
        readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly ServerManager manager = new ServerManager();
        readonly int port;
        /// <summary>
        /// Both are saved so Dispose can restore them, because OptionsLocation is static and shared
        /// by every test.
        /// </summary>
        readonly string cwd = Directory.GetCurrentDirectory(), options = WebConnectSettings.OptionsLocation;

        public ServerManagerTests()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder); // as AccpacService does: the answer to a body it cannot decrypt leaves a file there
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(folder, "data"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PortalSetup.xml"), Path.Combine(folder, "PortalSetup.xml"));
            WebConnectSettings.OptionsLocation = Path.Combine(folder, "PortalSetup.xml");
            port = FreePort();
            SqlStandIn.Start();
            manager.OnError += (s, e) => { };
            manager.Start(port);
        }

        public void Dispose()
        {
            manager.Stop();
            Directory.SetCurrentDirectory(cwd);
            WebConnectSettings.OptionsLocation = options;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RetrieveSettingsAnswersTheAccpacSettings()
        {
            var result = Send(string.Format(Request, "Accpac")).SelectSingleNode("XML/LIST/RESULT");

            Assert.Equal("Accpac", result["ConnectionName"].InnerText);
            Assert.Equal("ADMIN", result["SageUserName"].InnerText);
            Assert.Equal("SAMLTD", result["CompanyId"].InnerText);
            Assert.Equal("Sample Company Ltd.", result["OrgName"].InnerText);
            Assert.Equal("127.0.0.1,14330", result["SqlServerName"].InnerText);
            Assert.Equal("127.0.0.1", result["AcceptedIP"].InnerText);
        }

        [Fact]
        public void UnknownSourceOtherKeyAndCutBodyAnswerErrors()
        {
            Assert.Equal("Unable to find Connect option Nowhere", Send(string.Format(Request, "Nowhere")).SelectSingleNode("XML/ERROR").InnerText);
            // The body is encrypted with the ASCII bytes of OTHERKEY, while the answer is still
            // decrypted with the real key. Only a non-empty error is required.
            Assert.NotEmpty(Send(string.Format(Request, "Accpac"), "OTHERKEY").SelectSingleNode("XML/ERROR").InnerText);
            // Dropping the closing tag makes the body incomplete XML, and the error ends with " is
            // incomplete."
            string cut = string.Format(Request, "Accpac").Replace("</XML>", "");
            Assert.EndsWith(" is incomplete.", Send(cut).SelectSingleNode("XML/ERROR").InnerText);
        }

        [Fact]
        public void UpdateSettingsMendsAnAccpacSourceThatDidNotStart()
        {
            // Both the Accpac password and the ODBC DSN are broken and saved before a second
            // manager starts, so that manager begins with sources that fail. Its errors arrive on
            // its own threads and are gathered under a lock.
            var accpac = (AccpacServerOptions)WebConnectSettings.GetServerSettings().Find(s => s.SettingsType == WebConnectSettingsType.Accpac);
            accpac.Password = Encryptor.Encrypt("WRONG");
            accpac.Save();
            var odbc = (ODBCSettings)WebConnectSettings.GetServerSettings().Find(s => s.SettingsType == WebConnectSettingsType.ODBC);
            odbc.DSN = Encryptor.Encrypt("NOSUCH");
            odbc.Save();
            var errors = new StringBuilder();
            var other = new ServerManager();
            other.OnError += (s, e) => { lock (errors) errors.AppendLine(e.Exception.Message); };
            int otherPort = FreePort();
            other.Start(otherPort);
            try
            {
                string update = "<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>120</TYPE><LIST><FIELD><NAME>SageUserPassword</NAME><VALUE>ADMIN</VALUE></FIELD></LIST></XML>";
                // TYPE 120 with SageUserPassword ADMIN answers "Success" on the manager whose
                // Accpac source did not start.
                Assert.Equal("Success", Send(otherPort, update).DocumentElement.InnerText);
                string query = "<XML><SOURCE>MSSQL</SOURCE><INPUTTYPE>0</INPUTTYPE><TYPE>1</TYPE><VIEW>ARCUS</VIEW><LIST><FIELD><NAME>CUSTNAME</NAME></FIELD></LIST><PARAM>IDCUST = 'C1003'</PARAM><KEY>IDCUST</KEY><PAGE>1,1</PAGE></XML>";
                Assert.Equal("Lakeside Wholesale", Send(otherPort, query).SelectSingleNode("//CUSTNAME").InnerText);
                lock (errors) Assert.DoesNotContain("StubPass1", errors.ToString());
            }
            finally
            {
                other.Stop();
            }
            // The settings are reloaded from the file after Stop, so the check reads what the
            // update saved.
            accpac = (AccpacServerOptions)WebConnectSettings.GetServerSettings().Find(s => s.SettingsType == WebConnectSettingsType.Accpac);
            Assert.Equal("ADMIN", Encryptor.Decrypt(accpac.Password));
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is read back before the listener is
            // stopped.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        /// <summary>Connects once the listener is up, sends the 8-digit length and the encrypted body, then reads the encrypted answer to the end.</summary>
        XmlDocument Send(string xml, string key = null)
        {
            return Send(port, xml, key);
        }

        /// <summary>The answer of the service listening on port (read to the end), for the XML a client sends with key (the settings' own when null).</summary>
        public static XmlDocument Send(int port, string xml, string key = null)
        {
            byte[] body = WebEncryptor.EncryptFromString(xml, key == null ? WebConnectSettings.GetRealKey() : Encoding.ASCII.GetBytes(key));
            var client = new TcpClient { ReceiveTimeout = 40000 };
            // Connect is retried 100 ms apart. The filter catches failures while i is 0 to 49, so
            // the 51st failure is thrown.
            for (int i = 0; !client.Connected; i++)
            {
                try { client.Connect("127.0.0.1", port); }
                catch (SocketException) when (i < 50) { System.Threading.Thread.Sleep(100); }
            }
            using (client)
            {
                var stream = client.GetStream();
                // The length goes as eight decimal digits; for example, a 352-byte body sends
                // "00000352".
                stream.Write(Encoding.ASCII.GetBytes(body.Length.ToString("00000000")), 0, 8);
                stream.Write(body, 0, body.Length);
                var answer = new MemoryStream();
                // CopyTo reads until the service closes the connection, and each read is bounded
                // by the 40-second ReceiveTimeout.
                stream.CopyTo(answer);
                var doc = new XmlDocument();
                // The answer is always decrypted with the settings' key, even when the request
                // used another.
                doc.LoadXml(WebEncryptor.DecryptToString(answer.ToArray(), WebConnectSettings.GetRealKey()));
                return doc;
            }
        }
    }
}
