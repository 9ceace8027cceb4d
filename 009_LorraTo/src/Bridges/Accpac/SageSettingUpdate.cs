/*
 * Applies connection settings sent in the request to the stored AccpacServerOptions, saves them
 * and restarts the connection. NAME/VALUE pairs from FIELD elements go into a dictionary; each
 * known key replaces its setting, absent keys leave it unchanged, and password keys are ignored
 * when blank or containing '*'. The required SOURCE value and the Sage values are encrypted before
 * being stored, and bank codes are merged by currency. Then the database settings and the options
 * are saved, the connection is stopped if signed in and started again, and a success document is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltato.Sage300.Serializer;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using System.Xml;
using LorraTo.Security;

namespace LorraTo.Bridges.Accpac
{
    internal class SageSettingUpdate : APortalBridge
    {
        public const string CONNECT_SERVICE_NAME = "Veltato Connect";
        public const int SERVICE_TIMEOUT = 10000;

        public SageSettingUpdate(WebConnectSettings opts, AltezoInput input)
            : base(opts, input)
        {
        }

        public override XmlDocument GetOutput()
        {
            AccpacServerOptions accpacSetting = (AccpacServerOptions)this.Options;

            var request = this.Input.GetDocument();

            // Constructs the request Dictionary
            Dictionary<string, string> requestDictionary = new Dictionary<string, string>();
            // Each FIELD needs NAME and VALUE children, and a repeated NAME makes Dictionary.Add
            // throw, failing the update before any setting is changed.
            request
                .GetElementsByTagName("FIELD")
                .Cast<XmlNode>()
                .ToList()
                .ForEach(x => requestDictionary.Add(x.SelectSingleNode("NAME").InnerText, x.SelectSingleNode("VALUE").InnerText));

            // 20201213 Replacing the first encrypted three fields because the connections file now gets updated with them
            string source             = Encryptor.Encrypt(request.SelectSingleNode("//XML/SOURCE").InnerText);

            // A missing //XML/SOURCE node makes the line above throw; the one encrypted value is
            // stored on both the options and the database settings.
            accpacSetting.Source      = source;
            accpacSetting.DatabaseSettings.Source = source;

            // Current values are captured so that keys absent from the request write the same
            // value back.
            string currentSqlUsername = accpacSetting.DatabaseSettings.DatabaseUsername;
            string currentSqlPassword = accpacSetting.DatabaseSettings.DatabasePassword;
            string currentCompany     = accpacSetting.DatabaseSettings.DatabaseName;
            string currentSqlServer   = accpacSetting.DatabaseSettings.ServerName;

            //--------------------------- DatabaseSettings-----------------------------------
            // Updates the SQL Username if provided
            if (requestDictionary.ContainsKey("SqlUserName"))
                accpacSetting.DatabaseSettings.DatabaseUsername = requestDictionary["SqlUserName"].ToString();
            else
                accpacSetting.DatabaseSettings.DatabaseUsername = currentSqlUsername;

            // Restored first, so the SQL password changes only when the check below accepts a new
            // value.
            accpacSetting.DatabaseSettings.DatabasePassword = currentSqlPassword;

            // Updates the SQL Password if provided
            if (requestDictionary.ContainsKey("SqlUserPassword"))
            {
                string newSqlPassword = requestDictionary["SqlUserPassword"].ToString();

                // A value containing '*' or made only of white space leaves the stored password as
                // it is: '****' or '' changes nothing, while 'abc1' replaces it.
                if (!newSqlPassword.Contains("*") && !string.IsNullOrWhiteSpace(newSqlPassword))
                {
                    accpacSetting.DatabaseSettings.DatabasePassword = newSqlPassword;
                }
            }

            // Updates the Database if provided
            if (requestDictionary.ContainsKey("DatabaseName"))
                accpacSetting.DatabaseSettings.DatabaseName = requestDictionary["DatabaseName"].ToString();
            else
                accpacSetting.DatabaseSettings.DatabaseName = currentCompany;

            // Updates the Server Name if provided
            if (requestDictionary.ContainsKey("SqlServerName"))
                accpacSetting.DatabaseSettings.ServerName = requestDictionary["SqlServerName"].ToString();
            else
                accpacSetting.DatabaseSettings.ServerName = currentSqlServer;


            //--------------------------- DEpracated -----------------------------------
            string currentOrgName     = Encryptor.Decrypt(accpacSetting.OrgName);
            string currentSageUser    = Encryptor.Decrypt(accpacSetting.Username);
            string currentSagePass    = Encryptor.Decrypt(accpacSetting.Password);
            string currentOrgId       = Encryptor.Decrypt(accpacSetting.OrgID);
            string currentCreditCard  = Encryptor.Decrypt(accpacSetting.CardPaymentCode);

            // Updates the OrgName if provided
            if (requestDictionary.ContainsKey("CompanyName"))
                accpacSetting.OrgName = Encryptor.Encrypt(requestDictionary["CompanyName"].ToString());

            // Updates the SageUser if provided
            if (requestDictionary.ContainsKey("SageUser"))
                accpacSetting.Username = Encryptor.Encrypt(requestDictionary["SageUser"].ToString());

            // Updates the SagePassword if provided
            if (requestDictionary.ContainsKey("SageUserPassword"))
            {
                string newSagePassword = requestDictionary["SageUserPassword"].ToString();

                // Same rule as the SQL password; an accepted value is encrypted before it is
                // stored.
                if (!newSagePassword.Contains("*") && !string.IsNullOrWhiteSpace(newSagePassword))
                {
                    accpacSetting.Password = Encryptor.Encrypt(newSagePassword);
                }
            }

            // Updates the OrgID if provided
            if (requestDictionary.ContainsKey("CompanyId"))
                accpacSetting.OrgID = Encryptor.Encrypt(requestDictionary["CompanyId"].ToString());

            // Updates the CardPaymentCode if provided
            if (requestDictionary.ContainsKey("PaymentCode"))
                accpacSetting.CardPaymentCode = Encryptor.Encrypt(requestDictionary["PaymentCode"].ToString());

            // Updates the Bank infos
            Dictionary<string, string> bankInfos = new Dictionary<string, string>();
            // BANKINFO entries are keyed by CURRENCY, so two entries with the same currency throw;
            // each needs CURRENCY and BANKCODE children.
            var bankNode = request.GetElementsByTagName("BANKINFO");

            if (bankNode != null && bankNode.Count > 0)
            {
                bankNode
                    .Cast<XmlNode>()
                    .ToList()
                    .ForEach(x => bankInfos.Add(x.SelectSingleNode("CURRENCY").InnerText, x.SelectSingleNode("BANKCODE").InnerText));

                foreach (KeyValuePair<string, string> bankInfo in bankInfos)
                {
                    // Currency matching is case-sensitive; a match gets the new bank code,
                    // otherwise a Bank is added with the code and then the currency as constructor
                    // arguments.
                    Bank aBank = accpacSetting.BanksInfo.AllBanks.FirstOrDefault(b => b.Currency.Equals(bankInfo.Key));

                    if (aBank != null)
                    {
                        aBank.BankCode = bankInfo.Value;
                    }
                    else
                    {
                        accpacSetting.BanksInfo.AllBanks.Add(new Bank(bankInfo.Value, bankInfo.Key));
                    }
                }
            }


            // Encrypt and save values
            accpacSetting.DatabaseSettings.SaveWithEncryption();
            // The database settings go through SaveWithEncryption and the options through Save,
            // both before the restart below.
            accpacSetting.Save();

            // Stop is called only for a signed-in connection, while Start is called on every
            // update.
            if (accpacSetting.SignedIn)
            {
                accpacSetting.Stop();
            }

            accpacSetting.Start();

            XmlDocument output = GetSuccessXml();

            return output;
        }

        public override void Close()
        {
        }

        
    }
}
