/*
 * Builds receipt entries on the batch, header and applied-receipts views that the class holds in
 * its fields. The batch must be current first, opened by GoToReceiptBatch or made by
 * CreateReceiptBatch. InitHeader then starts an entry, ApplyToDocument adds its applied lines, and
 * header.Insert writes it and yields the entry number. CreateReceipt applies a list of documents,
 * each capped at what it still owes; CreatePrepayment writes one line; CreateAutoApply spreads one
 * total over the customer's open documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccpacCOMAPI;
using LorraTo.Bridges.Accpac.ReceiptCreator;
using Encryptor = LorraTo.Security.Encryptor;

namespace LorraTo.Bridges.Accpac
{
    partial class ARReceiptCreator
    {
        /// <summary>
        /// RecordClear drops values left from an earlier record, so Read looks the batch up by its
        /// number alone; a batch that cannot be read throws.
        /// </summary>
        private void GoToReceiptBatch(ReceiptTransaction transaction, decimal batchNumber)
        {
            this.batch.RecordClear();
            this.batch.Fields.get_FieldByName(Constants.Batch.BatchNumber).Value = batchNumber;
            if (!this.batch.Read())
            {
                throw new Exception($"Unable to open Receipt Batch {batchNumber}.");
            }
        }

        private void CreateReceiptBatch(ReceiptTransaction transaction)
        {
            // The batch is inserted first so that it has its number, then given the description that
            // FindReceiptBatch looks for. A currency with no bank fails before the batch is made.
            var bank = this.GetBank(transaction.CurrencyCode);
            this.batch.RecordCreate(tagViewRecordCreateEnum.VIEW_RECORD_CREATE_INSERT);
            this.batch.Fields.get_FieldByName(Constants.Batch.BatchDescription).Value = this.GetDescription(transaction.CurrencyCode, transaction.PaymentType);
            this.batch.Fields.get_FieldByName(Constants.Batch.BatchDate).Value = transaction.TransactionDate;
            this.batch.Fields.get_FieldByName(Constants.Batch.Bank).Value = bank;
            this.batch.Fields.get_FieldByName(Constants.Batch.Currency).Value = transaction.CurrencyCode;
            // Update writes the description, date, bank and currency onto the batch that was just
            // inserted.
            this.batch.Update();
        }

        /// <summary>
        /// The header is started with its key held back, so the entry number exists only after
        /// header.Insert, which is where the callers read it. The amount is the only value not
        /// taken from the transaction.
        /// </summary>
        private void InitHeader(ReceiptTransaction transaction, ReceiptDocument.TransactionType transactionType, decimal amount)
        {
            var paymentCode = this.GetPaymentCode(transaction.PaymentType);
            this.header.RecordCreate(tagViewRecordCreateEnum.VIEW_RECORD_CREATE_DELAYKEY);
            this.header.Fields.get_FieldByName(Constants.Header.TransactionType).Value = (int)transactionType;
            this.header.Fields.get_FieldByName(Constants.Header.Customer).Value = transaction.ARCustNo;
            this.header.Fields.get_FieldByName(Constants.Header.ReceiptDate).Value = transaction.TransactionDate;
            this.header.Fields.get_FieldByName(Constants.Header.PaymentCode).Value = paymentCode;
            this.header.Fields.get_FieldByName(Constants.Header.ReceiptNo).Value = transaction.CCAuthRef;
            this.header.Fields.get_FieldByName(Constants.Header.Reference).Value = transaction.Reference;
            this.header.Fields.get_FieldByName(Constants.Header.Description).Value = transaction.Description;
            this.header.Fields.get_FieldByName(Constants.Header.ReceiptAmount).Value = amount;
            // Payment codes that IsSPS accepts also carry the decrypted processing code from the
            // options, the capture reference as transaction number and a process status of 1.
            if (this.IsSPS(paymentCode))
            {
                this.header.Fields.get_FieldByName(Constants.Header.SPSProcessCode).Value = Encryptor.Decrypt(this.AccpacOptions.SPSProcessingCode);
                this.header.Fields.get_FieldByName(Constants.Header.TransactionNumber).Value = transaction.CCCaptureRef;
                this.header.Fields.get_FieldByName(Constants.Header.ProcessStatus).Value = 1;
            }
            // The applied receipts start from a blank line of the new entry.
            this.appliedReceipts.RecordCreate(tagViewRecordCreateEnum.VIEW_RECORD_CREATE_NOINSERT);
        }

        private void CreateReceipt(ReceiptTransaction transaction, List<ReceiptDocument> documents, decimal amount)
        {
            this.InitHeader(transaction, ReceiptDocument.TransactionType.Receipt, amount);
            foreach (var document in documents)
            {
                // Each document has its own try, so a failure marks only that document and the
                // rest are still applied; the header is inserted even if none applied.
                try
                {
                    // Amounts already applied in unposted receipts lower what the document still owes.
                    var customer = string.IsNullOrEmpty(document.ARCustNo) ? transaction.ARCustNo : document.ARCustNo;
                    var paymentNumber = this.GetNextPaymentNumber(customer, document.DocumentNo, "0");
                    // A document of 500 whose amount due is 300, with 100 applied in unposted
                    // receipts, has 200 left, so 200 is applied. A result of 0 or less marks it
                    // fully applied and adds no line.
                    var due = this.GetDocAmountDue(document.DocumentNo) - this.GetTotalAppliedAmounts(document.DocumentNo, paymentNumber);
                    if (due <= 0)
                    {
                        document.ProcessSuccessful = false;
                        document.ProcessMessage = ReceiptDocument.FullyAppliedMessage;
                        continue;
                    }
                    document.Line = this.ApplyToDocument(customer, document.DocumentNo, paymentNumber, Math.Min(document.Amount, due));
                    document.ProcessSuccessful = true;
                    document.ProcessMessage = ReceiptDocument.SuccessMessage;
                }
                catch (System.Exception e)
                {
                    var error = HandleError(this.appliedReceipts, e);
                    document.ProcessSuccessful = false;
                    document.ProcessMessage = error.Message;
                }
            }
            this.header.Insert();
            var entry = Convert.ToInt32(this.header.Fields.get_FieldByName(Constants.Header.EntryNumber).Value);
            // Every document, skipped and failed ones too, gets the entry number.
            documents.ForEach(d => d.Entry = entry);
        }

        private void CreatePrepayment(ReceiptTransaction transaction, ReceiptDocument document)
        {
            this.InitHeader(transaction, ReceiptDocument.TransactionType.Prepayment, document.Amount);
            // A prepayment has one line for the document's whole amount, with an empty payment
            // number.
            document.Line = this.ApplyToDocument(transaction.ARCustNo, document.DocumentNo, string.Empty, document.Amount);
            this.header.Insert();
        }

        /// <summary>
        /// The auto-apply amount pays the customer's open documents in document order, each up to
        /// what it still owes, until the amount is used up.
        /// </summary>
        private void CreateAutoApply(ReceiptTransaction transaction)
        {
            // Only auto-apply documents count, and their amounts are summed: 300 and 200 give a
            // header amount of 500.
            var documents = transaction.Documents.Where(d => d.TransType == ReceiptDocument.TransactionType.AutoApply).ToList();
            var remaining = documents.Sum(d => d.Amount);
            this.InitHeader(transaction, ReceiptDocument.TransactionType.Receipt, remaining);

            var open = new List<Tuple<string, string, decimal>>();
            // All of the customer's open documents are read into open, each with what it still
            // owes, before any line is added.
            this.createOpenDocumentList.Browse($"{Constants.AppliedReceipts.CustomerNumber} = \"{transaction.ARCustNo}\"", true);
            while (this.createOpenDocumentList.Fetch())
            {
                var idInvc = this.createOpenDocumentList.Fields.get_FieldByName(Constants.AppliedReceipts.DocumentNumber).Value.ToString();
                var paymentNumber = this.createOpenDocumentList.Fields.get_FieldByName(Constants.AppliedReceipts.PaymentNumber).Value.ToString();
                var due = Convert.ToDecimal(this.createOpenDocumentList.Fields.get_FieldByName("AMTDUETC").Value) - this.GetTotalAppliedAmounts(idInvc, paymentNumber);
                open.Add(Tuple.Create(idInvc, paymentNumber, due));
            }

            // With 500 to spread and documents owing 400, 0 and 250, 400 goes to the first, the
            // second is skipped and 100 goes to the third. Since applied never exceeds remaining,
            // remaining stops at 0 and the loop ends.
            foreach (var document in open.Where(o => o.Item3 > 0))
            {
                if (remaining <= 0)
                {
                    break;
                }
                var applied = Math.Min(remaining, document.Item3);
                this.ApplyToDocument(transaction.ARCustNo, document.Item1, document.Item2, applied);
                remaining -= applied;
            }
            this.header.Insert();
            var entry = Convert.ToInt32(this.header.Fields.get_FieldByName(Constants.Header.EntryNumber).Value);
            documents.ForEach(d => d.Entry = entry);
        }

        /// <summary>
        /// Adds an applied line to the current receipt and returns its line number.
        /// </summary>
        private string ApplyToDocument(string customer, string documentNo, string paymentNumber, decimal amount)
        {
            // A blank line is made and then inserted under the current header; its line number is
            // read only after Insert.
            this.appliedReceipts.RecordCreate(tagViewRecordCreateEnum.VIEW_RECORD_CREATE_NOINSERT);
            this.appliedReceipts.Fields.get_FieldByName(Constants.AppliedReceipts.CustomerNumber).Value = customer;
            this.appliedReceipts.Fields.get_FieldByName(Constants.AppliedReceipts.DocumentNumber).Value = documentNo;
            this.appliedReceipts.Fields.get_FieldByName(Constants.AppliedReceipts.PaymentNumber).Value = paymentNumber;
            this.appliedReceipts.Fields.get_FieldByName(Constants.AppliedReceipts.AppliedAmount).Value = amount;
            this.appliedReceipts.Insert();
            return this.appliedReceipts.Fields.get_FieldByName(Constants.AppliedReceipts.LineNumber).Value.ToString();
        }
    }
}
