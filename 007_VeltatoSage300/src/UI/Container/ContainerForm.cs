/*
 * Runs as a hidden host window. When it loads, it passes its stored session, roto ID, keys and
 * values to ContainerObject.LaunchUI, with its own window handle as the parent. It closes itself
 * once that call returns.
 */
using AccpacCOMAPI;
using System;
using System.Windows.Forms;

namespace Veltato.Sage300.UI.Container
{
    public partial class ContainerForm : Form
    {
        private AccpacSession session;
        private string rotoID;
        private string[] keys;
        private string[] values;

        public ContainerForm(AccpacSession session, string rotoID, string[] keys, string[] values)
        {
            this.Visible = false;
            this.session = session;
            this.rotoID = rotoID;
            this.keys = keys;
            this.values = values;

            InitializeComponent();
        }

        private void ContainerForm_Load(object sender, EventArgs e)
        {
            // The handle is narrowed to a 32-bit int; LaunchUI hands it to the container's Show.
            ContainerObject.LaunchUI(this.session, this.rotoID, this.keys, this.values, this.Handle.ToInt32());
            this.Close();
        }
    }
}
