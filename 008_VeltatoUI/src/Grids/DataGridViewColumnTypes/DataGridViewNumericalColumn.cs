using System;
using System.Windows.Forms;

namespace Veltato.UI.Grids.DataGridViewColumnTypes
{
	/// <summary>
	/// DataGridViewNumericalColumn usage:
	/// The column uses a NumericalCell as its CellTemplate, so the grid
	/// invokes the custom NumericalEditingControl when editing.
	/// </summary>
	public class DataGridViewNumericalColumn : DataGridViewColumn
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DataGridViewNumericalColumn(): base(new NumericalCell())
		{
			// Numbers are right-aligned by default; callers may still override the column's
			// DefaultCellStyle.
			this.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
		}

		public override DataGridViewCell CellTemplate
		{
			get
			{
				return base.CellTemplate;
			}
			set
			{
				// Ensure that the cell used for the template is a NumericalCell.
				if (value != null &&
					!value.GetType().IsAssignableFrom(typeof(NumericalCell)))
				{
					throw new InvalidCastException("Must be a NumericalCell");
				}
				base.CellTemplate = value;
			}
		}
		/// <summary>
		/// Initializes the control
		/// </summary>
		private void InitializeComponent()
		{
			this.SortMode = DataGridViewColumnSortMode.Automatic;
		}
	}
}
