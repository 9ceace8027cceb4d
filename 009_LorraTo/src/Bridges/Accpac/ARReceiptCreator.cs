/*
 * Posts payment transactions to Sage 300 Accounts Receivable receipt batches and reports the
 * outcome of each as XML. The constructor opens the receipts superview and caches its batch,
 * header, miscellaneous, applied-receipt and open-document views, which later calls reuse for
 * every transaction. GetOutput lets only one instance work at a time through a static queue of
 * ids. For each transaction it finds an open batch by description or creates one, then groups the
 * documents by transaction type and posts receipts, unapplied cash, prepayments and auto-applies.
 * It records success flags and messages on the transaction and its documents, then builds the
 * result XML from them. Helper methods build batch descriptions, pick payment codes and read batch
 * numbers, applied totals and amounts due with direct database queries.
 */
using AccpacCOMAPI;
using BrataVio;
using OblaLor;
using OblaLor.ErrorHandler;
using OblaLor.Tools;
using Veltato.Sage300.Core.SuperViews;
using Veltato.Sage300.Core.SuperViews.AR.Receipts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using LorraTo.Bridges.Accpac.ReceiptCreator;
using LorraTo.Security;
using Encryptor = LorraTo.Security.Encryptor;
using LorraTo.Settings;

namespace LorraTo.Bridges.Accpac
{
    partial class ARReceiptCreator : AccpacViewBridge
    {
        /// <summary>
        /// Identifies this instance in the static queue, so GetOutput can tell when it has reached
        /// the head and may dequeue only its own entry.
        /// </summary>
        Guid id = Guid.NewGuid();
        ARReceipts receiptsSuperview;
        /// <summary>
        /// Views taken from the superview once in the constructor and shared by every transaction
        /// in GetOutput, so the record each view holds carries over from one transaction to the
        /// next.
        /// </summary>
        AccpacView batch = null, header = null, miscReceipts = null, appliedReceipts = null, createOpenDocumentList = null;
        /// <summary>
        /// Shared by all instances: every GetOutput call enqueues its id and waits until that id is
        /// at the head, so only one instance posts receipts at a time within the process.
        /// </summary>
        static Queue<Guid> queue = new Queue<Guid>();
        /// <summary>
        /// Names of superview views and of the fields read and set through get_FieldByName.
        /// </summary>
        class Constants
        {
            public const string Description = "Altezo Connect Receipt Batch";
            public class Views
            {
                public const string Batch = "AR0041";//Accounts Receivable - Receipt Batches
                public const string Header = "AR0042";//Accounts Receivable - Receipts
                public const string MiscellaneousReceipts = "AR0043";//Accounts Receivable - Miscellaneous Receipts
                public const string AppliedReceipts = "AR0044";//Accounts Receivable - Applied Receipts
                public const string GLDistributions = "AR0045";//Accounts Receivable - GL Distributions
                public const string CreateOpenDocument = "AR0061";//Accounts Receivable - Apply To Open Document
                public const string ReceiptOptionalFields = "AR0406";//Altezo Receipt Optional Fields
                public const string AdvanceCredits = "AR0170";//Accounts Receivable - Credits
            }

            /// <summary>
            /// BankCode and Bank hold the same field name, so either constant reaches the same
            /// batch field.
            /// </summary>
            public class Batch
            {
                public const String BatchTypeCode = "CODEPYMTYP";
                public const String BatchNumber = "CNTBTCH";
                public const String BatchDescription = "BATCHDESC";
                public const String BatchType = "BATCHTYPE";
                public const String BatchStatus = "BATCHSTAT";
                public const String BankCode = "IDBANK";
                public const String Currency = "CODECURN";
                public const String Bank = "IDBANK";
                public const String BatchDate = "DATEBTCH";
                public const String Process = "PROCESSCMD";
            }

            public class Header
            {
                public const String EntryNumber = "CNTITEM";
                public const String Customer = "IDCUST";
                public const String ReceiptAmount = "AMTRMIT";
                public const String Process = "PROCESSCMD";
                public const String ReceiptDate = "DATERMIT";
                public const String PaymentCode = "CODEPAYM";
                public const String CurrencyCode = "CODECURNBC";
                public const String TransactionType = "RMITTYPE";
                public const String Reference = "TXTRMITREF";
                public const String Description = "TEXTRMIT";
                public const String ReceiptNo = "IDRMIT";
                public const string SPSProcessCode = "PROCESSCOD";
                public const string ProcessStatus = "CCTRANSTTS";
                public const string TransactionNumber = "CCTRANID";
            }

            public class AppliedReceipts
            { 
                public const string LineNumber = "CNTLINE";
                public const string PaymentNumber = "CNTPAYM";
                public const string CustomerNumber = "IDCUST";
                public const string DocumentNumber = "IDINVC";
                public const string AppliedAmount = "AMTPAYM";
                public const string NetBalance = "OBSNETBAL";
            }
            
            /// <summary>
            /// StatusNode and StatusMessageNode match the "Status" and "Error" element names that
            /// GetOutput writes for transactions and documents.
            /// </summary>
            public class ResultXml
            {
                public const int Fail = -1;
                public const int Success = 1;
                public const string StatusNode = "Status";
                public const string StatusMessageNode = "Error";
            }
        }

        /// <summary>
        /// If the superview cannot be created, every error the error manager collects from the
        /// session is joined with "-" into the message of one new exception, so the caller sees the
        /// session's error text and not only the original exception.
        /// </summary>
        public ARReceiptCreator(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            try
            {
                this.receiptsSuperview = new ARReceipts(this.AccpacOptions.Session);
            }
            catch (System.Exception e)
            {
                var manager = new OblaLor.ErrorHandler.ErrorManager();
                manager.AddError(e, this.AccpacOptions.Session);
                var message = string.Join("-", manager.Errors.AsEnumerable().Select(err => err.Error).ToList());
                throw new Exception(message);
            }
            
            // These lookups run only after the superview exists; a null batch view is not rejected
            // here but makes each transaction fail in GetOutput with "Unable to initialize Receipt
            // Batch.".
            this.batch = receiptsSuperview.GetDataSource(Constants.Views.Batch);
            this.header = receiptsSuperview.GetDataSource(Constants.Views.Header);
            this.miscReceipts = receiptsSuperview.GetDataSource(Constants.Views.MiscellaneousReceipts);
            this.appliedReceipts = receiptsSuperview.GetDataSource(Constants.Views.AppliedReceipts);
            // This view is looked up by a DataSourceType value, not by one of the view id strings
            // above.
            this.createOpenDocumentList = receiptsSuperview.GetDataSource(DataSourceType.CreateOpenDocumentList);
        }

        /// <summary>
        /// Waits for its turn in the queue, then processes every input transaction and returns one
        /// XML document with a Transaction element per transaction; an error outside the
        /// per-transaction handling returns an ERROR document instead.
        /// </summary>
        public override XmlDocument GetOutput()
        {
            lock (queue)
            {
                queue.Enqueue(id);
            }
            // Polls every 100 ms; the queue is never empty here because this instance's own id
            // stays queued until the finally block removes it.
            while (PeekQueue() != id)
            {
                System.Threading.Thread.Sleep(100);
            }

            try
            {
                // Both encrypted payment codes must be set; otherwise nothing is posted and the
                // outer catch returns the ERROR document with this message.
                if (string.IsNullOrEmpty(this.AccpacOptions.CardPaymentCode) || string.IsNullOrEmpty(this.AccpacOptions.CheckPaymentCode))
                {
                    throw new Exception("Payment codes not set up in Altezo Connect Setup.");
                }

                var transactions = this.Input.GetTransactions();
                foreach (var transaction in transactions)
                {
                    try
                    {
                        if (this.batch == null)
                        {
                            throw new Exception("Unable to initialize Receipt Batch.");
                        }

                        // -1 means no open batch matched the description built from currency and
                        // payment type, so a new batch is created; otherwise the existing batch is
                        // reused.
                        decimal batchNumber = FindReceiptBatch(transaction);
                        string autoApplyError = null;
                        if (batchNumber != -1)
                        {
                            GoToReceiptBatch(transaction, batchNumber);
                        }
                        else
                        {
                            CreateReceiptBatch(transaction);
                        }
                        // Read back from the batch view after going to or creating the batch, so
                        // the number reported in BatchNo is the one the view actually holds.
                        transaction.BatchNumber = Convert.ToInt32(batch.Fields.get_FieldByName(Constants.Batch.BatchNumber).Value);

                        // A transaction without documents becomes a single unapplied receipt for
                        // the whole OrderTotal.
                        if (transaction.Documents.Count == 0)
                        {
                            CreateUnappliedReceipt(transaction, transaction.OrderTotal);
                        }
                        else
                        {
                            //Group the order's documents by transaction type.
                            var transactionTypes = new Dictionary<ReceiptDocument.TransactionType, List<ReceiptDocument>>();
                            // Only types that have at least one document become keys, so the
                            // switch below runs just for types present in this transaction.
                            foreach (ReceiptDocument.TransactionType transactionType in Enum.GetValues(typeof(ReceiptDocument.TransactionType)))
                            {
                                var inTypes = transaction.Documents.Where(t => t.TransType == transactionType).ToList();
                                if (inTypes.Count > 0)
                                {
                                    transactionTypes.Add(transactionType, inTypes);
                                }
                            }

                            if (transactionTypes.ContainsKey(ReceiptDocument.TransactionType.Receipt))
                            {
                                //There should only be 1 receipt per receipt batch.
                                var total = transaction.OrderTotal;
                                // The receipt gets whatever the other document types do not take.
                                // For example, OrderTotal 100 with prepayments of 25 and unapplied
                                // cash of 5 leaves 100 - 30 = 70 for CreateReceipt; the receipt
                                // documents' own amounts do not enter the sum.
                                var sum = transaction.Documents.Where(t => t.TransType != ReceiptDocument.TransactionType.Receipt).ToList().Sum(d => d.Amount);
                                var remainder = total - sum;
                                CreateReceipt(transaction, transactionTypes[ReceiptDocument.TransactionType.Receipt], remainder);
                            }

                            foreach (var key in transactionTypes.Keys)
                            {
                                switch(key)
                                {
                                    // Receipt documents were already posted above, before the
                                    // other types.
                                    case ReceiptDocument.TransactionType.Receipt:
                                        break;
                                    case ReceiptDocument.TransactionType.UnappliedCash:
                                        foreach (var document in transactionTypes[ReceiptDocument.TransactionType.UnappliedCash])
                                        {
                                            try
                                            {
                                                CreateUnappliedReceipt(transaction, document);
                                                document.ProcessSuccessful = true;
                                                document.ProcessMessage = "Document processed without errors.";
                                                // The entry number is read from the header view
                                                // right after the unapplied receipt is created, so
                                                // it belongs to that document's entry.
                                                document.Entry = Convert.ToInt32(header.Fields.get_FieldByName(Constants.Header.EntryNumber).Value);
                                            }
                                            catch (System.Exception e)
                                            {
                                                // Unlike the prepayment branch, this records the
                                                // exception's own message on the document rather
                                                // than the message returned by HandleError.
                                                var error = HandleError(this.appliedReceipts, e);
                                                document.ProcessSuccessful = false;
                                                document.ProcessMessage = e.Message;
                                                
                                            }
                                        }
                                        break;
                                    case ReceiptDocument.TransactionType.Prepayment:
                                        foreach (var document in transactionTypes[ReceiptDocument.TransactionType.Prepayment])
                                        {
                                            try
                                            {
                                                CreatePrepayment(transaction, document);
                                                document.ProcessSuccessful = true;
                                                document.ProcessMessage = "Document processed without errors.";
                                                // As with unapplied cash, each prepayment gets its
                                                // own header entry, whose number is reported as
                                                // EntryNo.
                                                document.Entry = Convert.ToInt32(header.Fields.get_FieldByName(Constants.Header.EntryNumber).Value);
                                            }
                                            catch (System.Exception e)
                                            {
                                                var error = HandleError(this.appliedReceipts, e);
                                                document.ProcessSuccessful = false;
                                                document.ProcessMessage = error.Message;
                                            }
                                        }
                                        break;
                                    // AutoApply marks only the auto-apply documents as
                                    // successful on success; other types keep the flags set by
                                    // their own branches.
                                    case ReceiptDocument.TransactionType.AutoApply:
                                        //This means the transaction has Regular Documents.
                                        try
                                        {
                                            CreateAutoApply(transaction);
                                            transaction.ProcessSuccessful = true;
                                            transaction.ProcessMessage = "Document processed without errors.";
                                            var autoApplied = transaction.Documents.Where(c => c.TransType == ReceiptDocument.TransactionType.AutoApply).ToList();
                                            autoApplied.ForEach(c => c.ProcessSuccessful = true);
                                            autoApplied.ForEach(c => c.ProcessMessage = "Document processed without errors.");
                                        }
                                        catch (Exception e)
                                        {
                                            var error = HandleError(this.appliedReceipts, e);
                                            transaction.ProcessSuccessful = false;
                                            transaction.ProcessMessage = error.Message;
                                            // Kept so the final status after the switch reports
                                            // the auto-apply failure; the transaction flags set
                                            // here are overwritten there.
                                            autoApplyError = error.Message;
                                            CallOnMessage($"Error with auto apply: {e.Message} {error.Message}");
                                        }
                                        break;
                                    // An unknown type aborts the rest of this transaction through
                                    // the catch below; documents already posted keep the flags
                                    // their branches set.
                                    default:
                                        throw new Exception($"Altezo Connect is unable to handle transactions of type {key}.");
                                        

                                }
                            }
                        }
                        // Here the transaction fails only if auto-apply failed; failed documents
                        // are folded into the transaction status when the XML is built.
                        transaction.ProcessSuccessful = autoApplyError == null;
                        transaction.ProcessMessage = autoApplyError ?? "Transaction processed without errors.";
                    }
                    catch (System.Exception e)
                    {
                        // HandleError gets the batch view for any failure that escapes the
                        // per-document handling, such as batch lookup or creation.
                        var error = HandleError(this.batch, e);
                        transaction.ProcessMessage = error.Message;
                        transaction.ProcessSuccessful = false;                    
                    }
                }

                // The result has an XML root element holding one Transaction element per input
                // transaction, in input order, with any Documents nested inside.
                XmlDocument returndd = new XmlDocument();
                returndd.AppendChild(returndd.CreateXmlDeclaration("1.0", "UTF-8", string.Empty));
                XmlElement root = returndd.CreateElement("XML");
                returndd.AppendChild(root);

                foreach (ReceiptTransaction transaction in transactions)
                {
                    //Check all documents in the order to set OrderProcessSuccessful value.
                    transaction.ProcessSuccessful = transaction.ProcessSuccessful && transaction.Documents.All(d => d.ProcessSuccessful);
                    // A failed transaction whose message was never replaced during processing gets
                    // a generic failure text instead.
                    if(!transaction.ProcessSuccessful && transaction.ProcessMessage.Equals("Transaction not yet processed."))
                    {
                        transaction.ProcessMessage = "Transaction failed to process without errors.";
                    }

                    XmlElement transactionNode = returndd.CreateElement("Transaction");
                    transactionNode.AppendChild(CreateNode(returndd, "AuthCode", transaction.CCAuthCode));
                    transactionNode.AppendChild(CreateNode(returndd, "ARCustNo", transaction.ARCustNo));
                    transactionNode.AppendChild(CreateNode(returndd, "BatchNo", transaction.BatchNumber.ToString()));
                    // Status is "0" for success and "1" for failure, for transactions here and for
                    // documents below; an Error element follows only on failure.
                    transactionNode.AppendChild(CreateNode(returndd, "Status", transaction.ProcessSuccessful ? "0" : "1"));                    
                    if (!transaction.ProcessSuccessful)
                    {
                        transactionNode.AppendChild(CreateNode(returndd, "Error", transaction.ProcessMessage));
                    }

                    if(transaction.Documents.Count > 0)
                    {
                        XmlElement documentsNode = returndd.CreateElement("Documents");
                        foreach (ReceiptDocument row in transaction.Documents)
                        {
                            XmlElement rowNode = returndd.CreateElement("Document");

                            rowNode.AppendChild(CreateNode(returndd, "WebOrderNo", row.WebOrderNo));
                            rowNode.AppendChild(CreateNode(returndd, "WebCustNo", row.WebCustNo));
                            rowNode.AppendChild(CreateNode(returndd, "DocumentNo", row.DocumentNo));
                            // An entry of -1 means no entry number was recorded, so EntryNo is
                            // left out.
                            if (row.Entry != -1)
                            {
                                rowNode.AppendChild(CreateNode(returndd, "EntryNo", row.Entry.ToString()));
                            }

                            if (!string.IsNullOrEmpty(row.Line))
                            {
                                rowNode.AppendChild(CreateNode(returndd, "LineNo", row.Line));
                            }

                            rowNode.AppendChild(CreateNode(returndd, "Status", row.ProcessSuccessful ? "0" : "1"));
                            if(!row.ProcessSuccessful)
                            {
                                rowNode.AppendChild(CreateNode(returndd, "Error", row.ProcessMessage));
                            }

                            documentsNode.AppendChild(rowNode);
                        }
                        transactionNode.AppendChild(documentsNode);
                    }
                    

                    root.AppendChild(transactionNode);
                }

                return returndd;
            }
            catch(Exception e)
            {
                XmlDocument error = new XmlDocument();
                error.LoadXml($"<ERROR>{e.Message}</ERROR>");
                return error;
            }
            finally
            {
                // Dequeues only when this instance's id is at the head, so an instance never
                // removes another instance's turn.
                lock (queue)
                {
                    if (queue.Count > 0 && queue.Peek().Equals(id))
                        queue.Dequeue();
                }
            }
            
            
        }


        /// <summary>
        /// The "//Error" path searches the whole owner document, not only below root, and all
        /// matching texts are joined with new lines into a new Error element that is not attached;
        /// the caller must append it.
        /// </summary>
        private XmlNode GetErrorNode(XmlElement root)
        {
            XmlNodeList errorNodes = root.SelectNodes("//Error");

            XmlElement appliedErrorNode = root.OwnerDocument.CreateElement("Error");

            List<string> errorItems = new List<string>();
            foreach (XmlNode node in errorNodes)
            {
                errorItems.Add(node.InnerText);
            }

            appliedErrorNode.InnerText = string.Join(Environment.NewLine, errorItems.ToArray());

            return appliedErrorNode;
        }

        /// <summary>
        /// Queue.Peek throws on an empty queue, so this is called only while the caller's own id is
        /// queued.
        /// </summary>
        private static Guid PeekQueue()
        {
            lock (queue)
            {
                return queue.Peek();
            }
        }

        /// <summary>
        /// Setting InnerText escapes the value, so markup characters in transaction or document
        /// text end up as text, not as elements.
        /// </summary>
        private XmlNode CreateNode(XmlDocument doc, string nodeName, string nodeText)
        {
            XmlElement node = doc.CreateElement(nodeName);
            node.InnerText = nodeText;
            return node;
        }

        /// <summary>
        /// Returns the batch number of the first row in ARBTA whose description equals the one
        /// built by GetDescription and whose status field is 1, or -1 when no row matches. The
        /// description is passed through MakeSQLSafe before it is placed in the query, and the
        /// value read is cast to decimal.
        /// </summary>
        private decimal FindReceiptBatch(ReceiptTransaction transaction)
        {
            var description = this.GetDescription(transaction.CurrencyCode, transaction.PaymentType);
            StringBuilder builder = new StringBuilder();
            decimal returnBatch = -1;

            ManualConnectionInfo conn = new ManualConnectionInfo();
            conn.DBType = DatabaseType.MSSQL;
            conn.Location = this.AccpacOptions.ConnectDatabaseSettings.DatabaseName;
            conn.Server = this.AccpacOptions.ConnectDatabaseSettings.ServerName;
            conn.UserID = this.AccpacOptions.ConnectDatabaseSettings.DatabaseUsername;
            conn.Password = this.AccpacOptions.ConnectDatabaseSettings.DatabasePassword;

            N49Connection db = N49ConnectionFactory.Create(N49ConnectionType.ADODB, conn);

            builder.Append("select CNTBTCH from ARBTA where ");
            builder.Append(Constants.Batch.BatchDescription);
            builder.Append("=");
            builder.Append("'");
            builder.Append(N49Tools.MakeSQLSafe(description));
            builder.Append("'");
            builder.Append(" AND ");
            builder.Append(Constants.Batch.BatchStatus);
            builder.Append("=1");

            var results = db.OpenQueryReadOnly(builder.ToString());
            if (results.Read())
            {
                returnBatch = (decimal)results["cntbtch"];
            }
            return returnBatch;
        }

        /// <summary>
        /// Sums AMTPAYM in ARTCP for one document and payment number. SUM over no rows gives NULL,
        /// which shows up as DBNull, so both the no-match case and a missing row return 0.
        /// </summary>
        private decimal GetTotalAppliedAmounts(string idInvc, string paymentNumber)
        {
            StringBuilder builder = new StringBuilder();
            decimal returnBatch = 0;
            ManualConnectionInfo conn = new ManualConnectionInfo();
            conn.DBType = DatabaseType.MSSQL;
            conn.Location = this.AccpacOptions.ConnectDatabaseSettings.DatabaseName;
            conn.Server = this.AccpacOptions.ConnectDatabaseSettings.ServerName;
            conn.UserID = this.AccpacOptions.ConnectDatabaseSettings.DatabaseUsername;
            conn.Password = this.AccpacOptions.ConnectDatabaseSettings.DatabasePassword;


            N49Connection db = N49ConnectionFactory.Create(N49ConnectionType.ADODB, conn);
            builder.Append("select SUM(AMTPAYM) as Total from ARTCP ");
            builder.Append($"where IDINVC = '{N49Tools.MakeSQLSafe(idInvc)}' and CNTPAYM = '{N49Tools.MakeSQLSafe(paymentNumber)}'");
            var results = db.OpenQueryReadOnly(builder.ToString());
            if (results.Read())
            {
                var result = results["Total"];
                if (result != System.DBNull.Value)
                {
                    returnBatch = Convert.ToDecimal(result);
                }
            }
            return returnBatch;
        }

        /// <summary>
        /// Returns AMTDUETC from the first AROBL row read for the document number, or 0 when there
        /// is no row or the value is NULL; only IDINVC filters the rows.
        /// </summary>
        private decimal GetDocAmountDue(string idInvc)
        {
            StringBuilder builder = new StringBuilder();
            decimal returnBatch = 0;
            ManualConnectionInfo conn = new ManualConnectionInfo();
            conn.DBType = DatabaseType.MSSQL;
            conn.Location = this.AccpacOptions.ConnectDatabaseSettings.DatabaseName;
            conn.Server = this.AccpacOptions.ConnectDatabaseSettings.ServerName;
            conn.UserID = this.AccpacOptions.ConnectDatabaseSettings.DatabaseUsername;
            conn.Password = this.AccpacOptions.ConnectDatabaseSettings.DatabasePassword;


            N49Connection db = N49ConnectionFactory.Create(N49ConnectionType.ADODB, conn);
            builder.Append("select AMTDUETC from AROBL ");
            builder.Append($"where IDINVC = '{ N49Tools.MakeSQLSafe(idInvc) }'");
            var results = db.OpenQueryReadOnly(builder.ToString());
            if (results.Read())
            {
                var result = results["AMTDUETC"];
                if (result != System.DBNull.Value)
                {
                    returnBatch = Convert.ToDecimal(result);
                }
            }
            return returnBatch;
        }

        /// <summary>
        /// Posts the document's own amount as unapplied cash through the overload below.
        /// </summary>
        private void CreateUnappliedReceipt(ReceiptTransaction transaction,  ReceiptDocument document)
        {
            CreateUnappliedReceipt(transaction, document.Amount);
        }

        /// <summary>
        /// Sets up the header as an unapplied-cash entry for the given amount, then inserts an
        /// applied-receipt line before inserting the header itself.
        /// </summary>
        private void CreateUnappliedReceipt(ReceiptTransaction transaction, decimal amount)
        {
            this.InitHeader(transaction, ReceiptDocument.TransactionType.UnappliedCash, amount);

            this.appliedReceipts.Insert(); //adding for default account since this could be unapplied                    

            this.header.Insert(); //adding for CCTRANSTTS=1
        }

        private bool IsSPS(string paymentCode)
        {
            return false;
        }

        private bool IsSPS()
        {
            return false;
        }

        /// <summary>
        /// Looks up the bank code configured for the given currency.
        /// </summary>
        private string GetBank(string currency)
        {
            return this.AccpacOptions.BanksInfo.GetBankCode(currency);
        }

        /// <summary>
        /// Appends a new Error element with the given text under result; result must belong to a
        /// document, because OwnerDocument is null for an XmlDocument itself.
        /// </summary>
        private void AddErrorToResult(XmlNode result, string error)
        {
            XmlNode errorNode = result.OwnerDocument.CreateElement("Error");
            errorNode.InnerText = error;
            result.AppendChild(errorNode);
        }

        /// <summary>
        /// ACH uses the check payment code with trailing spaces trimmed, falling back to the card
        /// code when that is blank; MC, VI and any other type use the card code.
        /// </summary>
        private string GetPaymentCode(string paymentType)
        {
            var store = Encryptor.Decrypt(this.AccpacOptions.CheckPaymentCode).TrimEnd();
            var cc = Encryptor.Decrypt(this.AccpacOptions.CardPaymentCode);
            switch (paymentType)
            {
                case "ACH":
                    return string.IsNullOrWhiteSpace(store) ? cc : store;
                case "MC":
                case "VI":
                default:
                    
                    return cc;                    
            }
        }

        /// <summary>
        /// Builds the batch description that FindReceiptBatch matches on. For example, currency CAD
        /// with type ACH gives the decrypted source followed by " Receipts - CAD ACH"; every type
        /// other than "ACH", including "CARD", ends in " Card".
        /// </summary>
        private string GetDescription(string currency, string paymentType)
        {
            var source = Encryptor.Decrypt(this.AccpacOptions.Source);
            string desc = source + " Receipts - " + currency;
            switch (paymentType)
            {
                case "ACH":
                    desc += " ACH";
                    break;  
                case "CARD":
                default:
                    desc += " Card";
                    break;
            }
            return desc;
        }

        /// <summary>
        /// Returns the CNTPAYM of one AROBS row for the customer and document whose payment number
        /// is greater than paymentNo, or an empty string when no row matches. The values are passed
        /// as SQL parameters, and the connection is opened if needed and closed after the query.
        /// </summary>
        private string GetNextPaymentNumber(string customerNo, string documentNo, string paymentNo)
        {
            string commandString = "select top 1 CNTPAYM from AROBS where IDCUST=@customerNo and IDINVC=@documentNo and CNTPAYM > @paymentNo";
            using (SqlCommand command = this.Connection.CreateCommand())
            {
                command.CommandText = commandString;
                command.Parameters.Add(new SqlParameter("@customerNo", customerNo));
                command.Parameters.Add(new SqlParameter("@documentNo", documentNo));
                command.Parameters.Add(new SqlParameter("@paymentNo", paymentNo));

                if (this.Connection.State != ConnectionState.Open)
                {
                    this.Connection.Open();
                }
                // ExecuteScalar returns null when no row matches, which the line below turns into
                // an empty string.
                var result = command.ExecuteScalar();
                this.Connection.Close();
                return result != null ? result.ToString() : string.Empty;
            }
        }
    }
}
