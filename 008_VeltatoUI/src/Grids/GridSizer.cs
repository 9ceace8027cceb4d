using Veltato.UI.LegacyTools;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Veltato.UI.Grids
{
	#region GridSizer

	/// <summary>
	/// Handles Grid resizing and positioning
	/// </summary>
	public class GridSizer
	{
		//***silly registry constants
		private const string cREGISTRY_ACCPAC = @"Software\ACCPAC INTERNATIONAL, INC.\ACCPAC";
		/// <summary>
		/// Default settings location used by the single-argument constructor; passed to
		/// ConfigRegistry as the key path under which every grid value is stored.
		/// </summary>
		private const string cREGKEY_VELTATO = "Veltato Business Solutions";

        private const string cWIDTH = "Width";
        private const string cHEIGHT = "ColumnHeight";
		private const string cINDEX = "Index";
		private const string cVISIBLE = "Visible";
		#region fields

		// ***PRIVATE FIELDS
		private DataGridView m_grid;
		/// <summary>
		/// Form name, a backslash, then grid name; column paths append the column name directly
		/// with no separator, so "Form1\grid1" plus column "Qty" gives "Form1\grid1Qty".
		/// </summary>
		private string m_strRegPath;
		private string m_strKeyPath;
        #endregion fields

        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>
        /// Veltato Business Solutions will be the assumed registry location
        /// </remarks>
        /// <param name="grid"></param>
        public GridSizer(DataGridView grid)
			: this(grid, cREGKEY_VELTATO)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="grid"></param>
		/// <param name="strSettingLocation">Registry location that holds the settings</param>
		public GridSizer(DataGridView grid, string strSettingLocation)
		{
			// The grid must already sit on a form when this runs: FindForm() returning null would
			// throw here and again when hooking FormClosing.
			m_strRegPath = grid.FindForm().Name + "\\" + grid.Name;
            m_strKeyPath = strSettingLocation;
            m_grid = grid;
			// Settings load immediately, so columns present now get saved values; columns added
			// later are handled by the ColumnAdded handler.
			Init();
		}
        #endregion constructors

        #region methods
        /// <summary>
        /// Initializes the class and the grid
        /// </summary>
        private void Init()
		{
			//load the settings into the grid
			GetGridSettings(m_grid);

			//***trap new columns
			m_grid.ColumnAdded += new DataGridViewColumnEventHandler(m_grid_ColumnAdded);

			m_grid.HandleDestroyed += new System.EventHandler(m_grid_HandleDestroyed);

			//***save on exit
			m_grid.FindForm().FormClosing += new FormClosingEventHandler(GridSizer_FormClosing);
		}
		
		/// <summary>
		/// Settings are written only when the owning form closes, so changes made in a session that
		/// ends without a FormClosing event are not kept.
		/// </summary>
		private void GridSizer_FormClosing(object sender, FormClosingEventArgs e)
		{
			//***save the grid
			SaveGridSettings(m_grid);
		}
		
		private void m_grid_HandleDestroyed(object sender, System.EventArgs e)
		{
		}
		
		private void m_grid_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			// A late-added column gets its saved visibility and width, but not its saved display
			// index, which is restored only in GetGridSettings.
			LoadColumn(e.Column);
		}

        #region Save/Load methods

        /// <summary>
        /// Saves every column and then the header height; returns false if any column save reports
        /// failure, though the header height result is not included.
        /// </summary>
        public bool SaveGridSettings(DataGridView grid)
        {
            bool blnReturn = true;

            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (!SaveColumn(grid.Columns[i])) { blnReturn = false; };
            }

            SaveColumnHeaderHeight(grid);

            return blnReturn;
        }

        /// <summary>
        /// Loads all grid settings from the registry
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private bool GetGridSettings(DataGridView grid)
        {
            bool blnReturn = true;

            //turn off auto sizing when loading the grid sizes
            DataGridViewAutoSizeColumnsMode autoSize = grid.AutoSizeColumnsMode;
            // Automatic column sizing would override widths set from the registry, so it is
            // switched off while they load and restored afterwards.
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;

            //load the column visible and width settings
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                if (!LoadColumn(grid.Columns[i])) { blnReturn = false; }
            }

            //re-arrange the indexes of the columns based on the settings
            LoadColumnIndexes(grid);

            // The previous mode is restored before the header height loads, since that step
            // manages its own size mode.
            grid.AutoSizeColumnsMode = autoSize;

            //load the column header height
            LoadColumnHeaderHeight(grid);

            return blnReturn;
        }

		/// <summary>
		/// Saved display indexes can collide or exceed the column count; collisions are bumped
		/// upward to the next free slot, e.g. two columns saved at 2 become 2 and 3.
		/// </summary>
		private void LoadColumnIndexes(DataGridView grid)
		{
			SortedList<int, string> list = new SortedList<int, string>();
			foreach (DataGridViewColumn col in grid.Columns)
			{
				// The column's current DisplayIndex is passed as the default, so a column with no
				// saved entry keeps its present position.
				int index = Convert.ToInt32(ConfigRegistry.GetRegistryValue(m_strKeyPath, RegistryPath(col), cINDEX, col.DisplayIndex));
				if (list.ContainsKey(index))
				{
					//try the next value until an unused one is found
					do
					{
						index++;
					} while (list.ContainsKey(index));
				}
				list.Add(index , col.Name);
			}
			// Keys are applied in ascending order, so lower positions are assigned first and later
			// assignments shift earlier columns as little as possible.
			foreach (int index in list.Keys)
			{
				// Indexes pushed past the last column by collision bumping are skipped and those
				// columns keep whatever position results.
				if (index < grid.ColumnCount)
				{
					grid.Columns[list[index]].DisplayIndex = index;
				}
			}
		}

		/// <summary>
		/// Saves column settings to the registry.
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		private bool SaveColumn(DataGridViewColumn column)
		{
			bool blnReturn = true;
			//save column width
			blnReturn = SaveColumnWidth(column);
			// Each assignment overwrites the previous result, so only the index save decides the
			// return value.
			blnReturn = SaveColumnVisible(column);
			blnReturn = SaveColumnIndex(column);
			return blnReturn;
		}

		/// <summary>
		/// Loads column settings from the registry.
		/// </summary>
		/// <param name="column"></param>
		/// <returns></returns>
		private bool LoadColumn(DataGridViewColumn column)
		{
			bool blnReturn = true;

			//load the column visibility
			blnReturn = LoadColumnVisible(column);

			//load the column width
			blnReturn = LoadColumnWidth(column);
			
			return blnReturn;
		}

        /// <summary>
        /// Gets the column header height from the registry
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private bool LoadColumnHeaderHeight(DataGridView grid)
        {
            DataGridViewColumnHeadersHeightSizeMode prevSizeMode = grid.ColumnHeadersHeightSizeMode;
            // Automatic header sizing would ignore the assigned height, so resizing is disabled
            // for the assignment and the previous mode restored after.
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

            bool blnReturn = true;
            try
            {
                int nNewHeight = Convert.ToInt32(ConfigRegistry.GetRegistryValue(m_strKeyPath, m_strRegPath, cHEIGHT, grid.ColumnHeadersHeight));
                // Zero or negative stored heights are rejected and the current height kept, with
                // false returned.
                if (nNewHeight > 0)
                {
                    grid.ColumnHeadersHeight = nNewHeight;
                }
                else
                {
                    blnReturn = false;
                }
            }
            catch
            {
                blnReturn = false;
            }

            grid.ColumnHeadersHeightSizeMode = prevSizeMode;

            return blnReturn;
        }

        /// <summary>
        /// Saves the column header height to the registry
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        private bool SaveColumnHeaderHeight(DataGridView grid)
        {
            bool blnReturn = true;
            try
            {
                ConfigRegistry.SetRegistryValue(m_strKeyPath, m_strRegPath, cHEIGHT, grid.ColumnHeadersHeight);
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        
        }

        /// <summary>
        /// Loads the column width from the registry.
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private bool LoadColumnWidth(DataGridViewColumn column)
        {
            bool blnReturn = true;
            try
            {
                int nNewWidth = Convert.ToInt32(ConfigRegistry.GetRegistryValue(m_strKeyPath, RegistryPath(column), cWIDTH, column.Width));
                // A stored width of zero or less is treated as invalid and leaves the column's
                // width unchanged.
                if (nNewWidth > 0)
                {
                    column.Width = nNewWidth;
                }
                else
                {
                    blnReturn = false;
                }
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        private bool SaveColumnWidth(DataGridViewColumn column)
        {
            bool blnReturn = true;
            try
            {
                ConfigRegistry.SetRegistryValue(m_strKeyPath, RegistryPath(column), cWIDTH, column.Width);
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }
        /// <summary>
        /// Loads the column index from the registry
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private bool LoadColumnIndex(DataGridViewColumn column)
        {
            bool blnReturn = true;

            try
            {
                column.DisplayIndex = Convert.ToInt32(ConfigRegistry.GetRegistryValue(m_strKeyPath, RegistryPath(column), cINDEX, column.DisplayIndex));
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// Save the index to the registry
        /// </summary>
        /// <param name="column"></param>
        /// <returns></returns>
        private bool SaveColumnIndex(DataGridViewColumn column)
        {
            bool blnReturn = true;

            try
            {
				ConfigRegistry.SetRegistryValue(m_strKeyPath, RegistryPath(column), cINDEX, column.DisplayIndex);
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        /// <summary>
        /// Load the column visibility from the registry
        /// </summary>
		/// <remarks>
		/// If the key doesn't exist, the current visibility is kept
		/// </remarks>
        /// <param name="column"></param>
        /// <returns></returns>
        private bool LoadColumnVisible(DataGridViewColumn column)
        {
            bool blnReturn = true;

            try
            {
                // The current visibility is the default, so a missing registry value leaves the
                // column as it is.
                column.Visible = Convert.ToBoolean(ConfigRegistry.GetRegistryValue(m_strKeyPath, RegistryPath(column), cVISIBLE, column.Visible));
            }
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }

        private bool SaveColumnVisible(DataGridViewColumn column)
        {
            bool blnReturn = true;

            try
            {
				ConfigRegistry.SetRegistryValue(m_strKeyPath, RegistryPath(column), cVISIBLE, column.Visible);
			}
            catch
            {
                blnReturn = false;
            }

            return blnReturn;
        }
		#endregion Save/Load methods
        #endregion methods

        #region utility methods

        private string RegistryPath(DataGridViewColumn column)
		{
			// No separator is inserted, so distinct grid and column name pairs can map to the same
			// path, e.g. grid "ab" with column "c" and grid "a" with column "bc" under the same
			// form.
			string strReturn = m_strRegPath + column.Name;
			return strReturn;
		}
		#endregion utility methods
	}
	#endregion GridSizer
}
