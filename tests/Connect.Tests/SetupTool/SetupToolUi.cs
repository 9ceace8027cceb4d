/*
 * A System.Windows.Forms timer ticks every 100 ms on the UI thread whenever messages are pumped,
 * including inside a modal dialog's own loop. On each tick it handles every modal form it has not
 * seen before. A message box's text is read from a non-public field by reflection before the box
 * is answered; any other dialog runs OnDialog through BeginInvoke and is then closed. The static
 * helpers find controls by name anywhere below a root, fill text boxes in pairs and click buttons,
 * pumping events afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Altezo_Connect_V2;
using LorraTo.Settings;

namespace Connect.Tests.SetupTool
{
    /// <summary>
    /// Drives the setup tool's windows under Xvfb on a temp copy of PortalSetup.xml and a fresh stand-in data folder:
    /// answers each message box (recording its text) and hands any other modal window to OnDialog, then closes it.
    /// </summary>
    public sealed class SetupToolUi : IDisposable
    {
        public const string Server = "127.0.0.1,14330";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "connect-tests", Path.GetRandomFileName());
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Default answers: Yes to "Are you sure" prompts, No to "Do you want" prompts and OK to
        /// everything else; tests may replace it.
        /// </summary>
        public Func<string, DialogResult> Answer = text => text.StartsWith("Are you sure") ? DialogResult.Yes : text.StartsWith("Do you want") ? DialogResult.No : DialogResult.OK;
        public Action<Form> OnDialog;
        static readonly FieldInfo MessageText = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic).GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        readonly string options = WebConnectSettings.OptionsLocation;
        /// <summary>
        /// HashSet.Add returns false for a form already handled, so each modal form is dealt with
        /// once.
        /// </summary>
        readonly HashSet<Form> seen = new HashSet<Form>();
        readonly Timer timer = new Timer { Interval = 100 };

        public SetupToolUi()
        {
            SqlStandIn.Start();
            // Drops pooled connections so that none opened by an earlier test is reused against
            // the new data folder.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("SAGE300_STUB_DATA", Path.Combine(Folder, "data"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PortalSetup.xml"), Path.Combine(Folder, "PortalSetup.xml"));
            WebConnectSettings.OptionsLocation = Path.Combine(Folder, "PortalSetup.xml");
            timer.Tick += (sender, e) =>
            {
                // ToList copies the forms first, since answering or closing them changes
                // Application.OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && seen.Add(f)).ToList())
                {
                    if (MessageText.DeclaringType.IsInstanceOfType(form))
                    {
                        Messages.Add((string)MessageText.GetValue(form));
                        form.DialogResult = Answer(Messages.Last());
                    }
                    else
                    {
                        // OnDialog is read now, so a handler that replaces it affects only later
                        // dialogs. BeginInvoke lets the tick return first, so the handler runs on
                        // a later message, where further ticks can catch any dialogs it opens.
                        Action<Form> use = OnDialog;
                        form.BeginInvoke((Action)(() => { use?.Invoke(form); form.Close(); }));
                    }
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Throws if no control has the name, and takes the first match when several do.
        /// </summary>
        public static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true)[0];

        public static void Pump(int milliseconds = 300)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>A shown ConnectionForm with the type picked and the named text boxes filled (name, value, ...).</summary>
        public static ConnectionForm NewConnection(SupportedConnectionType type, params string[] boxes)
        {
            var form = new ConnectionForm();
            form.Show();
            Find<ComboBox>(form, "connectionTypeComboBox").SelectedItem = type;
            Fill(form, boxes);
            return form;
        }

        /// <summary>
        /// Pairs of box name and text; an odd count leaves the last name without a value and
        /// throws.
        /// </summary>
        public static void Fill(Control root, params string[] boxes)
        {
            for (int i = 0; i < boxes.Length; i += 2)
                Find<TextBox>(root, boxes[i]).Text = boxes[i + 1];
        }

        public static void Click(Control root, string button)
        {
            Find<Button>(root, button).PerformClick();
            // Pumping lets timer ticks and deferred handlers run before the caller checks results.
            Pump();
        }

        /// <summary>
        /// Reads the settings file afresh and matches by display name; returns null if none
        /// matches, and SingleOrDefault throws if two share the name.
        /// </summary>
        public static WebConnectSettings Saved(string name) => WebConnectSettings.GetServerSettings().SingleOrDefault(s => s.ToString() == name);

        public void Dispose()
        {
            // The timer is stopped first so no dialog is handled while forms close, and the
            // settings location is set back last.
            timer.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            WebConnectSettings.OptionsLocation = options;
        }
    }
}
