using System;
using System.Windows.Forms;

namespace Altezo_Connect_V2
{
    /// <summary>
    /// Entry point; visual styles and text rendering must be set before the first window is
    /// created.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
