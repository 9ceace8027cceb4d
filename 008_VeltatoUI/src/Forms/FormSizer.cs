using Veltato.UI.LegacyTools;
using System;
using System.Windows.Forms;

namespace Veltato.UI.Forms
{
    /// <summary>
    /// Handles Form resizing and positioning, as GridSizer does for a grid: the bounds saved under
    /// the form's name are loaded when the form loads and saved when it closes.
    /// </summary>
    public class FormSizer
    {
        private Form m_form;

        public FormSizer(Form form)
        {
            m_form = form;
            Init();
        }

        private void Init()
        {
            //***load on show, after the start position has been applied
            m_form.Load += new EventHandler(FormSizer_Load);

            //***save on exit
            m_form.FormClosing += new FormClosingEventHandler(FormSizer_FormClosing);
        }

        private void FormSizer_Load(object sender, EventArgs e)
        {
            ConfigRegistry.GetFormSettings(m_form);
        }

        private void FormSizer_FormClosing(object sender, FormClosingEventArgs e)
        {
            ConfigRegistry.SaveFormSetting(m_form);
        }
    }
}
