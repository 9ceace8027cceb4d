using System;
using System.Collections.Generic;
using System.Xml;

namespace LorraTo.Bridges.Accpac.ReceiptCreator
{
    /// <summary>
    /// Data object for a single Transaction in receipt document file
    /// Contains states, and success of transactions being applied.
    /// </summary>
    public class ReceiptTransaction
    {
        internal const string SuccessMessage = "Transaction processed without errors.";
        internal const string Failmessage = "Transaction failed to process without errors.";
        internal const string DefaultMessage = "Transaction not yet processed.";

        #region File Variables

        /// <summary>
        /// Credit card number used for the transaction.  Not to be stored beyond the processing of a batch.
        /// Eg 1111 1222 3333 4444
        /// </summary>
        public string CardNumber { get; set; }

        /// <summary>
        /// Name that appears on the credit card.
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// Date the Transaction was created (and/or the input file was created).
        /// </summary>
        public DateTime TransactionDate { get; set; }

        /// <summary>
        /// Credit card authorization reference number.
        /// Optional.
        /// </summary>
        public string CCAuthRef { get; set; }

        /// <summary>
        /// Credit card capture reference number.
        /// Optional.
        /// </summary>
        public string CCCaptureRef { get; set; }

        /// <summary>
        /// Optional.
        /// 
        /// Consumer Email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Payment Type that processed this transaction
        /// </summary>
        public string PaymentType { get; set; }

        /// <summary>
        /// Optional.
        /// 
        /// Consumer Phone number.
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// CurrencyCode
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// OrderTotal (HomeAmount)
        /// </summary>
        public decimal OrderTotal { get; set; }

        /// <summary>
        /// Payment Merchant Code, used to lookup a payment merchant code in Sage 300
        /// </summary>
        public string CCPayMerchCode { get; set; }

        /// <summary>
        /// Expiry Month (01 to 12)
        /// </summary>
        public int ExpiryMonth { get; set; }

        /// <summary>
        /// Expiry year (2000 to 2099)
        /// </summary>
        public int ExpiryYear { get; set; }

        /// <summary>
        /// Credit Card Capture Code (Y or N).  Always accepts 'Y'
        /// </summary>
        public string CCCaptureCode { get; set; }

        /// <summary>
        /// Credit Card CCAVSCode
        /// </summary>
        public string CCAVSCode { get; set; }

        /// <summary>
        /// Credit Card CCVD
        /// </summary>
        public string CCVD { get; set; }

        /// <summary>
        /// Credit Card CCAuth Code (N or Y)
        /// </summary>
        public string CCAuthCode { get; set; }

        /// <summary>
        /// Order Reference and/or Transaction Reference
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Description of transaction
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Accounts Receivable (AR) Customer Number
        /// </summary>
        public string ARCustNo { get; set; }

        // Optional fields

        /// <summary>
        /// Consumer address ine 1
        /// </summary>
        public string AddressLine1 { get; set; }
        /// <summary>
        /// Consumer address ine 2
        /// </summary>
        public string AddressLine2 { get; set; }
        /// <summary>
        /// Consumer address City
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Consumer address State
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// Consumer address Zip
        /// </summary>
        public string Zip { get; set; }
        /// <summary>
        /// Consumer address Country
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// List of documents that this transaction will pay (apply).
        /// </summary>
        public List<ReceiptDocument> Documents { get; set; } = new List<ReceiptDocument>();

        #endregion

        #region Process Variables

        /// <summary>
        /// True if the transaction process was successful without any errors
        /// </summary>
        public bool ProcessSuccessful { get; set; } = false;

        /// <summary>
        /// The message that will be returned when calling SageTransaction.GetProcessMessage()
        /// </summary>
        public string ProcessMessage { get; set; } = DefaultMessage;

        /// <summary>
        /// Batch number for this transaction
        /// </summary>
        public int BatchNumber { get; set; } = ReceiptDocument.DefaultEntryNumber;
        #endregion

        /// <summary>
        /// Every required node is checked in the order below, so a file with several missing nodes
        /// only reports the first one.
        /// </summary>
        public ReceiptTransaction(XmlNode node)
        {
            // String values, some are "required," and will throw an exception is the value is missing
            CardNumber = XmlHelper.GetNodeText(node, "CCardNumber", true);
            CardName = XmlHelper.GetNodeText(node, "CCName", true);

            // Date values, throw exceptions if unable to parse
            try
            {
                // Date is required even when DateTime is supplied, and it must still parse,
                // because it is parsed before DateTime is looked at.
                var date = XmlHelper.GetNodeText(node, "Date", true);
                var dateTime = XmlHelper.GetNodeText(node, "DateTime", false);

                var batchDate = DateTime.Parse(date);
                if (!String.IsNullOrWhiteSpace(dateTime))
                {
                    // DateTime is read as UTC and converted to server local time; for example
                    // 2020-01-01T05:00 with the server at UTC-5 gives midnight on 2020-01-01. It
                    // then replaces the Date value.
                    batchDate = DateTime.SpecifyKind(DateTime.Parse(dateTime), DateTimeKind.Utc).ToLocalTime();
                }
                TransactionDate = batchDate;
            }
            catch { throw new Exception("Unable to parse Date node in xml."); }

            CCAuthRef = XmlHelper.GetNodeText(node, "CCAuthRef");
            CCCaptureRef = XmlHelper.GetNodeText(node, "CCCaptureRef");
            CCAuthCode = XmlHelper.GetNodeText(node, "CCAuthCode", true);
            CCAVSCode = XmlHelper.GetNodeText(node, "CCAVSCode", true);
            CCCaptureCode = XmlHelper.GetNodeText(node, "CCCaptureCode", true);
            CCPayMerchCode = XmlHelper.GetNodeText(node, "CCPayMerchCode", true);
            CCVD = XmlHelper.GetNodeText(node, "CCVD", true);
            // Expiry month and year are parsed without a wrapper, so a bad value throws the plain
            // parse error instead of a message naming the node.
            ExpiryMonth = int.Parse(XmlHelper.GetNodeText(node, "CCExpiryMonth", true));
            ExpiryYear = int.Parse(XmlHelper.GetNodeText(node, "CCExpiryYear", true));
            Email = XmlHelper.GetNodeText(node, "Email");
            Phone = XmlHelper.GetNodeText(node, "Phone");
            AddressLine1 = XmlHelper.GetNodeText(node, "Addr1");
            AddressLine2 = XmlHelper.GetNodeText(node, "Addr2");
            City = XmlHelper.GetNodeText(node, "City");
            State = XmlHelper.GetNodeText(node, "State");
            Zip = XmlHelper.GetNodeText(node, "Zip");
            Country = XmlHelper.GetNodeText(node, "Country");
            ARCustNo = XmlHelper.GetNodeText(node, "ARCustNo", true);
            PaymentType = XmlHelper.GetNodeText(node, "PaymentType", true);
            CurrencyCode = XmlHelper.GetNodeText(node, "CurrencyCode", true);
            Reference = XmlHelper.GetNodeText(node, "Reference");
            Description = XmlHelper.GetNodeText(node, "Description");

            // Decimal Values, all strings are parsed to decimals, throw exceptions if unable to parse
            try { OrderTotal = decimal.Parse(XmlHelper.GetNodeText(node, "OrderTotal", true)); }
            catch { throw new Exception("Unable to parse Order Total node in xml."); }

            // DOCUMENTS is optional; without it the transaction carries an empty document list.
            var documentsNode = node.SelectSingleNode("DOCUMENTS");
            if (documentsNode != null)
            {
                var xDocuments = documentsNode.SelectNodes("DOCUMENT");
                foreach (XmlNode docNode in xDocuments)
                {
                    // Any document that fails to parse throws from here and stops the whole
                    // transaction from being built.
                    Documents.Add(new ReceiptDocument(docNode));
                }
            }
        }
    }
}
