// Stand-in for the PaytraceWrapper plug-in (a card payment service's customer vault): a plain stand-in, written from
// the caller (009 PaytraceCardInserter). Each vault entry is appended, one tab-separated line, to PaytraceVault.txt
// in the stand-ins' data folder (SAGE300_STUB_DATA, else sage300-stub in the temp folder).
using System;
using System.IO;

namespace PaytraceWrapper
{
    public class PaytraceWrapper
    {
        public void RecordPaytraceCustomerVault(string customerCode, string gatewayCustomerId, string currency, string last4,
            string expiryMonth, string expiryYear, string description, int cardType, string paymentCode, string email,
            string firstName, string lastName, string address1, string address2, string city, string zip, string state,
            string country, string phone)
        {
            string folder = Environment.GetEnvironmentVariable("SAGE300_STUB_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "sage300-stub");
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, "PaytraceVault.txt"), string.Join("\t", customerCode, gatewayCustomerId, currency, last4, expiryMonth, expiryYear,
                description, cardType, paymentCode, email, firstName, lastName, address1, address2, city, zip, state, country, phone) + Environment.NewLine);
        }
    }
}
