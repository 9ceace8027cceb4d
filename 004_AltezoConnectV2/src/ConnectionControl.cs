using System.Windows.Forms;
using LorraTo.Settings;

namespace Altezo_Connect_V2
{
    /// <summary>
    /// Base of the Sage, ODBC, MSSQL and Adagio pages that ConnectionForm shows in its panel. Each
    /// page overrides Settings to build its settings object from what is on screen.
    /// </summary>
    public class ConnectionControl : UserControl
    {
        public virtual WebConnectSettings Settings { get; set; }
    }
}
