/*
 * Reports the stored Accpac connection settings as an XML document made of an XML element, then
 * LIST, then one RESULT element with one child per setting. GetOutput casts Options to
 * AccpacServerOptions, passes the encrypted text settings through Encryptor.Decrypt and takes the
 * database settings as stored. Booleans, the order source number and the reset time are written
 * through ToString, while banks, updateable views and insertable views become nested lists.
 * Neither stored password is read, so none is written, and Close has nothing to release.
 */
using System;
using System.Collections.Generic;
using Veltato.Sage300.Serializer;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using System.Xml;
using LorraTo.Security;

namespace LorraTo.Bridges.Accpac
{
    internal class SageSettingRetrieve : APortalBridge
    {
        public SageSettingRetrieve(WebConnectSettings opts, AltezoInput input)
            : base(opts, input)
        {
        }

        public override XmlDocument GetOutput()
        {
            // The constructor accepts WebConnectSettings, but Options must hold an
            // AccpacServerOptions here or the cast throws InvalidCastException.
            AccpacServerOptions accpacSetting = (AccpacServerOptions)this.Options;
            // Database settings are read as plain strings, while each value passed to Decrypt
            // below is stored encrypted.
            string sqlUsername = accpacSetting.DatabaseSettings.DatabaseUsername;
            string company = accpacSetting.DatabaseSettings.DatabaseName;
            string sqlServer = accpacSetting.DatabaseSettings.ServerName;
            
            string connectionName = Encryptor.Decrypt(accpacSetting.Source);
            string sageUser = Encryptor.Decrypt(accpacSetting.Username);
            string orgId = Encryptor.Decrypt(accpacSetting.OrgID);
            string cardPaymentCode = Encryptor.Decrypt(accpacSetting.CardPaymentCode);
            // Banks, updateable views and insertable views are enumerated below, so none of these
            // lists may be null.
            List<Bank> bankInfos = accpacSetting.BanksInfo.AllBanks;
            string spsProcessingCode = Encryptor.Decrypt(accpacSetting.SPSProcessingCode);
            List<UpdateableView> updateableView = accpacSetting.UpdateableViews;
            string acceptedIP = Encryptor.Decrypt(accpacSetting.AcceptedIP);
            string acceptedUrl = Encryptor.Decrypt(accpacSetting.AcceptedUrl);
            bool allowEditing = accpacSetting.AllowEditing;
            bool allowInserting = accpacSetting.AllowInserting;
            bool calculateTax = accpacSetting.CalculateTax;
            List<InsertableView> insertableView = accpacSetting.InsertableViews;
            bool insertWebOrderDesc = accpacSetting.InsertWebOrderDesc;
            bool insertWebOrderRef = accpacSetting.InsertWebOrderRef;
            bool insertZeroValueMiscCharges = accpacSetting.InsertZeroValueMiscCharges;
            bool orderOnHold = accpacSetting.OrderOnHold;
            int orderSource = accpacSetting.OrderSource;
            string orgName = Encryptor.Decrypt(accpacSetting.OrgName);
            bool overwriteLineItemDesc = accpacSetting.OverwriteLineItemDesc;
            bool paymentsEnabled = accpacSetting.PaymentsEnabled;
            bool resetConnect = accpacSetting.ResetConnect;
            // Later written with DateTime.ToString(), so its text follows the current culture's
            // general date and time format.
            DateTime resetConnectTime = accpacSetting.ResetConnectTime;

            // Constructs the response xml
            XmlDocument responseDocument = new XmlDocument();
            XmlDeclaration xmlDec = responseDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            // Children are added to RESULT first; RESULT goes into LIST, LIST into XML, and XML
            // into the document at the end.
            XmlNode xml = responseDocument.CreateElement("XML");
            XmlNode list = responseDocument.CreateElement("LIST");
            XmlNode result = responseDocument.CreateElement("RESULT");

            XmlNode sqlUsernameNode = responseDocument.CreateElement("SqlUserName");
            sqlUsernameNode.InnerText = sqlUsername;
            result.AppendChild(sqlUsernameNode);

            XmlNode companyNode = responseDocument.CreateElement("DatabaseName");
            companyNode.InnerText = company;
            result.AppendChild(companyNode);

            XmlNode sqlServerNode = responseDocument.CreateElement("SqlServerName");
            sqlServerNode.InnerText = sqlServer;
            result.AppendChild(sqlServerNode);

            // The decrypted Source setting is published under the name ConnectionName.
            XmlNode orgRefNode = responseDocument.CreateElement("ConnectionName");
            orgRefNode.InnerText = connectionName;
            result.AppendChild(orgRefNode);

            XmlNode sageUsernameNode = responseDocument.CreateElement("SageUserName");
            sageUsernameNode.InnerText = sageUser;
            result.AppendChild(sageUsernameNode);

            // Element names differ from the setting names: OrgID goes out as CompanyId and
            // CardPaymentCode as PaymentCode, the same keys SageSettingUpdate reads back.
            XmlNode orgIDNode = responseDocument.CreateElement("CompanyId");
            orgIDNode.InnerText = orgId;
            result.AppendChild(orgIDNode);

            XmlNode cardPaymentCodeNode= responseDocument.CreateElement("PaymentCode");
            cardPaymentCodeNode.InnerText = cardPaymentCode;
            result.AppendChild(cardPaymentCodeNode);

            XmlNode spsProcessingCodeNode = responseDocument.CreateElement("SPSProcessingCode");
            spsProcessingCodeNode.InnerText = spsProcessingCode;
            result.AppendChild(spsProcessingCodeNode);

            // One Bank element per stored bank, each with BankCode and Currency, in list order; an
            // empty list leaves BankInfos with no children.
            XmlNode bankInfoNodes = responseDocument.CreateElement("BankInfos");
            foreach(Bank aBank in bankInfos)
            {
                XmlNode aBankInfo = responseDocument.CreateElement("Bank");

                XmlNode bankCodeNode = responseDocument.CreateElement("BankCode");
                XmlNode currencyCodeNode = responseDocument.CreateElement("Currency");
                bankCodeNode.InnerText = aBank.BankCode;
                currencyCodeNode.InnerText = aBank.Currency;

                aBankInfo.AppendChild(bankCodeNode);
                aBankInfo.AppendChild(currencyCodeNode);

                bankInfoNodes.AppendChild(aBankInfo);
            }

            result.AppendChild(bankInfoNodes);

            XmlNode updateNode = responseDocument.CreateElement("UpdateableViews");

            //setup list of Updatable views
            foreach (UpdateableView aUpdateableView in updateableView)
            {
                // Each updateable view becomes an element named by its decrypted view ID, so that
                // ID must be a valid XML name or CreateElement throws. Its fields become FIELD1,
                // FIELD2 and so on in list order; three fields give FIELD1 to FIELD3, each holding
                // a field name.
                XmlNode view = responseDocument.CreateElement(Encryptor.Decrypt(aUpdateableView.ViewID));
                for (int i = 0; i < aUpdateableView.Fields.Count; i++)
                {
                    ViewField field = aUpdateableView.Fields[i];
                    XmlNode fieldNode = responseDocument.CreateElement(String.Format("FIELD{0}", i + 1));
                    fieldNode.InnerText = field.FieldName;
                    view.AppendChild(fieldNode);
                }
                updateNode.AppendChild(view);
            }
            result.AppendChild(updateNode);

            XmlNode acceptedIPNode = responseDocument.CreateElement("AcceptedIP");
            acceptedIPNode.InnerText = acceptedIP;
            result.AppendChild(acceptedIPNode);

            XmlNode acceptedUrlNode = responseDocument.CreateElement("AcceptedUrl");
            acceptedUrlNode.InnerText = acceptedUrl;
            result.AppendChild(acceptedUrlNode);

            XmlNode allowEditingNode = responseDocument.CreateElement("AllowEditing");
            // bool.ToString writes 'True' or 'False'; the other flags below follow the same rule.
            allowEditingNode.InnerText = allowEditing.ToString();
            result.AppendChild(allowEditingNode);

            XmlNode allowInsertingNode = responseDocument.CreateElement("AllowInserting");
            allowInsertingNode.InnerText = allowInserting.ToString();
            result.AppendChild(allowInsertingNode);

            XmlNode calculateTaxNode = responseDocument.CreateElement("CalculateTax");
            calculateTaxNode.InnerText = calculateTax.ToString();
            result.AppendChild(calculateTaxNode);

            XmlNode insertableViewNode = responseDocument.CreateElement("InsertableViews");
            // Insertable views are numbered the same way, VIEW1 upward, with the decrypted view ID
            // as element text rather than as the element name.
            for (int i =0; i < insertableView.Count ; i ++)
            {
                InsertableView field = insertableView[i];
                XmlNode fieldNode = responseDocument.CreateElement(String.Format("VIEW{0}",i + 1));
                fieldNode.InnerText = Encryptor.Decrypt(field.ViewID);
                insertableViewNode.AppendChild(fieldNode);
            }
            result.AppendChild(insertableViewNode);

            XmlNode insertWebOrderDescNode = responseDocument.CreateElement("InsertWebOrderDesc");
            insertWebOrderDescNode.InnerText = insertWebOrderDesc.ToString();
            result.AppendChild(insertWebOrderDescNode);

            XmlNode insertWebOrderRefNode = responseDocument.CreateElement("InsertWebOrderRef");
            insertWebOrderRefNode.InnerText = insertWebOrderRef.ToString();
            result.AppendChild(insertWebOrderRefNode);

            XmlNode insertZeroValueMiscChargesNode = responseDocument.CreateElement("InsertZeroValueMiscCharges");
            insertZeroValueMiscChargesNode.InnerText = insertZeroValueMiscCharges.ToString();
            result.AppendChild(insertZeroValueMiscChargesNode);

            XmlNode orderOnHoldNode = responseDocument.CreateElement("OrderOnHold");
            orderOnHoldNode.InnerText = orderOnHold.ToString();
            result.AppendChild(orderOnHoldNode);

            XmlNode orderSourceNode = responseDocument.CreateElement("OrderSource");
            orderSourceNode.InnerText = orderSource.ToString();
            result.AppendChild(orderSourceNode);

            XmlNode orgNameNode = responseDocument.CreateElement("OrgName");
            orgNameNode.InnerText = orgName;
            result.AppendChild(orgNameNode);

            XmlNode overwriteLineItemDescNode = responseDocument.CreateElement("OverwriteLineItemDesc");
            overwriteLineItemDescNode.InnerText = overwriteLineItemDesc.ToString();
            result.AppendChild(overwriteLineItemDescNode);

            XmlNode paymentsEnabledNode = responseDocument.CreateElement("PaymentsEnabled");
            paymentsEnabledNode.InnerText = paymentsEnabled.ToString();
            result.AppendChild(paymentsEnabledNode);

            XmlNode resetConnectNode = responseDocument.CreateElement("ResetConnect");
            resetConnectNode.InnerText = resetConnect.ToString();
            result.AppendChild(resetConnectNode);

            XmlNode resetConnectTimeNode = responseDocument.CreateElement("ResetConnectTime");
            resetConnectTimeNode.InnerText = resetConnectTime.ToString();
            result.AppendChild(resetConnectTimeNode);


            list.AppendChild(result);

            xml.AppendChild(list);

            // Only the XML element is appended to the document, so it becomes the document
            // element.
            responseDocument.AppendChild(xml);

            return responseDocument;
        }

        /// <summary>
        /// No link or view is opened by this class, so there is nothing to close.
        /// </summary>
        public override void Close()
        {
        }
    }
}
