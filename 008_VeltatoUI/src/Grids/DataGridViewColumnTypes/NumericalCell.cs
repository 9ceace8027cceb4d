using System;
using System.Linq;
using System.Windows.Forms;

namespace Veltato.UI.Grids.DataGridViewColumnTypes
{
	/// <summary>
	/// This class defines the behavior of a textbox cell that is able to edit numerics.
	/// </summary>
	public class NumericalCell : DataGridViewTextBoxCell
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public NumericalCell()
		{
		}

		/// <summary>
		/// Clones a cell, copying all of the properties from 
		/// an existing cell to a new cell.
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			NumericalCell cell = (NumericalCell)base.Clone();
			return cell;
		}

		/// <summary>
		/// Override the InitializeEditingControl method so it can pass item specific context
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="initialFormattedValue"></param>
		/// <param name="dataGridViewCellStyle"></param>
		public override void InitializeEditingControl(int rowIndex,
			object initialFormattedValue,
			DataGridViewCellStyle dataGridViewCellStyle)
		{
			// Set the value of the editing control to the current cell value.
			base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
			NumericalEditingControl ctl =
				this.DataGridView.EditingControl as NumericalEditingControl;
			// Assumes the grid has already created the editing control as a
			// NumericalEditingControl; any other control leaves ctl null and this line throws.
			ctl.Text = initialFormattedValue.ToString();
		}
		/// <summary>
		/// Bind the editing control to NumericalEditingControl
		/// </summary>
		public override Type EditType
		{
			get
			{
				// Return the type of the editing contol that NumericalCell uses.
				return typeof(NumericalEditingControl);
			}
		}

		/// <summary>
		/// Gets the type of the value the cell holds
		/// </summary>
		public override Type ValueType
		{
			// Values are stored as text, so numeric validation happens in the editing control
			// rather than through the cell's value type.
			get
			{
				// Return the type of the value that NumericalCell contains.
				return typeof(string);
			}
		}

		/// <summary>
		/// OnDataGridViewChanged defers to the base implementation
		/// </summary>
		protected override void OnDataGridViewChanged()
		{
			base.OnDataGridViewChanged();
		}

		/// <summary>
		/// GetFormattedValue takes any value and makes it available to the cell for the editing control.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="rowIndex"></param>
		/// <param name="cellStyle"></param>
		/// <param name="valueTypeConverter"></param>
		/// <param name="formattedValueTypeConverter"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		protected override object GetFormattedValue(object value,
			int rowIndex,
			ref DataGridViewCellStyle cellStyle,
			System.ComponentModel.TypeConverter valueTypeConverter,
			System.ComponentModel.TypeConverter formattedValueTypeConverter,
			DataGridViewDataErrorContexts context)
		{
			// The value converter is passed for both converters, so formatting uses the value
			// type's converter in place of the formatted-value converter.
			return base.GetFormattedValue(value, rowIndex, ref cellStyle,
				valueTypeConverter, valueTypeConverter, context);
		}

		/// <summary>
		/// Set the value of a cell.
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		protected override bool SetValue(int rowIndex, object value)
		{
			return base.SetValue(rowIndex, value);
		}
	}
}
