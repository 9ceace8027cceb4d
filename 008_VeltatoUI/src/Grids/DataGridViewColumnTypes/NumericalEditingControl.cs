using System;
using System.Windows.Forms;

namespace Veltato.UI.Grids.DataGridViewColumnTypes
{
	/// <summary>
	/// This class defines the behaviors of an IDataGridViewEditingControl for a DataGridView.
	/// </summary>
	internal class NumericalEditingControl : NumericalTextBox, IDataGridViewEditingControl
	{
		// Holds all of the values for a cell that is currently being edited.
		private DataGridView dataGridView;
		private int rowIndex;
		// Flag to indicate if the cell value has changed for the editing control.
		private bool valueChanged = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public NumericalEditingControl()
		{
		}

		/// <summary>
		/// Implements the IDataGridViewEditingControl.ApplyCellStyleToEditingControl method.
		/// </summary>
		/// <param name="dataGridViewCellStyle"></param>
		public void ApplyCellStyleToEditingControl(
			DataGridViewCellStyle dataGridViewCellStyle)
		{
			this.Font = dataGridViewCellStyle.Font;
		}

		/// <summary>
		/// Gets and sets the parent DataGridView.
		/// </summary>
		public DataGridView EditingControlDataGridView
		{
			get
			{
				return dataGridView;
			}
			set
			{
				dataGridView = value;
			}
		}

		/// <summary>
		/// Gets and sets the formatted .Text
		/// </summary>
		public object EditingControlFormattedValue
		{
			get
			{
				return this.Text;
			}
			set
			{
				// A null value throws here; callers must pass a non-null formatted value.
				this.Text = value.ToString();
			}
		}

		/// <summary>
		/// Gets and sets the Index of the parent DataGridView
		/// </summary>
		public int EditingControlRowIndex
		{
			get
			{
				return rowIndex;
			}
			set
			{
				rowIndex = value;
			}
		}

		/// <summary>
		/// Flag that returns true if the value of the editing control has changed.
		/// </summary>
		public bool EditingControlValueChanged
		{
			get
			{
				return valueChanged;
			}
			set
			{
				valueChanged = value;
			}
		}

		/// <summary>
		/// Implements the IDataGridViewEditingControl.EditingControlWantsInputKey method.
		/// </summary>
		/// <param name="keyData"></param>
		/// <param name="dataGridViewWantsInputKey"></param>
		/// <returns></returns>
		public bool EditingControlWantsInputKey(
			Keys keyData, bool dataGridViewWantsInputKey)
		{
			// Let the editing control handle the arrow keys; commit the value on Tab and Return.
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
					// Left and Right move the caret in the text instead of moving to the adjacent
					// cell.
					return true;
				case Keys.Tab:
				case Keys.Return:
					// Tab and Return run the same validation and commit as leaving the control,
					// before the grid acts on the key.
					OnLeave(new EventArgs());
					return !dataGridViewWantsInputKey;
				default:
					return !dataGridViewWantsInputKey;
			}
		}

		/// <summary>
		/// Gets the cursor of the editing panel
		/// </summary>
		public Cursor EditingPanelCursor
		{
			get
			{
				return base.Cursor;
			}
		}

		/// <summary>
		/// Implements the IDataGridViewEditingControl.GetEditingControlFormattedValue method.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public object GetEditingControlFormattedValue(
			DataGridViewDataErrorContexts context)
		{
			return EditingControlFormattedValue;
		}

		/// <summary>
		/// Implements the IDataGridViewEditingControl.PrepareEditingControlForEdit method.
		/// </summary>
		/// <param name="selectAll"></param>
		public void PrepareEditingControlForEdit(bool selectAll)
		{
			// No preparation needs to be done.
		}

		/// <summary>
		/// Implements the IDataGridViewEditingControl.RepositionEditingControlOnValueChange method.
		/// </summary>
		public bool RepositionEditingControlOnValueChange
		{
			get
			{
				return false;
			}
		}

		protected override void OnLeave(EventArgs eventargs)
		{
			bool success = true;
			// The column's ValueType decides how the text is parsed; a string or unset type is
			// parsed as a double.
			Type type = this.dataGridView.Columns[dataGridView.CurrentCell.ColumnIndex].ValueType;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
					int iResult;
					// Int16 and Int64 columns are also parsed as Int32, so an Int64 value beyond
					// Int32 range is rejected.
					success = Int32.TryParse(this.Text, out iResult);
					break;
				case TypeCode.String:
				case TypeCode.Empty:
				case TypeCode.Double:
					double dblResult;
					success = Double.TryParse(this.Text, out dblResult);
					break;
				case TypeCode.Decimal:
					decimal decResult;
					success = decimal.TryParse(this.Text, out decResult);
					break;
				default:
					success = false;
					break;
			}
			// The cell is marked dirty only when the text parsed, so invalid text is not
			// committed.
			valueChanged = success;
			EditingControlDataGridView.NotifyCurrentCellDirty(success);
			//if the value is valid, put it into the cell
			if (success)
			{
				dataGridView.CurrentCell.Value = this.Text;
			}
			else
			{
				// Check if the cell is null, if so, if it a numeric, set it to 0 by default.
				if (String.IsNullOrEmpty(dataGridView.CurrentCell.Value as string))
				{
					// Invalid text on an empty cell puts in "0.000"; invalid text on a cell that
					// already has a value keeps that value.
					dataGridView.CurrentCell.Value = ("0.000");
				}
			}
		}
	}
}
