// Stand-in for the Sage 300 UI host control (the OCX that shows a Sage 300 screen inside a form),
// written from its callers here: a plain control that lets the drill-down forms run. It shows the
// screen's id and one text box for each screen control that the form asks for.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QuaveTia;
using Veltato.Sage300.Core;

namespace Veltato.Sage300.UI.OCX
{
    public class AccpacOCXHost : Control
    {
        private readonly FlowLayoutPanel panel = new FlowLayoutPanel();
        private readonly Label screenLabel = new Label();
        private readonly Dictionary<string, AccpacOCXControl> controls = new Dictionary<string, AccpacOCXControl>();

        /// <summary>
        /// Raised once the screen has loaded.
        /// </summary>
        public event EventHandler OnUIAppOpened;

        public string CompanyID { get; private set; }

        public AccpacOCXHost()
        {
            panel.Dock = DockStyle.Fill;
            panel.FlowDirection = FlowDirection.TopDown;
            screenLabel.AutoSize = true;
            panel.Controls.Add(screenLabel);
            Controls.Add(panel);
        }

        /// <summary>
        /// Opens the screen rotoID of the given Sage 300 version for the current session's company.
        /// </summary>
        public void LoadOCX(string rotoID, string version)
        {
            CompanyID = Sage300Session.GetSession().CompanyID;
            screenLabel.Text = rotoID + " (" + version + ")";
            OnUIAppOpened?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Hides the screen while the form closes.
        /// </summary>
        public void HandleClosing(Form form)
        {
            form.FormClosing += (sender, e) => Visible = false;
        }

        /// <summary>
        /// The screen's data source of that name.
        /// </summary>
        public RaltazaDataSource UIDSControls(string name)
        {
            return new AccpacOCXDataSource(name);
        }

        /// <summary>
        /// The screen's control of that name.
        /// </summary>
        public AccpacOCXControl UIAppControls(string name)
        {
            if (!controls.TryGetValue(name, out AccpacOCXControl control))
            {
                panel.Controls.Add(new Label { Text = name, AutoSize = true });
                control = new AccpacOCXControl { Name = name, Width = 200 };
                panel.Controls.Add(control);
                controls.Add(name, control);
            }
            return control;
        }

        private class AccpacOCXDataSource : RaltazaDataSource
        {
            public string Name { get; }

            public AccpacOCXDataSource(string name)
            {
                Name = name;
            }
        }
    }

    /// <summary>
    /// A control on the hosted screen.
    /// </summary>
    public class AccpacOCXControl : TextBox
    {
        public object Value
        {
            get { return Text; }
            set { Text = Convert.ToString(value); }
        }

        /// <summary>
        /// Shows the value without passing it to the screen's field.
        /// </summary>
        public object ValueWithoutSaveToField
        {
            get { return Text; }
            set { Text = Convert.ToString(value); }
        }
    }
}
