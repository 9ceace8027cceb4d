/*
 * Holds the settings for one Accpac connection: it reads them from an OPTIONS XML element, signs
 * an AccpacSession on and off with them, and writes them back. The XML constructor fills the
 * fields, Start and Stop call SignOn and SignOff, and Save merges the current field values into
 * the settings document before saving it. Credential strings stay encrypted in memory and in the
 * XML, and pass through Encryptor.Decrypt only when a session is opened. Banks and Bank keep the
 * currency-to-bank-code pairs stored under the BANKS element.
 */
using AccpacCOMAPI;
using AccpacSignonManager;
using AccpacSessionManager;
using System.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LorraTo.Security;

namespace LorraTo.Settings.Accpac
{
    public class AccpacServerOptions : WebConnectSettings
    {
        /// <summary>
        /// Replaced with a new AccpacSession on every sign-on attempt, even one that then fails,
        /// and closed by SignOff.
        /// </summary>
        private AccpacSession mSession = null;
        /// <summary>
        /// Set only after Init and Open both succeed, and cleared by CancelSignOn or a completed
        /// SignOff.
        /// </summary>
        private bool mSignedIn = false;
        private int miSignOn = 0;

        /// <summary>
        /// Application ID and program name, given both to AccpacSession.Init in SignOn and to the
        /// session manager in GetAccpacSession.
        /// </summary>
        private const string cAPPID = "XY";
        private const string cROTO = "XY0001";

        /// <summary>
        /// SignOn does nothing while mSigningIn is true, and both flags have public setters through
        /// SigningIn and SigningOff, so outside code setting SigningIn can block SignOn.
        /// </summary>
        private bool mSigningIn = false;
        private bool mSigningOff = false;

        #region Properties

        /// <summary>
        /// Username, Password, OrgID, OrgName and AccpacVersion hold the encrypted Base64 text
        /// exactly as read from and written to the XML; SignOn and GetAccpacSession decrypt them,
        /// so a value not produced by Encryptor.Encrypt is not expected here.
        /// </summary>
        public string Username
        {
            get { return mstrUsername; }
            set { mstrUsername = value; }
        }
        private string mstrUsername;

        public string Password
        {
            get { return mstrPassword; }
            set { mstrPassword = value; }
        }
        private string mstrPassword;

        public string OrgID
        {
            get { return mstrOrgID; }
            set { mstrOrgID = value; }
        }
        private string mstrOrgID;

        public string OrgName
        {
            get { return mstrOrgName; }
            set { mstrOrgName = value; }
        }
        private string mstrOrgName;

        public string AccpacVersion
        {
            get { return mstrAccpacVersion; }
            set { mstrAccpacVersion = value; }
        }
        private string mstrAccpacVersion;
        /// <summary>
        /// The constructor requires all five of these elements, and the update branch of Save
        /// rewrites them in place.
        /// </summary>
        private const string cELEMENT_USERNAME = "USERNAME";
        private const string cELEMENT_PASSWORD = "PASSWORD";
        private const string cELEMENT_ORGID = "ORGID";
        private const string cELEMENT_ORGNAME = "ORGNAME";
        private const string cELEMENT_ACCPACVERSION = "ACCPACVERSION";

        /// <summary>
        /// Setting Session replaces the handle without touching SignedIn, so SignOff closes
        /// whatever session was assigned here.
        /// </summary>
        public AccpacSession Session
        {
            get { return mSession; }
            set { mSession = value; }
        }

        public bool SigningIn
        {
            get { return mSigningIn; }
            set { mSigningIn = value; }
        }

        public bool SigningOff
        {
            get { return mSigningOff; }
            set { mSigningOff = value; }
        }

        /// <summary>
        /// Has no setter; only SignOn, CancelSignOn and SignOff change the field behind it.
        /// </summary>
        public bool SignedIn
        {
            get { return mSignedIn; }
        }


        #region CheckoutObjects

        private bool paymentsEnabled;
        /// <summary>
        /// Stored as a PAYMENTSENABLED element holding bool.ToString() text, which
        /// Convert.ToBoolean reads back; false when the element is absent.
        /// </summary>
        public bool PaymentsEnabled
        {
            get { return paymentsEnabled; }
            set { paymentsEnabled = value; }
        }

        private Banks banks;
        /// <summary>
        /// Not null after either constructor, because an empty Banks is created when no BANKS
        /// element exists.
        /// </summary>
        public Banks BanksInfo
        {
            get { return banks; }
        }

        #endregion


        #region Database Info

        /// <summary>
        /// Set in the XML constructor from the base class's DatabaseSettings, read after the base
        /// constructor has run; the parameterless constructor leaves it null.
        /// </summary>
        private ConnectDatabaseSettings connectDatabaseSettings;

        public ConnectDatabaseSettings ConnectDatabaseSettings
        {
            get { return connectDatabaseSettings; }
            set { connectDatabaseSettings = value; }
        }

        #endregion

        #region Order Entry

        /// <summary>
        /// Stored under the element named by AchPaymentNode, whose name differs from this
        /// property's name.
        /// </summary>
        private string checkPaymentCode;

        public string CheckPaymentCode
        {
            get
            { return checkPaymentCode; }
            set { checkPaymentCode = value; }
        }

        private string cardPaymentCode;

        public string CardPaymentCode
        {
            get
            { return cardPaymentCode; }
            set { cardPaymentCode = value; }
        }

        private string spsProcessingCode;

        public string SPSProcessingCode
        {
            get
            { return spsProcessingCode; }
            set { spsProcessingCode = value; }
        }

        /// <summary>
        /// Parsed with Convert.ToInt32, so a non-numeric ORDERSOURCE element throws from the
        /// constructor; it stays 0 when the element is absent.
        /// </summary>
        private int orderSource;

        public int OrderSource
        {
            get { return orderSource; }
            set { orderSource = value; }
        }

        private bool calculateTax;

        public bool CalculateTax
        {
            get { return calculateTax; }
            set { calculateTax = value; }
        }

        private bool orderOnHold;

        public bool OrderOnHold
        {
            get { return orderOnHold; }
            set { orderOnHold = value; }
        }

        private bool insertZeroValueMiscCharges;

        public bool InsertZeroValueMiscCharges
        {
            get { return insertZeroValueMiscCharges; }
            set { insertZeroValueMiscCharges = value; }
        }

        private bool insertWebOrderDesc;

        public bool InsertWebOrderDesc
        {
            get { return insertWebOrderDesc; }
            set { insertWebOrderDesc = value; }
        }

        private bool insertWebOrderRef;

        public bool InsertWebOrderRef
        {
            get { return insertWebOrderRef; }
            set { insertWebOrderRef = value; }
        }

        private bool overwriteLineItemDesc;

        public bool OverwriteLineItemDesc
        {
            get { return overwriteLineItemDesc; }
            set { overwriteLineItemDesc = value; }
        }

        /// <summary>
        /// Each of these elements is optional when loading, and Save adds any that are missing from
        /// an existing OPTIONS element.
        /// </summary>
        private const string AchPaymentNode = "ACHPAYMENTCODE";
        private const string CardPaymentNode = "CARDPAYMENTCODE";
        private const string SPSProcessingCodeNode = "SPSPROCESSINGCODE";
        private const string OrderSourceNode = "ORDERSOURCE";
        private const string CalculateTaxNode = "CALCULATETAX";
        private const string OnHoldNode = "ONHOLD";
        private const string ZeroMiscNode = "ZEROMISC";
        private const string WebOrderDesc = "WEBORDERDESC";
        private const string WebOrderRef = "WEBORDERREF";
        private const string OverwriteLineDesc = "OVERWRITELINEDESC";
        #endregion

        #region Daily Task Node

        private const string ResetConnectNode = "RESETCONNECT";
        private const string ResetConnectTimeNode = "RESETCONNECTIME";

        /// <summary>
        /// Defaults to true when the element is missing from the XML, but stays false with the
        /// parameterless constructor.
        /// </summary>
        private bool resetConnect;

        public bool ResetConnect
        {
            get { return resetConnect; }
            set { resetConnect = value; }
        }

        /// <summary>
        /// Only hour and minute survive a save, because ToShortTimeString drops the date; on load
        /// Convert.ToDateTime turns time-only text into that time on the current day. For example,
        /// a saved 03:00 reloads as 03:00 on the day of loading. The parameterless constructor
        /// leaves DateTime.MinValue.
        /// </summary>
        private DateTime resetConnectTime;

        public DateTime ResetConnectTime
        {
            get { return resetConnectTime; }
            set { resetConnectTime = value; }
        }

        #endregion

        #endregion

        #region Static Methods
        /// <summary>
        /// Kills at most one process per name: the first named a4wSignonMgr, or the first with the
        /// second name only when none has the first, and then the first named a4wLPmgr. Any
        /// exception, including one from Kill, is swallowed, so failure is silent, and if an
        /// earlier kill throws, the a4wLPmgr check is skipped.
        /// </summary>
        public static void KillSignonManager()
        {
            try
            {
                Process[] processes = Process.GetProcessesByName("a4wSignonMgr");
                if (processes.Length != 0)
                    processes[0].Kill();
                else
                {
                    processes = Process.GetProcessesByName("A4WSIG~1");
                    if (processes.Length != 0)
                        processes[0].Kill();
                }

                processes = Process.GetProcessesByName("a4wLPmgr");
                if (processes.Length != 0)
                    processes[0].Kill();
            }
            catch
            {
            }

        }
        #endregion

        /// <summary>
        /// Starts with an empty bank list; the credential strings stay null and ResetConnect stays
        /// false, unlike the XML constructor's defaults.
        /// </summary>
        public AccpacServerOptions()
            : base(WebConnectSettingsType.Accpac)
        {
            banks = new Banks();
        }
        
        /// <summary>
        /// The five credential elements must exist, since their InnerText is read without a null
        /// check; every later element is optional and leaves its field default when absent. Boolean
        /// elements go through Convert.ToBoolean, which accepts True or False in any case and
        /// throws on other text.
        /// </summary>
        public AccpacServerOptions(XmlNode node) : base(node, WebConnectSettingsType.Accpac)
        {
            mstrAccpacVersion = node.SelectSingleNode(cELEMENT_ACCPACVERSION).InnerText;
            mstrOrgID = node.SelectSingleNode(cELEMENT_ORGID).InnerText;
            mstrOrgName = node.SelectSingleNode(cELEMENT_ORGNAME).InnerText;
            mstrPassword = node.SelectSingleNode(cELEMENT_PASSWORD).InnerText;
            mstrUsername = node.SelectSingleNode(cELEMENT_USERNAME).InnerText;

            connectDatabaseSettings = DatabaseSettings;

            if (node.SelectSingleNode(AchPaymentNode) != null)
            {
                checkPaymentCode = node.SelectSingleNode(AchPaymentNode).InnerText;
                // CARDPAYMENTCODE is read only when ACHPAYMENTCODE exists, and then it must exist
                // too.
                cardPaymentCode = node.SelectSingleNode(CardPaymentNode).InnerText;
            }

            if (node.SelectSingleNode(SPSProcessingCodeNode) != null)
            { spsProcessingCode = node.SelectSingleNode(SPSProcessingCodeNode).InnerText; }

            if (node.SelectSingleNode("PAYMENTSENABLED") == null)
            { paymentsEnabled = false; }
            else { paymentsEnabled = Convert.ToBoolean(node.SelectSingleNode("PAYMENTSENABLED").InnerText); }

            if (node.SelectSingleNode("BANKS") == null)
            { banks = new Banks(); }
            else { banks = new Banks(node.SelectSingleNode("BANKS")); }

            if (node.SelectSingleNode(OrderSourceNode) != null)
            { orderSource = Convert.ToInt32(node.SelectSingleNode(OrderSourceNode).InnerText); }

            if(node.SelectSingleNode(CalculateTaxNode) != null)
            { calculateTax = Convert.ToBoolean(node.SelectSingleNode(CalculateTaxNode).InnerText); }

            if (node.SelectSingleNode(OnHoldNode) != null)
            { orderOnHold = Convert.ToBoolean(node.SelectSingleNode(OnHoldNode).InnerText); }

            if (node.SelectSingleNode(ZeroMiscNode) != null)
            { insertZeroValueMiscCharges = Convert.ToBoolean(node.SelectSingleNode(ZeroMiscNode).InnerText); }

            if (node.SelectSingleNode(WebOrderDesc) != null)
            { insertWebOrderDesc = Convert.ToBoolean(node.SelectSingleNode(WebOrderDesc).InnerText); }

            if (node.SelectSingleNode(WebOrderRef) != null)
            { insertWebOrderRef = Convert.ToBoolean(node.SelectSingleNode(WebOrderRef).InnerText); }

            if (node.SelectSingleNode(OverwriteLineDesc) != null)
            { overwriteLineItemDesc = Convert.ToBoolean(node.SelectSingleNode(OverwriteLineDesc).InnerText); }

            // With no RESETCONNECT element the daily reset is on by default.
            if (node.SelectSingleNode(ResetConnectNode) != null)
            { resetConnect = Convert.ToBoolean(node.SelectSingleNode(ResetConnectNode).InnerText); }
            else { resetConnect = true; }

            // With no stored time, the reset defaults to 03:00 on the day this object is built.
            if (node.SelectSingleNode(ResetConnectTimeNode) != null)
            { resetConnectTime = Convert.ToDateTime(node.SelectSingleNode(ResetConnectTimeNode).InnerText); }
            else { resetConnectTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 03, 0, 0); }

        }

        /// <summary>
        /// Username, password and org ID are trimmed at the end and upper-cased, so a stored "admin
        /// " is sent as "ADMIN", while the version is passed unchanged. A call while mSigningIn is
        /// true returns at once; SignedIn is not checked, so a call when already signed in replaces
        /// mSession with a new one.
        /// </summary>
        public void SignOn()
        {
            if (!SigningIn)
            {
                mSigningIn = true;

                string version = Encryptor.Decrypt(AccpacVersion);
                string username = Encryptor.Decrypt(Username).TrimEnd().ToUpper();
                string password = Encryptor.Decrypt(Password).TrimEnd().ToUpper();
                string orgId = Encryptor.Decrypt(OrgID).TrimEnd().ToUpper();

                mSession = new AccpacSession();
                try
                {
                    // Init must come before Open, and Open is given today's date with no time part
                    // as the session date.
                    mSession.Init("", cAPPID, cROTO, version);
                    mSession.Open(username, password, orgId, DateTime.Today, 0, "");
                }
                catch
                {
                    // The in-progress flag is cleared so a later SignOn can run again, and throw
                    // keeps the original stack trace; SignedIn keeps its earlier value.
                    mSigningIn = false;
                    throw;
                }
                mSignedIn = true;
                mSigningIn = false;
            }
        }


        /// <summary>
        /// Clears both flags without closing mSession, so any session object is left as is and a
        /// following SignOff has no effect.
        /// </summary>
        public void CancelSignOn()
        {
            mSignedIn = false;
            mSigningIn = false;
        }

        public void SignOff()
        {
            // Calling SignOff twice or before SignOn has no effect; if Close throws, both SignedIn
            // and SigningOff stay true.
            if (mSignedIn)
            {
                mSigningOff = true;

                mSession.Close();
                mSignedIn = false;
                mSigningOff = false;
            }
        }

        // SignOn to Accpac using the Session Manager.
        // The caller gets back the Accpac session object and the sign ID for that session.
        // If there are any errors an exception will be thrown.
        private AccpacSession GetAccpacSession(AccpacSignonMgr signMgr, AccpacSessionMgr sesMgr, out int iSignOn)
        {

            // The object handle stays empty; it is passed to CreateSession and shown in the error
            // text.
            String strObjectHandle = String.Empty;
            AccpacSession oAccSession = new AccpacSession();

            // Uses the same decrypt, trim and upper-case rules as SignOn, except that the org name
            // is trimmed on both sides and keeps its case, and the current time is passed instead
            // of today's date. The returned sign-on ID then goes by ref into CreateSession, which
            // may change it.
            iSignOn = signMgr.RegisterSignon(Encryptor.Decrypt(Username).TrimEnd().ToUpper(), Encryptor.Decrypt(Password).TrimEnd().ToUpper(), Encryptor.Decrypt(OrgID).TrimEnd().ToUpper(), Encryptor.Decrypt(OrgName).Trim(), DateTime.Now);
            sesMgr.AppID = cAPPID;
            sesMgr.AppVersion = Encryptor.Decrypt(AccpacVersion);
            sesMgr.ProgramName = cROTO;
            sesMgr.ForceNewSignon = false;

            try
            {
                sesMgr.CreateSession(strObjectHandle, ref iSignOn, ref oAccSession);
            }
            catch (Exception exc)
            {
                // The message carries the handle, the sign-on ID and the full text of the caught
                // exception, which is not kept as InnerException.
                String msg = String.Format(@"Unable to create session.  Object Handle: {0} ;SignonId {1}" + "\r\n" + exc.ToString(), strObjectHandle, iSignOn);

                throw new Exception(msg);
            }

            // CreateSession can return without error yet leave the ref session null; that case
            // becomes an exception, so this method does not return null.
            if (oAccSession == null)
            {
                throw new Exception("Unable to open Session.");
            }

            return oAccSession;
        }

        /// <summary>
        /// Finds the OPTIONS element whose SOURCE child equals Source, then either builds a
        /// complete new element or updates the existing one in place, and saves the whole document.
        /// Booleans are written as True or False text, AllowEditing and AllowInserting as 0 or 1,
        /// and the reset time as short time text.
        /// </summary>
        public override void Save()
        {
            XmlDocument doc = GetSettingsXml();

            XmlNode settingsNode = doc.SelectSingleNode("descendant::OPTIONS[SOURCE='" + Source + "']");

            if (settingsNode == null)
            {
                settingsNode = doc.CreateElement(OptionsNode);

                settingsNode.AppendChild(CreateSettingsNode(SourceNode, Source, doc));
                settingsNode.AppendChild(CreateSettingsNode(TypeNode, Convert.ToInt32(WebConnectSettingsType.Accpac).ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_USERNAME, Username, doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_PASSWORD, Password, doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_ORGID, OrgID, doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_ORGNAME, OrgName, doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCPACVERSION, AccpacVersion, doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));
                settingsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDIP, AcceptedIP, doc));
                settingsNode.AppendChild(CreateSettingsNode(AllowEditingNode, Convert.ToInt32(AllowEditing).ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(AllowInsertingNode, Convert.ToInt32(AllowInserting).ToString(), doc));

                settingsNode.AppendChild(CreateSettingsNode(AchPaymentNode, checkPaymentCode, doc));
                settingsNode.AppendChild(CreateSettingsNode(CardPaymentNode, cardPaymentCode, doc));
                settingsNode.AppendChild(CreateSettingsNode(SPSProcessingCodeNode, spsProcessingCode, doc));
                settingsNode.AppendChild(CreateSettingsNode(OrderSourceNode, orderSource.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(CalculateTaxNode, calculateTax.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(OnHoldNode, orderOnHold.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(ZeroMiscNode, insertZeroValueMiscCharges.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(WebOrderDesc, insertWebOrderDesc.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(WebOrderRef, insertWebOrderRef.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(OverwriteLineDesc, overwriteLineItemDesc.ToString(), doc));

                settingsNode.AppendChild(CreateSettingsNode(ResetConnectNode, resetConnect.ToString(), doc));
                settingsNode.AppendChild(CreateSettingsNode(ResetConnectTimeNode, resetConnectTime.ToShortTimeString(), doc));

                XmlNode node;
                // WI7164 -- Updatable and Insertable Views.
                node = CreateUpdateableViewsNode(doc);
                settingsNode.AppendChild(node);

                node = CreateInsertableViewsNode(doc);
                settingsNode.AppendChild(node);

                settingsNode.AppendChild(banks.BanksToXml(doc));

                doc.SelectSingleNode(RootNode).AppendChild(settingsNode);

                //WI8465 added for payments
                XmlNode p_Node = doc.CreateElement("PAYMENTSENABLED");
                settingsNode.AppendChild(p_Node);
                p_Node.InnerText = paymentsEnabled.ToString();

                // settingsNode is already under the root from the earlier append; appending it
                // again only moves it to the end, so no duplicate is made.
                doc.SelectSingleNode(RootNode).AppendChild(settingsNode);
            }
            else
            {
                // AcceptedUrl is added when missing, but AcceptedIP and the five credential
                // elements are written without a null check and must already exist.
                XmlNode uri = settingsNode.SelectSingleNode(cELEMENT_ACCEPTEDURL);
                if (uri != null)
                    uri.InnerText = AcceptedUrl;
                else
                    settingsNode.AppendChild(CreateSettingsNode(cELEMENT_ACCEPTEDURL, AcceptedUrl, doc));

                settingsNode.SelectSingleNode(cELEMENT_ACCEPTEDIP).InnerText = AcceptedIP;

                settingsNode.SelectSingleNode(cELEMENT_USERNAME).InnerText = Username;
                settingsNode.SelectSingleNode(cELEMENT_PASSWORD).InnerText = Password;
                settingsNode.SelectSingleNode(cELEMENT_ORGID).InnerText = OrgID;
                settingsNode.SelectSingleNode(cELEMENT_ORGNAME).InnerText = OrgName;
                settingsNode.SelectSingleNode(cELEMENT_ACCPACVERSION).InnerText = AccpacVersion;

                if (settingsNode.SelectSingleNode(TypeNode) == null)
                {
                    settingsNode.AppendChild(CreateSettingsNode(TypeNode, Convert.ToInt32(WebConnectSettingsType.Accpac).ToString(), doc));
                }

                // A missing flag element is created with the value and then set again below, so
                // both paths end with the current 0 or 1.
                XmlNode allowEditingNode = settingsNode.SelectSingleNode(AllowEditingNode);
                if (allowEditingNode == null)
                {
                    allowEditingNode = CreateSettingsNode(AllowEditingNode, Convert.ToInt32(AllowEditing).ToString(), doc);
                    settingsNode.AppendChild(allowEditingNode);
                }
                allowEditingNode.InnerText = Convert.ToInt32(AllowEditing).ToString();

                XmlNode allowInsertingNode = settingsNode.SelectSingleNode(AllowInsertingNode);
                if (allowInsertingNode == null)
                {
                    allowInsertingNode = CreateSettingsNode(AllowInsertingNode, Convert.ToInt32(AllowInserting).ToString(), doc);
                    settingsNode.AppendChild(allowInsertingNode);
                }
                allowInsertingNode.InnerText = Convert.ToInt32(AllowInserting).ToString();

                XmlNode insertableNode;
                XmlNode existingNode = settingsNode.SelectSingleNode(UpdatableViewsNode);
                // We're either updating or adding this node.  Remove it and then decide if we should add.
                if (existingNode != null)
                    settingsNode.RemoveChild(existingNode);

                insertableNode = CreateUpdateableViewsNode(doc);
                settingsNode.AppendChild(insertableNode);

                existingNode = settingsNode.SelectSingleNode(InsertableViewsNode);
                if (existingNode != null)
                    settingsNode.RemoveChild(existingNode);

                insertableNode = CreateInsertableViewsNode(doc);
                settingsNode.AppendChild(insertableNode);

                // BANKS is removed and rebuilt from the current list like the view nodes, so banks
                // removed in memory vanish from the file; the new child goes to the end of the
                // element.
                existingNode = settingsNode.SelectSingleNode("BANKS");
                if (existingNode != null)
                    settingsNode.RemoveChild(existingNode);
                settingsNode.AppendChild(banks.BanksToXml(doc));

                // Appending the found element to the root moves it to be the root's last child,
                // wherever it sat before.
                doc.SelectSingleNode(RootNode).AppendChild(settingsNode);

                // update pay avai
                XmlNode payAvaNode = settingsNode.SelectSingleNode("PAYMENTSENABLED");
                if (payAvaNode == null)
                {
                    payAvaNode = doc.CreateElement("PAYMENTSENABLED");
                    settingsNode.AppendChild(payAvaNode);
                }
                payAvaNode.InnerText = paymentsEnabled.ToString();

                // The two payment-code elements are treated as a pair, as in the constructor: both
                // are created only when ACHPAYMENTCODE is missing.
                XmlNode achPaymentNode = settingsNode.SelectSingleNode(AchPaymentNode);
                XmlNode cardPaymentNode = settingsNode.SelectSingleNode(CardPaymentNode);
                if (achPaymentNode == null)
                {
                    achPaymentNode = doc.CreateElement(AchPaymentNode);
                    cardPaymentNode = doc.CreateElement(CardPaymentNode);

                    settingsNode.AppendChild(achPaymentNode);
                    settingsNode.AppendChild(cardPaymentNode);
                }

                achPaymentNode.InnerText = checkPaymentCode;
                cardPaymentNode.InnerText = cardPaymentCode;

                XmlNode spsProcessingNode = settingsNode.SelectSingleNode(SPSProcessingCodeNode);

                if (spsProcessingNode == null)
                {
                    spsProcessingNode = doc.CreateElement(SPSProcessingCodeNode);

                    settingsNode.AppendChild(spsProcessingNode);
                }

                spsProcessingNode.InnerText = spsProcessingCode;

                // The remaining order-entry and reset elements follow one pattern: find the child,
                // create and append it if absent, then overwrite its text.
                XmlNode orderSrcNode = settingsNode.SelectSingleNode(OrderSourceNode);
                if (orderSrcNode == null)
                {
                    orderSrcNode = doc.CreateElement(OrderSourceNode);
                    settingsNode.AppendChild(orderSrcNode);
                }
                orderSrcNode.InnerText = orderSource.ToString();

                XmlNode calcTaxNode = settingsNode.SelectSingleNode(CalculateTaxNode);
                if (calcTaxNode == null)
                {
                    calcTaxNode = doc.CreateElement(CalculateTaxNode);
                    settingsNode.AppendChild(calcTaxNode);
                }
                calcTaxNode.InnerText = calculateTax.ToString();

                XmlNode onHoldNode = settingsNode.SelectSingleNode(OnHoldNode);
                if (onHoldNode == null)
                {
                    onHoldNode = doc.CreateElement(OnHoldNode);
                    settingsNode.AppendChild(onHoldNode);
                }
                onHoldNode.InnerText = orderOnHold.ToString();

                XmlNode zeroNode = settingsNode.SelectSingleNode(ZeroMiscNode);
                if (zeroNode == null)
                {
                    zeroNode = doc.CreateElement(ZeroMiscNode);
                    settingsNode.AppendChild(zeroNode);
                }

                zeroNode.InnerText = insertZeroValueMiscCharges.ToString();

                XmlNode wODescNode = settingsNode.SelectSingleNode(WebOrderDesc);
                if (wODescNode == null)
                {
                    wODescNode = doc.CreateElement(WebOrderDesc);
                    settingsNode.AppendChild(wODescNode);
                }
                wODescNode.InnerText = InsertWebOrderDesc.ToString();

                XmlNode wORefNode = settingsNode.SelectSingleNode(WebOrderRef);
                if (wORefNode == null)
                {
                    wORefNode = doc.CreateElement(WebOrderRef);
                    settingsNode.AppendChild(wORefNode);
                }
                wORefNode.InnerText = insertWebOrderRef.ToString();

                XmlNode oTLDNode = settingsNode.SelectSingleNode(OverwriteLineDesc);
                if (oTLDNode == null)
                {
                    oTLDNode = doc.CreateElement(OverwriteLineDesc);
                    settingsNode.AppendChild(oTLDNode);
                }
                oTLDNode.InnerText = overwriteLineItemDesc.ToString();

                XmlNode resetConnNode = settingsNode.SelectSingleNode(ResetConnectNode);
                if (resetConnNode == null)
                {
                    resetConnNode = doc.CreateElement(ResetConnectNode);
                    settingsNode.AppendChild(resetConnNode);
                }
                resetConnNode.InnerText = resetConnect.ToString();

                XmlNode resetConnTimeNode = settingsNode.SelectSingleNode(ResetConnectTimeNode);
                if (resetConnTimeNode == null)
                {
                    resetConnTimeNode = doc.CreateElement(ResetConnectTimeNode);
                    settingsNode.AppendChild(resetConnTimeNode);
                }
                // Short time text keeps hour and minute only, so seconds and the date are lost,
                // matching how RESETCONNECTIME is read back.
                resetConnTimeNode.InnerText = resetConnectTime.ToShortTimeString();
            }

            // Reached from both branches; if the write throws, the document in memory has already
            // been changed.
            doc.Save(OptionsLocation);
        }

        /// <summary>
        /// Start and Stop map the base lifecycle onto SignOn and SignOff.
        /// </summary>
        public override void Start()
        {
            SignOn();
        }

        public override void Stop()
        {
            SignOff();
        }
    }

    /// <summary>
    /// Keeps currency-to-bank-code pairs in list order; the same list is read from and written to a
    /// BANKS element with one BANK child, holding CURRENCY and CODE, per pair.
    /// </summary>
    public class Banks
    {
        public class Constants
        {
            public const string Enabled = "PAYMENTSENABLED";
            public const string BankRoot = "BANKS";
            public const string Bank = "BANK";
            public const string Currency = "CURRENCY";
            public const string Code = "CODE";
        }

        private List<Bank> banks;

        public List<Bank> AllBanks
        {
            get { return banks; }
        }

        public Banks()
        {
            banks = new List<Bank>();
        }

        public Banks(XmlNode node)
        {
            // Each BANK child must have both CODE and CURRENCY children; entries keep document
            // order, and duplicate currencies are kept too.
            XmlNodeList bankNodes = node.SelectNodes("BANK");

            banks = new List<Bank>();

            foreach (XmlNode bankNode in bankNodes)
            {
                string bank = bankNode.SelectSingleNode("CODE").InnerText;
                string currency = bankNode.SelectSingleNode("CURRENCY").InnerText;

                banks.Add(new Bank(bank, currency));
            }
        }
        /// <summary>
        /// Appends without checking for an existing entry, so SetBank("USD", "B1") then
        /// SetBank("USD", "B2") keeps both, and GetBankCode("USD") returns "B1".
        /// </summary>
        public void SetBank(string currency, string bankCode)
        {
            Bank bank = new Bank(bankCode, currency);
            banks.Add(bank);
        }

        /// <summary>
        /// Throws instead of returning null when no entry has the currency.
        /// </summary>
        public string GetBankCode(string currency)
        {
            Bank bank = GetBankFromCurrency(currency);

            if (bank != null)
            { return bank.BankCode; }
            else
            {
                throw new Exception(String.Format("Currency {0} does not have an associated bank."
                    , currency));
            }
        }
        /// <summary>
        /// Builds a detached BANKS element on the given document for the caller to append. CURRENCY
        /// is written before CODE, and the constructor looks them up by name, so order does not
        /// matter on reload.
        /// </summary>
        public XmlNode BanksToXml(XmlDocument parentDoc)
        {
            XmlNode banksNode = parentDoc.CreateElement("BANKS");

            foreach (Bank bank in banks)
            {
                string bankCode = bank.BankCode;
                string bankCurrency = bank.Currency;

                XmlNode banksNode_Bank = parentDoc.CreateElement("BANK");
                XmlNode banksNode_Currency = parentDoc.CreateElement("CURRENCY");
                XmlNode banksNode_Code = parentDoc.CreateElement("CODE");

                banksNode_Currency.InnerText = bankCurrency;
                banksNode_Code.InnerText = bankCode;

                banksNode_Bank.AppendChild(banksNode_Currency);
                banksNode_Bank.AppendChild(banksNode_Code);

                banksNode.AppendChild(banksNode_Bank);
            }

            return banksNode;
        }
        private Bank GetBankFromCurrency(string currency)
        {
            // List.Find returns the first match or null; string.Equals is ordinal and
            // case-sensitive, so "usd" does not find "USD".
            return banks.Find(delegate(Bank b)
            {
                return b.Currency.Equals(currency);
            }
            );
        }
    }

    public class Bank
    {
        private string bank;
        private string currency;

        public string BankCode
        {
            get { return bank; }
            set { bank = value; }
        }
        public string Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        public Bank()
        {
            currency = String.Empty;
            bank = String.Empty;
        }

        public Bank(string bankCode, string currencyCode)
        {
            bank = bankCode;
            currency = currencyCode;
        }

        /// <summary>
        /// Only Currency is compared, so two Banks with the same currency and different codes are
        /// equal, which affects List methods such as Contains and Remove; any non-Bank falls back
        /// to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj.GetType() == typeof(Bank))
            {
                return ((Bank)obj).Currency.Equals(this.Currency);
            }
            return base.Equals(obj);
        }
    }
}
