namespace Veltato.Sage300.DataGrid.Orders.Details
{
    using Veltato.Sage300.UI.DataGrid;
    using System.ComponentModel;

    public class OrderDetailsGrid : AccpacDataGrid
    {
        private IContainer components = null;

        public OrderDetailsGrid()
        {
            InitializeComponent();
        }

        internal override AccpacDataGridBridge GetNewBridge()
        {
            return new OrderDetailsBridge();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
