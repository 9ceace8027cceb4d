using System;
using System.Xml;

namespace LorraTo.Bridges.Accpac.ReceiptCreator
{
    /// <summary>
    /// Data object for a single document in receipt document file
    /// Contains states, and success of documents being applied.
    /// </summary>
    public class ReceiptDocument
    {
        internal const string SuccessMessage = "Document processed without errors.";
        internal const string FullyAppliedMessage = "Document has already been fully applied.";
        public const int DefaultEntryNumber = -1;
        /// <summary>
        /// When the MatchDocType node is missing or empty, GetMatchDocumentType also falls back to
        /// DocumentNumber.
        /// </summary>
        private const MatchDocType DefaultMatchDocType = MatchDocType.DocumentNumber;

        /// <summary>
        /// Enumeration for the receipt gateway transaction types
        /// </summary>
        public enum TransactionType
        {
            Receipt = 1,
            Prepayment = 2,
            UnappliedCash = 3,
            ApplyDocument = 4,
            MiscReceipt = 5,
            WriteOff = 7,
            Adjustment = 8,
            AutoApply = 100
        }

        private static TransactionType GetTransactionType(string nodeText)
        {
            // The cast does not check the value, so a number with no named member, such as 6, is
            // still accepted as a TransactionType.
            return (TransactionType)int.Parse(nodeText);
        }

        /// <summary>
        /// Enumeration for the Match Document type
        /// </summary>
        public enum MatchDocType
        {
            None = 1,
            DocumentNumber = 2,
            PONumber = 3,
            OrderNumber = 4,
            // Shipment Number - "legacy" doc type
            ShipmentNumber = 9
        }

        private static MatchDocType GetMatchDocumentType(string nodeText)
        {
            // An empty string covers both a missing node and an empty one, since GetNodeText
            // returns empty for a missing optional node.
            if (string.IsNullOrEmpty(nodeText)) return MatchDocType.DocumentNumber;

            // As with the transaction type, a number outside the named values casts without error.
            return (MatchDocType)int.Parse(nodeText);
        }

        #region File Variables

        /// <summary>
        /// Web Order No
        /// Optional attribute for IMP customers.
        /// This number will not be updated after a batch is posted, but can be used to pull up original order in Sage 300.
        /// </summary>
        public string WebOrderNo { get; set; }

        /// <summary>
        /// Web Customer No (or Optional field to store original payment transaction PK).
        /// This number will not be updated after a batch is posted, but can be used to pull up original order in Sage 300.
        /// </summary>
        public string WebCustNo { get; set; }

        /// <summary>
        /// Type of Transaction, defines what we will be doing with this document
        /// </summary>
        public TransactionType TransType { get; set; }

        /// <summary>
        /// Document number
        /// Can be an order number, invoice number, or if unapplied cash, an additional comment.
        /// Please precede an unapplied cash value with '[Unapplied] '
        /// </summary>
        public string DocumentNo { get; set; }

        /// <summary>
        /// Amount (money) to apply to a document.
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Accounts Receivable (AR) Customer Number.
        /// Note that this field was not included in the Xml schema provided.
        /// </summary>
        public string ARCustNo { get; set; }

        /// <summary>
        /// The type of document we should be looking for.
        /// Allowed values: None (1), Document Number (2), PO Number (3), Order Number (4)
        /// Legacy values: Shipment Number (9)
        /// </summary>
        public MatchDocType MatchDocumentType { get; set; } = DefaultMatchDocType;

        #endregion

        #region Process Variables

        /// <summary>
        /// True if the document process was successful without any errors
        /// </summary>
        public bool ProcessSuccessful { get; set; } = false;

        /// <summary>
        /// The message that will be returned when calling SageTransaction.GetProcessMessage()
        /// </summary>
        public string ProcessMessage { get; set; } = "Document not yet processed.";

        /// <summary>
        /// The entry number of the document in the batch.
        /// </summary>
        public int Entry { get; set; } = DefaultEntryNumber;

        /// <summary>
        /// The line number of the document in the batch.
        /// </summary>
        public string Line { get; set; } = string.Empty;

        #endregion

        /// <summary>
        /// Constructor.  This will parse a Xml file exactly as the schema defines and create a "ReceiptDocument"
        /// Not all fields are required to be present in the Xml.  Any missing fields are assumed to be null.
        /// </summary>
        public ReceiptDocument(XmlNode docNode)
        {
            // String values, some are "required," and will throw an exception is the value is missing
            WebOrderNo = XmlHelper.GetNodeText(docNode, "WebOrderNo");
            // Nodes are looked up by exact name, so case matters: WebCustNo here, DOCUMENTNO and
            // AMOUNT in capitals.
            WebCustNo = XmlHelper.GetNodeText(docNode, "WebCustNo");
            // DOCUMENTNO and AMOUNT are required and throw when missing; the other text fields
            // come back empty.
            DocumentNo = XmlHelper.GetNodeText(docNode, "DOCUMENTNO", true);
            ARCustNo = XmlHelper.GetNodeText(docNode, "ARCustNo");

            // Decimal Values, all strings are parsed to decimals, throw exceptions if unable to parse
            try { Amount = decimal.Parse(XmlHelper.GetNodeText(docNode, "AMOUNT", true)); }
            catch { throw new Exception("Unable to parse Amount node in xml."); }

            // Enums, all strings are parsed to the Enum, throw exceptions if unable to parse
            try { TransType = GetTransactionType(XmlHelper.GetNodeText(docNode, "TransType")); }
            catch { throw new Exception("Unable to parse Transaction Type node in xml."); }

            // Enums, all strings are parsed to the Enum, throw exceptions if unable to parse
            try { MatchDocumentType = GetMatchDocumentType(XmlHelper.GetNodeText(docNode, "MatchDocType")); }
            catch { throw new Exception("Unable to parse Match Document Type node in xml."); }
        }
    }
}
