/*
 * Writes each input transaction to a CSV export file as a customer line marked C, followed by one
 * line marked D for each of its documents. Every line is appended separately to the file whose
 * directory and name come decrypted from AdagioSettings. The file therefore grows across calls,
 * and a failure partway leaves the lines already written. GetOutput returns the base success XML
 * once all transactions are written.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using LorraTo.Settings;
using System.IO;
using LorraTo.Bridges.Accpac.ReceiptCreator;
using LorraTo.Settings.Adagio;
using LorraTo.Security;

namespace LorraTo.Bridges.Adagio
{
    public class AdagioCashCreator : APortalBridge
    {
        public AdagioCashCreator(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        public override void Close()
        {
        }

        public override XmlDocument GetOutput()
        {
            var transactions = Input.GetTransactions();
            foreach (var rtn in transactions)
            {
                var identifier = "C";
                var customerNum = rtn.ARCustNo;
                // Invariant culture keeps the yyyyMMdd digits the same regardless of the machine's
                // culture.
                var date = rtn.TransactionDate.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                // Keeps at most the last four characters, so a shorter number is kept whole; a
                // null number stays null and is written as empty quotes.
                var cardLast4 = rtn.CardNumber?.Substring(Math.Max(0, rtn.CardNumber.Length - 4));
                // Month padded to two digits, then the year modulo 2000 padded to two: month 3
                // with a year ending in 31 gives 0331.
                var cardExpiryMMYY = $"{rtn.ExpiryMonth:00}{rtn.ExpiryYear % 2000:00}";
                // The name is cut to its first 40 characters; Take throws if CardName is null.
                var cardName = new String(rtn.CardName.Take(40).ToArray());
                var line = $"{WrapStringToCSVOutput(identifier)}, {WrapStringToCSVOutput(customerNum)}, {WrapStringToCSVOutput(date)}, {WrapStringToCSVOutput(cardLast4)}, {WrapStringToCSVOutput(cardExpiryMMYY)}, {WrapStringToCSVOutput(cardName)}";
                AppendLineToExportFile(line);
                foreach (var doc in rtn.Documents)
                {
                    var docIdentifier = "D";
                    var docNo = doc.DocumentNo;
                    var amount = doc.Amount;
                    // The amount is written unquoted, using the current culture's default
                    // formatting.
                    line = $"{WrapStringToCSVOutput(docIdentifier)}, {WrapStringToCSVOutput(docNo)}, {amount}";
                    AppendLineToExportFile(line);
                }
            }
            return GetSuccessXml();
        }

        /// <summary>
        /// Every value is quoted. When it contains a comma, quote, CR or LF, each inner quote is
        /// doubled, so a"b becomes "a""b"; null becomes "".
        /// </summary>
        private string WrapStringToCSVOutput(string value)
        {
            var charsNeedingWrap = new string[]
            {
                ",",
                "\"",
                "\r",
                "\n"
            };

            if (value != null && charsNeedingWrap.Any(s => value.Contains(s)))
            {
                var retVal = new StringBuilder();
                retVal.Append("\"");
                foreach (var c in value)
                {
                    retVal.Append(c);
                    if (c == '"') retVal.Append("\"");
                }
                retVal.Append("\"");
                return retVal.ToString();
            }
            else return $"\"{value}\"";
        }

        private void AppendLineToExportFile(string line)
        {
            AdagioSettings settings = (AdagioSettings)Options;
            // The path is rebuilt and the file reopened for every line; AppendText creates the
            // file when it does not exist.
            string filePath = Path.Combine(Encryptor.Decrypt(settings.ExportFileDirectory), Encryptor.Decrypt(settings.ExportFileName));

            using (StreamWriter sw = File.AppendText(filePath))
            {
                sw.WriteLine(line);
            }
        }
    }
}
