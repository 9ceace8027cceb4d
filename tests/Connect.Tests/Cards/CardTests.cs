/*
 * Drives card-vault commands through the Portal helper and checks what ends up in the SQL tables
 * or in the Paytrace vault text file. The constructor does three things before any Add can work.
 * It starts SqlStandIn, writes the encrypted SQL login to connect.dat under the install directory,
 * and copies the Paytrace plug-in next to the shadow-copied LorraTo.dll. Add turns "NAME=VALUE;"
 * pairs into a TYPE request, with an optional CARDPROCESSTYPE, and Row reads one result row back
 * as text joined with '|'. xunit builds a new instance for each test, so each test gets its own
 * Portal, released in Dispose.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Connect.Tests.Service;
using Xunit;

namespace Connect.Tests.Cards
{
    /// <summary>
    /// Card vault records (TYPE 99 PayTel, 100 Sage Exchange, 101 the dispatcher) on the Accpac source, through
    /// PortalBridgeFactory as the service joins them.
    /// </summary>
    public class CardTests : IDisposable
    {
        /// <summary>
        /// The card fields in Add's NAME=VALUE form. BillAddr2= has an empty value, so the split on
        /// '=' still gives two parts and sends an empty VALUE.
        /// </summary>
        const string Card = "CustNo=C1001;GUID=G-1;Name=Jane Smith;CardNum=4111111111111111;ExpDateYear=2027;ExpDateMonth=8;CardType=1;"
            + "MerchantCode=M1;Stored=1;AVS=Y;CVV=M;BillAddr1=4 Elm Street;BillAddr2=;BillCity=Hillview;BillState=WA;BillCountry=USA;BillZip=98001";
        /// <summary>
        /// Paytrace fields use upper-case names. EXPDATE 20270800 comes out in the vault file as
        /// month 08 and year 27.
        /// </summary>
        const string Paytrace = "SAGECUSTOMERCODE=C1002;GATEWAYCUSTOMERID=PT-9;CURRENCY=USD;LAST4=1111;EXPDATE=20270800;CARDVENDOR=Visa;"
            + "DEFPAYMCODE=WEBUSD;NAMEONCARD=Jane Smith;BILLZIP=98001";
        readonly Portal portal = new Portal();

        public CardTests()
        {
            // The server has to be up before any Add, because the PayTel and Sage Exchange inserts
            // write to it and Row reads from it.
            SqlStandIn.Start();
            // The SQL login the Accpac-mode connection (PayTel) reads, as the product's password form saves it.
            var encryptor = new global::OblaLor.Tools.Encryptor();
            // File.Create replaces any earlier connect.dat. The login is written first and the
            // password second, one encrypted string each.
            using (var writer = new BinaryWriter(File.Create(global::OblaLor.N49Session.GetInstallDirectory(true) + "\\Veltato\\connect.dat")))
            {
                writer.Write(encryptor.Encrypt("sa"));
                writer.Write(encryptor.Encrypt("StubPass1"));
            }
            // PaytraceCardInserter looks beside LorraTo.dll, which xunit runs from a shadow copy: the plug-in goes there too.
            string plugins = Path.Combine(Path.GetDirectoryName(typeof(LorraTo.ServerManager).Assembly.Location), "Plugins", "Paytrace");
            Directory.CreateDirectory(plugins);
            // The copy overwrites, so a later run into the same shadow folder does not fail on a
            // file that is already there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "Paytrace", "PaytraceWrapper.dll"), Path.Combine(plugins, "PaytraceWrapper.dll"), true);
        }

        public void Dispose()
        {
            portal.Dispose();
        }

        [Fact]
        public void PayTelCardGoesIntoNNCARDWithTheNextCardId()
        {
            // The first PayTel card gets CARDID 1 and the next gets 2. NNOPT.NXTCARDID then holds
            // 3, the id to hand out next.
            Assert.Equal("1", Add(99, Card).SelectSingleNode("XML/CARDID").InnerText);
            Assert.Equal("2", Add(99, Card.Replace("C1001", "C1003")).SelectSingleNode("XML/CARDID").InnerText);

            Assert.Equal("3", Row("SELECT NXTCARDID FROM NNOPT"));
            // CARDMASK holds the number exactly as sent. ADMIN and SAMLTD are the audit user and
            // company stored with the row.
            Assert.Equal("C1003|4111111111111111|G-1|M1|1|8|2027|ADMIN|SAMLTD", Row(
                "SELECT CUSTOMER, CARDMASK, PROFILID, MERCODE, CARDTYPE, EXPMONTH, EXPYEAR, AUDTUSER, AUDTORG FROM NNCARD WHERE CARDID = 2"));
        }

        [Fact]
        public void SageExchangeCardGoesIntoYPPMTINFWithTheLastFourDigitsThenANumber()
        {
            // IDCARD is the last four digits. A second card with the same four for the same
            // customer becomes "1111_1", while another customer starts again at plain "1111", so
            // the numbering is per customer.
            Assert.Equal("1111", Add(100, Card).SelectSingleNode("XML/CARDID").InnerText);
            Assert.Equal("1111_1", Add(100, Card).SelectSingleNode("XML/CARDID").InnerText);
            Assert.Equal("1111", Add(100, Card.Replace("C1001", "C1003")).SelectSingleNode("XML/CARDID").InnerText);

            Assert.Equal("3", Row("SELECT COUNT(*) FROM YPPMTINF"));
            // EXPDATE 2708 is year 2027, month 8 in YYMM form. DESCR is fixed text that does not
            // come from the fields.
            Assert.Equal("G-1|2708|1|Jane Smith|Card added from Webstore", Row(
                "SELECT VAULTID, EXPDATE, SWAUTOPAY, NAMEONCARD, DESCR FROM YPPMTINF WHERE IDCUST = 'C1001' AND IDCARD = '1111_1'"));
        }

        [Fact]
        public void DispatcherPicksPayTelPaytraceOrSageExchange()
        {
            // CARDPROCESSTYPE 1 sends the card to PayTel (CARDID 1). 2 sends it to Paytrace, which
            // answers "Success" and writes the vault file. 3 sends it to Sage Exchange (IDCARD
            // 1111).
            Assert.Equal("1", Add(101, Card, 1).SelectSingleNode("XML/CARDID").InnerText);
            Assert.Equal("Success", Add(101, Paytrace, 2).SelectSingleNode("XML").InnerText);
            Assert.Equal("1111", Add(101, Card, 3).SelectSingleNode("XML/CARDID").InnerText);

            // One row in each table shows that each process type wrote only to its own store.
            Assert.Equal("1", Row("SELECT COUNT(*) FROM NNCARD"));
            Assert.Equal("1", Row("SELECT COUNT(*) FROM YPPMTINF"));
            // One tab-separated line per card. Fields with no value show up as nothing between two
            // tabs.
            Assert.Equal("C1002\tPT-9\tUSD\t1111\t08\t27\t\t1\tWEBUSD\t\tJane Smith\tJane Smith\t\t\t\t98001\t\t\t",
                File.ReadAllLines(Path.Combine(portal.Folder, "data", "PaytraceVault.txt")).Single());
        }

        [Fact]
        public void MissingOrWrongFieldsAnswerTheCodesErrors()
        {
            // A missing required field and a non-numeric CardType give plain Exceptions with these
            // messages. A missing GUID surfaces as a dictionary KeyNotFoundException, and an
            // unknown process type gives an ArgumentException.
            Assert.Equal("Required field LAST4 not present.", Assert.Throws<Exception>(() => Add(101, Paytrace.Replace("LAST4", "LAST"), 2)).Message);
            Assert.Equal("Invalid numeric card field value.", Assert.Throws<Exception>(() => Add(99, Card.Replace("CardType=1", "CardType=V"))).Message);
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => Add(100, Card.Replace("GUID", "ID")));
            Assert.Equal("Unhandled Card Inserter Type: 4", Assert.Throws<ArgumentException>(() => Add(101, Card, 4)).Message);
            // YPPMTINF stays empty, so the failed Sage Exchange request left no row behind.
            Assert.Equal("0", Row("SELECT COUNT(*) FROM YPPMTINF"));
        }

        /// <summary>Sends a card command of the given TYPE whose fields are "NAME=VALUE;..." (and CARDPROCESSTYPE when given).</summary>
        System.Xml.XmlDocument Add(int type, string fields, int processType = 0)
        {
            // Splits on ';' and then on '=', and takes part 0 as the NAME and part 1 as the VALUE,
            // placing both into the XML as they are.
            string list = string.Concat(fields.Split(';').Select(f => f.Split('=')).Select(f => $"<FIELD><NAME>{f[0]}</NAME><VALUE>{f[1]}</VALUE></FIELD>"));
            // Zero means the element is left out, which is how the TYPE 99 and 100 calls send no
            // process type.
            string cardProcess = processType == 0 ? "" : $"<CARDPROCESSTYPE>{processType}</CARDPROCESSTYPE>";
            // Every card request uses INPUTTYPE 1 and VIEW NNCARD, whatever the TYPE.
            return portal.Run("Accpac", $"<XML><SOURCE>Accpac</SOURCE><INPUTTYPE>1</INPUTTYPE><TYPE>{type}</TYPE><VIEW>NNCARD</VIEW>{cardProcess}<LIST>{list}</LIST></XML>");
        }

        /// <summary>The first row's columns joined with '|', read through the SQL Server stand-in.</summary>
        static string Row(string sql)
        {
            using (var con = new SqlConnection(SqlStandIn.ConnectionString))
            using (var cmd = new SqlCommand(sql, con))
            {
                con.Open();
                using (var reader = cmd.ExecuteReader())
                {
                    // The result of Read is not checked. If the query returns no row, reading the
                    // columns throws.
                    reader.Read();
                    // Each column is converted to a string and trimmed, which strips the padding
                    // of fixed-width char columns. A COUNT of 3, for example, becomes "3".
                    return string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader[i]).Trim()));
                }
            }
        }
    }
}
