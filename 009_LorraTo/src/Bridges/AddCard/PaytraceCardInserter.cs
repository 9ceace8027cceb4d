/*
 * Records a card in a Paytrace customer vault through an external PaytraceWrapper.dll found under
 * the plugin folder next to the running assembly. GetOutput loads that assembly, creates its
 * PaytraceWrapper type and calls RecordPaytraceCustomerVault late-bound with values read from the
 * command's fields through CardInfo. The expiry date is split into year and month, and the vendor
 * name is mapped to a numeric card type. Required fields that are missing stop the call with an
 * exception.
 */
using OblaLor.Tools;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using LorraTo.Bridges.Database;
using LorraTo.Settings;

namespace LorraTo.Bridges.AddCard {
    class PaytraceCardInserter : ADatabasePortalBridge {
        #region XML Constants
        const string XML_CARDDESC = "CARDDESC";
        const string XML_EXPDATE = "EXPDATE";
        const string XML_NAMEONCARD = "NAMEONCARD";
        const string XML_BILLCOUNTRY = "BILLCOUNTRY";
        const string XML_BILLCITY = "BILLCITY";
        const string XML_BILLADDR1 = "BILLADDR1";
        const string XML_BILLADDR2 = "BILLADDR2";
        const string XML_CUSTOMERPHONE = "CUSTOMERPHONE";
        const string XML_SAGECUSTOMERCODE = "SAGECUSTOMERCODE";
        const string XML_CURRENCY = "CURRENCY";
        const string XML_DEFPAYMCODE = "DEFPAYMCODE";
        const string XML_BILLSTATE = "BILLSTATE";
        const string XML_CUSTOMEREMAIL = "CUSTOMEREMAIL";
        const string XML_DATELASTMN = "DATELASTMN";
        const string XML_SWACTIVE = "SWACTIVE";
        const string XML_SWDEFCARD = "SWDEFCARD";
        const string XML_GATEWAYCUSTOMERID = "GATEWAYCUSTOMERID";
        const string XML_BILLZIP = "BILLZIP";
        const string XML_CARDVENDOR = "CARDVENDOR";
        const string XML_LAST4 = "LAST4";
        #endregion

        /// <summary>
        /// Nothing beyond the base setup is needed; the plugin is only located when GetOutput runs.
        /// </summary>
        public PaytraceCardInserter(WebConnectSettings opts, AltezoInput input) : base(opts, input) {

        }

        public override System.Xml.XmlDocument GetOutput() {
            // The plugin path is resolved relative to the directory of the executing assembly, not
            // the working directory.
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string pluginPath = Path.Combine(PluginFolder, "Paytrace");

            string fullPluginPath = Path.Combine(path, pluginPath, "PaytraceWrapper.dll");

            // The check runs before any field is read, so a missing plugin fails even for valid
            // input.
            if (!File.Exists(fullPluginPath))
                throw new Exception("Paytrace integration not found.");

            CardInfo cardInf = new CardInfo(Input);

            Assembly asm = Assembly.LoadFile(fullPluginPath);

            // Matches on the simple type name only, taking the first exported type named
            // PaytraceWrapper in any namespace.
            Type ptWrap = asm.GetExportedTypes().Where(t => t.Name.Equals("PaytraceWrapper")).FirstOrDefault();

            if (ptWrap == null)
                throw new Exception("Unable to load Paytrace Wrapper object.");

            // Because obj is dynamic, the method below is bound at run time, and a missing method
            // or a wrong signature throws only when the call is made.
            dynamic obj = Activator.CreateInstance(ptWrap);

            int cardType = GetCardType(cardInf);

            string expiryMonth = GetExpiryMonth(cardInf);
            string expiryYear = GetExpiryYear(cardInf);

            // Arguments are positional and must match the wrapper's parameter order. Fields passed
            // with true throw if absent, and the others default to an empty string.
            obj.RecordPaytraceCustomerVault(
                GetCardField(cardInf, XML_SAGECUSTOMERCODE, true),
                GetCardField(cardInf, XML_GATEWAYCUSTOMERID, true),
                GetCardField(cardInf, XML_CURRENCY, true),
                GetCardField(cardInf, XML_LAST4, true),
                expiryMonth,
                expiryYear,
                GetCardField(cardInf, XML_CARDDESC),
                cardType,
                GetCardField(cardInf, XML_DEFPAYMCODE, true),
                GetCardField(cardInf, XML_CUSTOMEREMAIL, false),
                GetCardField(cardInf, XML_NAMEONCARD, true),
                GetCardField(cardInf, XML_NAMEONCARD, true),
                GetCardField(cardInf, XML_BILLADDR1),
                GetCardField(cardInf, XML_BILLADDR2),
                GetCardField(cardInf, XML_BILLCITY),
                GetCardField(cardInf, XML_BILLZIP),
                GetCardField(cardInf, XML_BILLSTATE),
                GetCardField(cardInf, XML_BILLCOUNTRY),
                GetCardField(cardInf, XML_CUSTOMERPHONE)
                );

            // Returns the success document with -1 as the card ID.
            return GetSuccessXml(-1);
        }

        /// <summary>
        /// Returns characters 2 and 3 of EXPDATE; for example, "20261130" gives "26". A missing key
        /// throws KeyNotFoundException, and a value shorter than 4 characters throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetExpiryYear(CardInfo cardInfo) {
            string expiryDate = cardInfo.CardFields[XML_EXPDATE];

            // This will result in the last two digits of the year
            string yearStr = expiryDate.Substring(2, 2);

            return yearStr;
        }

        /// <summary>
        /// Returns characters 4 and 5 of EXPDATE; for example, "20261130" gives "11", and a value
        /// shorter than 6 characters throws.
        /// </summary>
        private string GetExpiryMonth(CardInfo cardInfo) {
            string expiryDate = cardInfo.CardFields[XML_EXPDATE];

            string monthStr = expiryDate.Substring(4, 2);

            return monthStr;
        }

        /// <summary>
        /// The comparison ignores case through ToUpper, so "Visa" gives 1. Both AMEX spellings give
        /// 2, and any unlisted name gives 4. CARDVENDOR must be present or the indexer throws.
        /// </summary>
        private int GetCardType(CardInfo cardInfo) {
            string cardType = cardInfo.CardFields[XML_CARDVENDOR];

            switch (cardType.ToUpper()) {
                case "MASTERCARD":
                    return 0;
                case "VISA":
                    return 1;
                case "AMEX":
                case "AMERICANEXPRESS":
                    return 2;
                case "DISCOVER":
                    return 3;
                default:
                    return 4; //Unknown
            }
        }

        /// <summary>
        /// A present key returns its value even if it is empty; an absent key throws only when
        /// required is true.
        /// </summary>
        private string GetCardField(CardInfo cardInfo, string fieldName, bool required = false) {

            if (cardInfo.CardFields.ContainsKey(fieldName))
                return cardInfo.CardFields[fieldName];

            if (required) {
                throw new Exception(string.Format("Required field {0} not present.", fieldName));
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns an empty string, since GetOutput issues no query of its own.
        /// </summary>
        protected override string GetQueryString() {
            return "";
        }
    }
}
