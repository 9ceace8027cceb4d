using System;
using System.Collections.Generic;
using LorraTo.Bridges.Accpac.ReceiptCreator;

namespace LorraTo.Bridges.Accpac
{
    partial class ARReceiptCreator
    {
        private void GoToReceiptBatch(ReceiptTransaction transaction, decimal batchNumber)
        {
            throw new NotImplementedException("ARReceiptCreator.GoToReceiptBatch is not written yet.");
        }

        private void CreateReceiptBatch(ReceiptTransaction transaction)
        {
            throw new NotImplementedException("ARReceiptCreator.CreateReceiptBatch is not written yet.");
        }

        private void InitHeader(ReceiptTransaction transaction, ReceiptDocument.TransactionType transactionType, decimal amount)
        {
            throw new NotImplementedException("ARReceiptCreator.InitHeader is not written yet.");
        }

        private void CreateReceipt(ReceiptTransaction transaction, List<ReceiptDocument> documents, decimal amount)
        {
            throw new NotImplementedException("ARReceiptCreator.CreateReceipt is not written yet.");
        }

        private void CreatePrepayment(ReceiptTransaction transaction, ReceiptDocument document)
        {
            throw new NotImplementedException("ARReceiptCreator.CreatePrepayment is not written yet.");
        }

        private void CreateAutoApply(ReceiptTransaction transaction)
        {
            throw new NotImplementedException("ARReceiptCreator.CreateAutoApply is not written yet.");
        }
    }
}
