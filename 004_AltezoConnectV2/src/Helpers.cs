using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;
using LorraTo.Security;
using LorraTo.Settings;

namespace Altezo_Connect_V2
{
    public static class Helpers
    {
        /// <summary>
        /// Decrypts a stored value. Empty input and values that do not decrypt give an empty string.
        /// </summary>
        public static string GetValue(this string encryptedValue)
        {
            if (string.IsNullOrEmpty(encryptedValue))
                return string.Empty;
            try
            {
                return Encryptor.Decrypt(encryptedValue);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The IPv4 address of the host a website address names ("https://shop.example/x" or
        /// "shop.example"); an empty address gives an empty string, which the service reads as any.
        /// </summary>
        public static string GetIPAddress(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return string.Empty;
            Uri uri;
            string host = Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host) ? uri.Host : url.Split('/', ':')[0];
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString();
        }

        /// <summary>
        /// Shows each help icon (a PictureBox) that has a text in Help\&lt;icon name&gt;.txt beside
        /// the program; clicking the icon shows that text.
        /// </summary>
        public static void LoadHelpDoc(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", control.Name + ".txt");
                if (control is PictureBox && File.Exists(file))
                {
                    var text = File.ReadAllText(file);
                    control.Click += (sender, e) => MessageBox.Show(text, "Help");
                    control.Visible = true;
                }
                LoadHelpDoc(control.Controls);
            }
        }

        /// <summary>
        /// The version of the installed Sage 300 (its Runtime\accpac.exe), as "6.6A".
        /// </summary>
        public static string GetInstalledSageVersion()
        {
            var version = new Version(Veltato.Sage300.Core.Sage300Session.GetVersionNumber());
            return $"{version.Major}.{version.Minor}A";
        }

        /// <summary>
        /// The customer portal details of a connection are kept in CustomerPortal\&lt;name&gt;.xml beside
        /// PortalSetup.xml.
        /// </summary>
        internal static string CustomerPortalFile(string connectionName)
        {
            return Path.Combine(Path.GetDirectoryName(WebConnectSettings.OptionsLocation), "CustomerPortal", connectionName + ".xml");
        }

        public static void SaveCustomerPortal(CustomerPortal customerPortal)
        {
            var file = CustomerPortalFile(customerPortal.ConnectionName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var stream = File.Create(file))
                new XmlSerializer(typeof(CustomerPortal)).Serialize(stream, customerPortal);
        }
    }
}
