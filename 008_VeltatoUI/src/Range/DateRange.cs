/*
 * Joins two short-format date pickers into a from/to range whose values are exposed as plain
 * properties, with a button that copies the start date into the end date. Layout is recomputed in
 * code: whenever the control resizes, or the first label is shown or hidden, the pickers share the
 * space left after the labels, button and gaps, and each later control is placed from the right
 * edge of the one before it.
 */
namespace Veltato.UI.Range
{
    using System;
    using System.Windows.Forms;

    public partial class DateRange : UserControl
    {
        public DateTime FromValue
        {
            get { return PickerFrom.Value; }
            set { PickerFrom.Value = value; }
        }

        public DateTime ToValue
        {
            get { return PickerTo.Value; }
            set { PickerTo.Value = value; }
        }

        public bool ShowFromLabel
        {
            get { return FromLabel.Visible; }
            set
            {
                FromLabel.Visible = value;
                // Toggling Visible does not change Width, so Resize would not fire; the layout is
                // rerun here so the pickers take over or give back the label's space.
                DateRange_Resize(this, new EventArgs());
            }
        }

        public DateRange()
        {
            this.InitializeComponent();
        }

        #region event handlers

        private void CopyButton_Click(object sender, EventArgs e)
        {
            PickerTo.Value = PickerFrom.Value;
        }

        private void DateRange_Resize(object sender, EventArgs e)
        {
            int Margins = FromLabel.Margin.Right;
            int FromLabelWidth = FromLabel.Visible ? FromLabel.Width : 0;
            // With the designer sizes (406 wide, labels 30 and 20, button 75, margin 3) this gives
            // 406 - (30 + 75 + 20 + 12) = 269, so each picker gets 134 and the odd pixel is left
            // unused at the right.
            int PickerWidth = Width - (FromLabelWidth + CopyButton.Width + ToLabel.Width + (Margins * 4));
            PickerFrom.Width = PickerWidth / 2;
            PickerTo.Width = PickerWidth / 2;
            FromLabel.Left = 0;
            if (FromLabel.Visible)
            {
                PickerFrom.Left = FromLabel.Width + Margins;
            }
            else
            {
                PickerFrom.Left = 0;
            }
            CopyButton.Left = PickerFrom.Left + PickerFrom.Width + Margins;
            ToLabel.Left = CopyButton.Left + CopyButton.Width + Margins;
            PickerTo.Left = ToLabel.Left + ToLabel.Width + Margins;
        }

        #endregion
    }
}
