/*
 * Stores a new card record in the Accpac NNCARD table and returns its ID. GetOutput first reserves
 * an ID by reading NNOPT.NXTCARDID and writing it back incremented. It then turns the command's
 * fields into a dictionary and builds one INSERT with the session's user and company, the card
 * fields and fixed defaults. Text values pass through SqlText and numeric ones through SqlInteger.
 * The result is a small XML document holding the reserved CARDID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using AccpacCOMAPI;
using OblaLor.Tools;
using BrataVio;
using OblaLor;
using LorraTo.Bridges.Database;
using LorraTo.Input;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;

namespace LorraTo.Bridges.AddCard {
    class PayTelCardInserterPortalBridge : ADatabasePortalBridge {

        #region XML Constants
        /// <summary>
        /// Field names looked up in the incoming command; each one used below must be present, or
        /// the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        const string XML_CUSTNO = "CustNo";
        const string XML_GUID = "GUID";
        const string XML_NAME = "Name";
        const string XML_CARDNUM = "CardNum";
        const string XML_EXPDATEYEAR = "ExpDateYear";
        const string XML_EXPDATEMONTH = "ExpDateMonth";
        const string XML_CARDTYPE = "CardType";
        const string XML_MERCHANTCODE = "MerchantCode";
        const string XML_STORED = "Stored";

        const string XML_AVS = "AVS";
        const string XML_CVV = "CVV";

        const string XML_BILLADDR1 = "BillAddr1";
        const string XML_BILLADDR2 = "BillAddr2";
        const string XML_BILLCITY = "BillCity";
        const string XML_BILLSTATE = "BillState";
        const string XML_BILLCOUNTRY = "BillCountry";
        const string XML_BILLZIP = "BillZip";


        #endregion

        #region NNCARD Constants
        /// <summary>
        /// Column names of the NNCARD table; CARDID also names the element returned by
        /// GetSuccessXml.
        /// </summary>
        const string NNCARD_CARDID = "CARDID";
        const string NNCARD_CUSTNO = "CUSTOMER";
        const string NNCARD_GUID = "PROFILID";
        const string NNCARD_NAME = "CARDNAME";
        const string NNCARD_EXPDATEYEAR = "EXPYEAR";
        const string NNCARD_EXPDATEMONTH = "EXPMONTH";
        const string NNCARD_CARDTYPE = "CARDTYPE";
        const string NNCARD_MERCHANTCODE = "MERCODE";
        const string NNCARD_STORED = "ISSTORED";
        const string NNCARD_AVS = "AVS";
        const string NNCARD_CVV = "CVV";

        const string NNCARD_BILLADDR1 = "BILADDR1";
        const string NNCARD_BILLADDR2 = "BILADDR2";
        const string NNCARD_BILLCITY = "BILCITY";
        const string NNCARD_BILLSTATE = "BILPROV";
        const string NNCARD_BILLCOUNTRY = "BILCTRY";
        const string NNCARD_BILLZIP = "BILPSTL";
        #endregion

        /// <summary>
        /// Created once in the constructor from the Accpac session and used for both the NNOPT
        /// counter and the NNCARD insert.
        /// </summary>
        N49Connection mCon;

        protected N49Connection Connection {
            get {
                return mCon;
            }
        }

        /// <summary>
        /// The settings must be AccpacServerOptions, otherwise the cast throws before the
        /// connection is made.
        /// </summary>
        public PayTelCardInserterPortalBridge(Settings.WebConnectSettings opts, AltezoInput input) : base(opts, input) {
            mCon = N49ConnectionFactory.Create(((AccpacServerOptions)opts).Session);
        }

        public override System.Xml.XmlDocument GetOutput() {
            // The NNOPT row holds the next free card ID; only the current row of the result is
            // read and updated.
            IDataSet ds = mCon.OpenQuery((Query)"SELECT UNIQ, NXTCARDID FROM NNOPT");

            if(ds.RecordCount == 0) {
                throw new Exception("No records found in NNOPT.");
            }

            // Example: NXTCARDID 57 gives this card the ID 57 and leaves 58 stored for the next
            // insert.
            int cardId = Convert.ToInt32(ds["NXTCARDID"]);

            ds["NXTCARDID"] = (cardId + 1);

            // The counter is saved before the insert, so a failed update stops the run before any
            // NNCARD row uses the ID.
            if(!ds.Update()) {
                throw new Exception("Unable to update next card ID in NNOPT.");
            }

            Dictionary<string, string> cardFields = GetCardFields((AltezoCommand)Input);

            AccpacSession sess = ((AccpacServerOptions)Options).Session;

            StringBuilder insQry = new StringBuilder();

            insQry.Append("INSERT INTO NNCARD ");
            // The VALUES below are appended positionally, so any change to this column list needs
            // the same change to the value order.
            insQry.Append(" (CARDID, AUDTDATE, AUDTTIME, AUDTUSER, AUDTORG, MERCODE, SHIPTO, CARDSTTE, PROFILID, CARDMASK, CUSTOMER, CARDTYPE, CARDNAME, DRIVLIC, IPADDR, BILADDR1, BILADDR2, BILCITY, BILPROV, BILCTRY, BILPSTL, CNTPHONE, EXPYEAR, EXPMONTH, COMMENT, TRNSLMT, CARDPWD, DFLTCARD, AVS, CVV, ISSTORED, EMAIL) ");
            insQry.Append(" VALUES ");
            insQry.Append("(");

            insQry.Append(cardId);
            insQry.Append(",");
            // AUDTDATE and AUDTTIME come from the local clock, formatted by DateFormatter.
            insQry.Append(DateFormatter.DateTimeToAccpacDate(DateTime.Today));
            insQry.Append(",");
            insQry.Append(DateFormatter.DateTimeToAccpacTime(DateTime.Now));
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(sess.UserID);
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(sess.CompanyID);
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_MERCHANTCODE]));
            insQry.Append("'");
            insQry.Append(",");
            // SHIPTO is left empty and CARDSTTE is set to 1 for every inserted card.
            insQry.Append("''");
            insQry.Append(",");
            insQry.Append(1);
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_GUID]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            // CARDMASK receives the CardNum field exactly as the command supplied it, apart from
            // SqlText.
            insQry.Append(SqlText(cardFields[XML_CARDNUM]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_CUSTNO]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append(SqlInteger(cardFields[XML_CARDTYPE]));
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_NAME]));
            insQry.Append("'");
            insQry.Append(",");
            // DRIVLIC and IPADDR are written empty.
            insQry.Append("''");
            insQry.Append(",");
            insQry.Append("''");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_BILLADDR1]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_BILLADDR2]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_BILLCITY]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_BILLSTATE]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_BILLCOUNTRY]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields[XML_BILLZIP]));
            insQry.Append("'");
            insQry.Append(",");
            // CNTPHONE is written empty.
            insQry.Append("''");
            insQry.Append(",");
            insQry.Append(SqlInteger(cardFields[XML_EXPDATEYEAR]));
            insQry.Append(",");
            insQry.Append(SqlInteger(cardFields[XML_EXPDATEMONTH]));
            insQry.Append(",");
            // COMMENT, TRNSLMT, CARDPWD and DFLTCARD get the fixed values empty, 0, empty and 0.
            insQry.Append("''");
            insQry.Append(",");
            insQry.Append(0);
            insQry.Append(",");
            insQry.Append("''");
            insQry.Append(",");
            insQry.Append(0);
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields["AVS"]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append("'");
            insQry.Append(SqlText(cardFields["CVV"]));
            insQry.Append("'");
            insQry.Append(",");
            insQry.Append(SqlInteger(cardFields[XML_STORED]));
            insQry.Append(",");
            // EMAIL is written empty, and this closes the values list.
            insQry.Append("''");
            insQry.Append(")");


            mCon.ExecuteQuery((Query)insQry.ToString());

            // The caller receives only the reserved card ID, not the inserted row.
            return GetSuccessXml(cardId);
        }

        /// <summary>
        /// A null field becomes an empty string; anything else goes through N49Tools.MakeSQLSafe
        /// before being placed between quotes.
        /// </summary>
        private static string SqlText(string value) {
            return value == null ? string.Empty : N49Tools.MakeSQLSafe(value);
        }

        /// <summary>
        /// Example: "12" gives 12, while "", "12a" or null make TryParse fail and throw, which
        /// aborts the insert after the counter has already advanced.
        /// </summary>
        private static int SqlInteger(string value) {
            int number;

            if (!int.TryParse(value, out number))
                throw new Exception("Invalid numeric card field value.");

            return number;
        }

        /// <summary>
        /// Pairs Fields[i] with FieldValues[i]; a duplicate name throws ArgumentException, and
        /// fewer values than names throws IndexOutOfRangeException.
        /// </summary>
        private Dictionary<string, string> GetCardFields(AltezoCommand command) {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            for(int i = 0; i < command.Fields.Length; i++) {
                dict.Add(command.Fields[i], command.FieldValues[i]);
            }

            return dict;
        }

        /// <summary>
        /// Returns an empty string, since GetOutput builds its own queries.
        /// </summary>
        protected override string GetQueryString() {
            return string.Empty;
        }
        
        /// <summary>
        /// Builds a windows-1252 declared document whose root element XML contains one CARDID
        /// element; for example, ID 57 gives CARDID text "57".
        /// </summary>
        private XmlDocument GetSuccessXml(int cardId) {
            XmlDocument doc = new XmlDocument();

            XmlDeclaration xmlDecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);

            doc.AppendChild(xmlDecl);

            XmlNode xmlNode = doc.CreateElement("XML");

            XmlNode cardIdNode = doc.CreateElement(NNCARD_CARDID);
            cardIdNode.InnerText = cardId.ToString();
            xmlNode.AppendChild(cardIdNode);

            doc.AppendChild(xmlNode);

            return doc;
        }
    }
}
