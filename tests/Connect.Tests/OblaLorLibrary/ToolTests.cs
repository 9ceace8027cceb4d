/*
 * Exercises query-builder DELETE text, a loopback SocketCommunicator pair, Encryptor keys,
 * DateFormatter conversions, IniFile lookups and RegistryMgr subkeys, each in its own test with no
 * database or session. Every test builds its own objects, and the temp files and registry key
 * names are made unique with GUIDs.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using OblaLor;
using OblaLor.PortCommunication;
using OblaLor.QueryBuilder;
using OblaLor.Tools;
using Xunit;

namespace Connect.Tests.OblaLorLibrary
{
    /// <summary>003's tools that need no host: the query builder's delete statement, the socket communicator, Encryptor, DateFormatter, IniFile, RegistryMgr.</summary>
    public class ToolTests
    {
        static WhereCondition IdIs(string id)
        {
            return new WhereCondition(new DataParam("ID", id, TypeCode.String), WhereCondition.WhereOperator.EQUAL);
        }

        [Fact]
        public void TheQueryBuilderWritesADeleteStatement()
        {
            Query delete = new Query(false) { TableName = "N49T" };
            delete.AddWhereCondition(IdIs("A1"));
            Assert.Equal("DELETE FROM N49T WHERE \"ID\" = 'A1'", delete.Delete().ToString());
            // A string converts implicitly to a Query. TableName is set so that Delete() names the
            // table, and the DELETE it builds ignores the SELECT text.
            Query fromText = "SELECT * FROM N49T";
            fromText.TableName = "N49T";
            fromText.AddWhereCondition(IdIs("A1"));
            Assert.Equal("DELETE FROM N49T WHERE \"ID\" = 'A1'", fromText.Delete().ToString());
        }

        [Fact]
        public void TheSocketCommunicatorSendsToItselfOverTheLoopback()
        {
            // A port that ServerManagerTests finds free, so that Listen does not collide.
            int port = Service.ServerManagerTests.FreePort();
            SocketCommunicator server = new SocketCommunicator(), client = new SocketCommunicator();
            ManualResetEvent received = new ManualResetEvent(false);
            string text = null;
            int length = 0;
            // The handler runs on the receiving side, so it hands its results over through the
            // event. Null padding is trimmed, and the length of 5 shows the buffer held exactly
            // the bytes sent.
            server.OnReceiveData += (s, e) => { text = Encoding.UTF8.GetString(e.Data).TrimEnd('\0'); length = e.Data.Length; received.Set(); };
            server.Listen(port);
            Assert.True(client.Connect("127.0.0.1", port));
            client.Send(Encoding.UTF8.GetBytes("hello"));
            // Waits at most 5000 ms for the handler, so a lost message fails the test rather than
            // hanging it.
            Assert.True(received.WaitOne(5000));
            Assert.Equal("hello", text);
            Assert.Equal(5, length);
            server.Close();
        }

        [Fact]
        public void TheEncryptorRoundTripsOnlyWithItsOwnKey()
        {
            string secret = new Encryptor().Encrypt("StubPass1");
            Assert.NotEqual("StubPass1", secret);
            Assert.Equal("StubPass1", new Encryptor().Decrypt(secret));
            // A different key does not give back the text.
            Assert.NotEqual("StubPass1", new Encryptor("OTHERKEY").Decrypt(secret));
        }

        [Fact]
        public void TheDateFormatterConvertsAccpacDatesAndCountsWorkDays()
        {
            DateTime day = new DateTime(2024, 3, 5, 13, 5, 9);
            // 5 March 2024 formats as 05/03/2024. The Accpac form is yyyymmdd, 20240305, and
            // reading it back keeps only the date, dropping 13:05:09.
            Assert.Equal("05/03/2024", DateFormatter.FormatDate(day, DateFormatter.DateFormat.DDMMYYYY, "/"));
            Assert.Equal("20240305", DateFormatter.DateTimeToAccpacDate(day));
            Assert.Equal(day.Date, DateFormatter.AccpacDateToDateTime("20240305"));
            // "0" gives DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, DateFormatter.AccpacDateToDateTime("0"));
            // February 2024 has 29 days from a Thursday: the 20 weekdays of 1–28 plus Thursday the
            // 29th make 21.
            Assert.Equal(21, DateFormatter.WorkDays(2024, 2)); // March 1st, a Friday, is not February's
        }

        [Fact]
        public void TheIniFileReadsDottedPaths()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<SETTINGS><DATABASE><SERVER>127.0.0.1,14330</SERVER></DATABASE></SETTINGS>");
            IniFile ini = IniFile.GetInstance(file);
            // The dotted path is matched against SERVER although it is written "server", so the
            // lookup ignores case.
            Assert.Equal("127.0.0.1,14330", ini.GetFieldValue("DATABASE.server"));
            // A missing element gives an empty string.
            Assert.Equal(string.Empty, ini.GetFieldValue("DATABASE.PORT"));
        }

        [Fact]
        public void TheRegistryMgrDeletesASavedSubkeyAndNothingBeforeASave()
        {
            // A GUID in the key name keeps runs apart.
            RegistryMgr registry = new RegistryMgr("N49Test" + Guid.NewGuid().ToString("N"));
            registry.DeleteSubKey("Grid"); // nothing saved yet
            registry.SetRegistryValue("Grid", "WIDTH", 120);
            // The last argument is the default, returned once the subkey is deleted.
            Assert.Equal(120, registry.GetRegistryValue("Grid", "WIDTH", 0));
            registry.DeleteSubKey("Grid");
            Assert.Equal(0, registry.GetRegistryValue("Grid", "WIDTH", 0));
        }
    }
}
