/*
 * Adds a customer's card record to the yppmtinf table from a portal command whose field names and
 * values arrive as parallel arrays. GetOutput maps them into a dictionary and picks a card id,
 * based on the last four digits, that this customer does not use yet. It then formats the expiry
 * as YYMM and inserts a row, adding an autopay value when the table has a SWAUTOPAY column. Each
 * query opens its own short-lived connection from the connection string built in the constructor,
 * and the new card id is returned in a CARDID element.
 */
using OblaLor;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml;
using LorraTo.Bridges.Database;
using LorraTo.Input;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Security;

namespace LorraTo.Bridges.AddCard
{
    class SageCardInserter : ADatabasePortalBridge
    {
        const string XML_CUSTNO    = "CustNo";
        const string XML_GUID      = "GUID";
        const string XML_NAME      = "Name";
        const string XML_CARDNUM   = "CardNum";
        const string XML_EXPDATEYEAR= "ExpDateYear";
        const string XML_EXPDATEMONTH = "ExpDateMonth";
        const string XML_CARDTYPE  = "CardType";
        const string XML_MERCHANTCODE = "MerchantCode";
        const string XML_STORED    = "Stored";
        const string XML_AVS       = "AVS";
        const string XML_CVV       = "CVV";
        const string XML_BILLADDR1 = "BillAddr1";
        const string XML_BILLADDR2 = "BillAddr2";
        const string XML_BILLCITY  = "BillCity";
        const string XML_BILLSTATE = "BillState";
        const string XML_BILLCOUNTRY ="BillCountry";
        const string XML_BILLZIP   = "BillZip";

        const string InsertQuery = "insert into yppmtinf values(@idcust, @idcard, @audtdate, @audttime, @audtuser, @audtorg, @desc, @cardtype, @processcode, @dtlastmaintained, @active, @dateinactive, @defaultcard, @nameoncard, @billaddress1, @billaddress2, @billcity, @billstate, @billcountry, @billzipcode, @vaultid, @cardnumber, @expdate, @comment, @autopay)";
        const string InsertQueryNoAutoPay = "insert into yppmtinf values(@idcust, @idcard, @audtdate, @audttime, @audtuser, @audtorg, @desc, @cardtype, @processcode, @dtlastmaintained, @active, @dateinactive, @defaultcard, @nameoncard, @billaddress1, @billaddress2, @billcity, @billstate, @billcountry, @billzipcode, @vaultid, @cardnumber, @expdate, @comment)";

        /// <summary>
        /// ExecuteScalar on this query returns a row only when the column exists, which decides
        /// between the two insert statements.
        /// </summary>
        const string FindAutoPay = "select column_name from INFORMATION_SCHEMA.columns where table_name = 'YPPMTINF' and column_name = 'SWAUTOPAY'";

        private string connectionString;

        private AccpacCOMAPI.AccpacSession mSes;

        string processCode;

        public SageCardInserter(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            // The processing code is decrypted once and reused for the insert; the session
            // supplies the audit user and company.
            processCode = Encryptor.Decrypt(((AccpacServerOptions)opts).SPSProcessingCode);
            mSes = ((AccpacServerOptions)opts).Session;
            // Connection details come from DatabaseSettings, not the ConnectDatabaseSettings used
            // by the Accpac view bridge.
            BrataVio.ManualConnectionInfo manualConInfo;
            manualConInfo = new BrataVio.ManualConnectionInfo();
            manualConInfo.DBType = BrataVio.DatabaseType.SQLServer;
            manualConInfo.Location = opts.DatabaseSettings.DatabaseName;
            manualConInfo.Server = opts.DatabaseSettings.ServerName;
            manualConInfo.UserID = opts.DatabaseSettings.DatabaseUsername;
            manualConInfo.Password = opts.DatabaseSettings.DatabasePassword;
            connectionString = MSSQLDatabaseHelpers.GetConnectionString(manualConInfo);
        }

        public override XmlDocument GetOutput()
        {
            // Dictionary.Add throws when a field name appears twice, and the lookups below throw
            // KeyNotFoundException when an expected field is missing.
            var fields = GetCardFields((AltezoCommand)Input);
            var cardnum = fields[XML_CARDNUM];
            var custno = fields[XML_CUSTNO];
            // The card number needs at least four characters, otherwise Substring throws.
            var lastfour = cardnum.Substring(cardnum.Length - 4);
            var cardid = GetCardId(custno, lastfour, 0);

            // The year is read from its third character on and the month padded to two digits:
            // year 2031 with month 7 gives expdate 3107.
            var year = Convert.ToInt32(fields[XML_EXPDATEYEAR].Substring(2));
            var month = Convert.ToInt32(fields[XML_EXPDATEMONTH]);
            var expdate = year.ToString() + (month.ToString("0#"));

            var hasAutopay = HasAutopayColumn();

            using (SqlConnection con = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = con.CreateCommand())
                {
                    if (hasAutopay)
                    {
                        cmd.CommandText = InsertQuery;
                    }
                    else
                    {
                        cmd.CommandText = InsertQueryNoAutoPay;
                    }
                    cmd.Parameters.Add(new SqlParameter("@idcust", custno));
                    cmd.Parameters.Add(new SqlParameter("@idcard", cardid));
                    // @audtdate, @audttime and @dtlastmaintained all pass the current local time
                    // through DateTimeToAccpacDate.
                    cmd.Parameters.Add(new SqlParameter("@audtdate", OblaLor.Tools.DateFormatter.DateTimeToAccpacDate(DateTime.Now)));
                    cmd.Parameters.Add(new SqlParameter("@audttime", OblaLor.Tools.DateFormatter.DateTimeToAccpacDate(DateTime.Now)));
                    cmd.Parameters.Add(new SqlParameter("@audtuser", mSes.UserID));
                    cmd.Parameters.Add(new SqlParameter("@audtorg", mSes.CompanyID));
                    cmd.Parameters.Add(new SqlParameter("@desc", "Card added from Webstore"));
                    cmd.Parameters.Add(new SqlParameter("@cardtype", fields[XML_CARDTYPE]));
                    cmd.Parameters.Add(new SqlParameter("@processcode", processCode));
                    cmd.Parameters.Add(new SqlParameter("@dtlastmaintained", OblaLor.Tools.DateFormatter.DateTimeToAccpacDate(DateTime.Now)));
                    // New cards are stored as active and not default, with zero as the inactive
                    // date.
                    cmd.Parameters.Add(new SqlParameter("@active", 1));
                    cmd.Parameters.Add(new SqlParameter("@dateinactive", Convert.ToInt32(0)));
                    cmd.Parameters.Add(new SqlParameter("@defaultcard", Convert.ToInt32(0)));
                    cmd.Parameters.Add(new SqlParameter("@nameoncard", fields[XML_NAME]));
                    cmd.Parameters.Add(new SqlParameter("@billaddress1", fields[XML_BILLADDR1]));
                    cmd.Parameters.Add(new SqlParameter("@billaddress2", fields[XML_BILLADDR2]));
                    cmd.Parameters.Add(new SqlParameter("@billcity", fields[XML_BILLCITY]));
                    cmd.Parameters.Add(new SqlParameter("@billstate", fields[XML_BILLSTATE]));
                    cmd.Parameters.Add(new SqlParameter("@billcountry", fields[XML_BILLCOUNTRY]));
                    cmd.Parameters.Add(new SqlParameter("@billzipcode", fields[XML_BILLZIP]));
                    cmd.Parameters.Add(new SqlParameter("@vaultid", fields[XML_GUID]));
                    cmd.Parameters.Add(new SqlParameter("@cardnumber", fields[XML_CARDNUM]));
                    cmd.Parameters.Add(new SqlParameter("@expdate", expdate));
                    cmd.Parameters.Add(new SqlParameter("@comment", ""));
                    // @autopay is added only for the longer statement, where it sets the flag to
                    // 1.
                    if (hasAutopay)
                    {
                        cmd.Parameters.Add(new SqlParameter("@autopay", Convert.ToInt32(1)));
                    }
                    // The connection opens only after every parameter is set, and the using blocks
                    // close it even if the insert throws.
                    con.Open();
                    cmd.ExecuteNonQuery();
                }
            }

            return GetSuccessXml(cardid);
        }

        /// <summary>
        /// Returns an empty string, since this bridge issues its own SQL in GetOutput.
        /// </summary>
        protected override string GetQueryString()
        {
            return string.Empty;
        }

        private bool HasAutopayColumn()
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = FindAutoPay;
                    con.Open();
                    // ExecuteScalar returns null when no row matches, so any row means the column
                    // exists.
                    return cmd.ExecuteScalar() != null;
                }
            }
        }

        private Dictionary<string, string> GetCardFields(AltezoCommand command)
        {
            var dic = new Dictionary<string,string>();

            for (int i = 0; i < command.Fields.Length; i++)
            {
                dic.Add(command.Fields[i], command.FieldValues[i]);
            }
            return dic;
        }

        /// <summary>
        /// Tries lastfour, then lastfour_1, lastfour_2 and so on until one has no row for this
        /// customer. Example: if 1234 and 1234_1 exist, iterations 0 and 1 find rows and 1234_2 is
        /// returned.
        /// </summary>
        private string GetCardId(string custno, string lastfour, int iteration)
        {
            if (CardExists(custno, lastfour, iteration))
            {
                return GetCardId(custno, lastfour, iteration + 1);
            }
            else
            {
                return GetCardId(lastfour, iteration);
            }
        }

        private bool CardExists(string custno, string lastfour, int iteration)
        {
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = con.CreateCommand())
                {
                    // Each probe builds the candidate id again and uses a new connection, so
                    // choosing an id costs one query per taken id plus one.
                    string cardid = GetCardId(lastfour, iteration);
                    cmd.CommandText = "select idcust from yppmtinf where idcust=@cust and idcard=@cardid";
                    cmd.Parameters.AddWithValue("@cust", custno);
                    cmd.Parameters.AddWithValue("@cardid", cardid);
                    con.Open();
                    return cmd.ExecuteScalar() != null;
                }
            }
        }

        /// <summary>
        /// Iteration 0 gives the bare last four digits; any higher count is appended after an
        /// underscore.
        /// </summary>
        private string GetCardId(string lastfour, int iteration)
        {
            var cardid = lastfour;
            if (iteration > 0)
            {
                cardid += "_" + iteration;
            }
            return cardid;
        }

        /// <summary>
        /// Builds a document with a windows-1252 declaration and a single XML root holding CARDID,
        /// in place of the base success XML.
        /// </summary>
        private XmlDocument GetSuccessXml(string cardId)
        {
            XmlDocument xml = new XmlDocument();
            XmlDeclaration xmldecl = xml.CreateXmlDeclaration("1.0", "windows-1252", null);
            xml.AppendChild(xmldecl);

            XmlNode Xml = xml.CreateElement("XML");
            XmlNode cardIdRoot = xml.CreateElement("CARDID");
            cardIdRoot.InnerText = cardId;
            Xml.AppendChild(cardIdRoot);
            xml.AppendChild(Xml);
            return xml;
        }
    }
}
