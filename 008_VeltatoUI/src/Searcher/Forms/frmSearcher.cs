/*
 * Modal lookup dialog that shows a DataTable in a read-only grid, lets the user narrow its rows by
 * one column with a starts-with or contains pattern, and hands back the chosen row's return-field
 * value. The constructor builds the grid columns; Load restores the window bounds from the current
 * user's registry; Shown binds the grid, fills both combo boxes, restores the last filter and
 * find-by choices and enables the controls. Typing restarts a one-second timer whose tick rebuilds
 * the DataView RowFilter. Select, double-click or Enter closes with OK, and every close saves the
 * state back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Veltato.UI.Grids;

namespace Veltato.UI.Searcher.Forms
{
    public partial class frmSearcher : Form
    {
        /// <summary>
        /// The ordinals double as indexes into mFilterTypes and cmbFilterType, so the combo's
        /// SelectedIndex is cast straight to this enum; reordering either breaks that mapping.
        /// </summary>
        private enum FilterType {StartsWith, Contains}
        /// <summary>
        /// Always item 0 of the find-by combo, so index 0 means no column filter and column entries
        /// start at index 1.
        /// </summary>
        private const string cTEXT_FINDBY_SHOWALL = "Show All Records";
        /// <summary>
        /// The designer uses these two as the Name of the combo boxes.
        /// </summary>
        private const string cCTL_FILTERTYPE = "cmbFilterType";
        private const string cCTL_FINDBY = "cmbFindBy";
        private const string cFINDER_TEXT_STARTSWITH = "Starts With...";
        private const string cFINDER_TEXT_CONTAINS = "Contains";
        private const string cFINDER_COMP_CONTAINS = "Like '%";
        private const string cFINDER_COMP_STARTSWITH = "Like '";

        // Constants for VSTR Setting Locations
        private const string cREGKEY_STATEFINDBY = "STATE_FINDBY";
        private const string cREGKEY_STATEFILTER = "STATE_FILTER";
        private const string cREGKEY_COLINDEX = "COL_INDEX";
        private const string cREGKEY_FORMLEFT = "FORM_LEFT";
        private const string cREGKEY_FORMTOP = "FORM_TOP";
        private const string cREGKEY_FORMWIDTH = "FORM_WIDTH";
        private const string cREGKEY_FORMHEIGHT = "FORM_HEIGHT";
        /// <summary>
        /// Milliseconds of typing pause before the filter is reapplied.
        /// </summary>
        private const int cTIMER_INTERVAL = 1000;

        private enum FindByType {ShowAll, ShowColumm }

        private string[] mFilterTypes;
        private List<string> mDataSetColumns;
        /// <summary>
        /// Grid columns are added in this list's order, so a grid column index is also an index
        /// into it, which CellFormatting relies on.
        /// </summary>
        private List<SearcherField> mSearcherFields;
        /// <summary>
        /// Registry path under HKEY_CURRENT_USER, one per product and return field, so each lookup
        /// keeps its own state.
        /// </summary>
        private string mSettingLocation;
        private string mReturnFieldName;
        private DataTable mDataSet;
        private FilterType mFilterState;
        private FindByType mFindByState;
        private GridSizer mGridSizer;
        private string mInitialValue;
        private Timer mTimer;
        private string mReturnValue;

        /// <summary>
        /// Empty after Cancel, null when Select runs with no current row, otherwise the return
        /// column's trimmed text.
        /// </summary>
        public string ReturnValue
        {
            get { return mReturnValue; }
        }

        public string ReturnFieldName
        {
            get { return mReturnFieldName; }
            set { mReturnFieldName = value; }
        }

        public frmSearcher(DataTable dsSearcher, string strReturnFieldName, string InitialValue = "", List<SearcherField> fields = null, string strRegSubKey = "Example Vendor")
        {
            InitializeComponent();

            // For example sub key "Example Vendor", product "App" and field "CustId" give
            // Software\Example Vendor\App\Search CustId.
            mSettingLocation = @"Software\" + strRegSubKey + @"\" + Application.ProductName + @"\Search " + strReturnFieldName;
            grdDisplay.RowHeadersVisible = false;
            grdDisplay.AllowUserToAddRows = false;
            grdDisplay.AllowUserToDeleteRows = false;
            grdDisplay.AllowUserToResizeRows = false;
            grdDisplay.SelectionMode = DataGridViewSelectionMode.CellSelect;
            mDataSet = dsSearcher;
            mTimer = new Timer();
            mTimer.Tick += mTimer_Tick;
            CheckForIllegalCrossThreadCalls = false;
            mReturnFieldName = strReturnFieldName;
            mSearcherFields = fields;
            mInitialValue = InitialValue;
            SetDisplayColumns(fields);
            mGridSizer = new GridSizer(grdDisplay);
        }

        /// <summary>
        /// Explicit fields turn off column auto-generation so only they appear; with null fields
        /// one field per table column is built, named and captioned by the column name, and stored
        /// back so later lookups see it. A null table makes the loop condition false, leaving the
        /// list empty.
        /// </summary>
        private void SetDisplayColumns(List<SearcherField> fields)
        {
            if (fields != null)
            {
                grdDisplay.AutoGenerateColumns = false;
            }
            else
            {
                fields = new List<SearcherField>();
                for (int f = 0; f < mDataSet?.Columns.Count; f++)
                {
                    fields.Add(new SearcherField(mDataSet.Columns[f].ColumnName, mDataSet.Columns[f].ColumnName));
                }
                mSearcherFields = fields;
            }
            for (int c = 0; c < fields.Count; c++)
            {
                grdDisplay.Columns.Add(MakeColumn(fields[c]));
                grdDisplay.Columns[c].Visible = true;
            }

            // Adding the return field as a hidden column lets SelectValue read it from the current
            // row even when it is not on display.
            if (!string.IsNullOrEmpty(ReturnFieldName) && !grdDisplay.Columns.Contains(ReturnFieldName))
            {
                grdDisplay.Columns.Add(MakeColumn(ReturnFieldName,ReturnFieldName));
                grdDisplay.Columns[ReturnFieldName].Visible = false;
            }
        }

        private DataGridViewColumn MakeColumn(SearcherField field)
        {
            return MakeColumn(field.ColumnName, field.ColumnText);
        }

        private DataGridViewColumn MakeColumn(string strFieldName, string strHeaderText)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = strFieldName;
            col.HeaderText = strHeaderText;
            // DataPropertyName binds the column to the table column of the same name once the
            // DataView is set as DataSource.
            col.DataPropertyName = strFieldName;
            return col;
        }

        private void SetFindbyVisible(bool bVisible)
        {
            cmbFilterType.Visible = bVisible;
            lblFilter.Visible = bVisible;
            edtFilter.Visible = bVisible;
            edtFilter.Focus();
        }

        /// <summary>
        /// Rebuilds the row filter for the requested mode, "%" prefix for Contains, none for
        /// StartsWith, then records the mode; callers here ignore the returned previous state.
        /// </summary>
        private FilterType SetFilterState(FilterType state)
        {
            FilterType PrevState = mFilterState;
            switch (state)
            {
                case FilterType.Contains:
                    AdjustFilter("%");
                    break;
                case FilterType.StartsWith:
                    AdjustFilter(string.Empty);
                    break;
            }
            mFilterState = state;
            return PrevState;
        }

        /// <summary>
        /// With Contains on string column Name and text a%b the filter becomes [Name] Like
        /// '%a[%]b%'; a non-string column is wrapped in Convert to System.String so Like can match
        /// its text. Returns at once while the grid is still unbound, before Shown.
        /// </summary>
        private void AdjustFilter(string strStartingCharacter)
        {
            StringBuilder filter = new StringBuilder();
            DataView view = (DataView)grdDisplay.DataSource;

            if (view == null) { return; }

            // Show-all mode, an empty text box or the show-all entry each clear the filter and
            // list every row.
            if (mFindByState != FindByType.ShowAll
                && !string.IsNullOrEmpty(edtFilter.Text)
                && cmbFindBy.SelectedIndex != 0)
            {
                SearcherField searcherField = new SearcherField();
                string strColText = (string) cmbFindBy.SelectedItem;

                // Maps the displayed header text back to its column name; with duplicate captions
                // the last match wins.
                for (int c = 0; c < mSearcherFields.Count; c++)
                {
                    if (mSearcherFields[c].ColumnText == strColText)
                    {
                        searcherField = mSearcherFields[c];
                    }
                }

                if (view.Table.Columns[searcherField.ColumnName].DataType != typeof(string))
                {
                    filter.Append("Convert([" + searcherField.ColumnName + "], System.String) ");
                }
                else
                {
                    filter.Append("[" + searcherField.ColumnName + "]");
                }
                filter.Append(" Like '" + strStartingCharacter + EscapeLikeValue(edtFilter.Text) + "%'");
                view.RowFilter = filter.ToString();
            }
            else
            {
                view.RowFilter = string.Empty;
            }
            // Stopping here ends the debounce, so one pause in typing gives one filter pass.
            mTimer.Stop();
        }

        private FindByType SetFinderState(FindByType state)
        {
            FindByType PreviousState = mFindByState;
            switch (state)
            {
                case FindByType.ShowAll:
                    SetFindbyVisible(false);
                    break;
                case FindByType.ShowColumm:
                    SetFindbyVisible(true);
                    break;
            }
            mFindByState = state;
            return PreviousState;
        }

        /// <summary>
        /// A missing value or the text Contains gives Contains; any other stored text gives
        /// StartsWith. SaveToRegistry writes the enum as its name, which is why names are compared.
        /// </summary>
        private void LoadFilterStateFromRegistry(RegistryKey regKey)
        {
            var RegValue = regKey.GetValue(cREGKEY_STATEFILTER);
            if (RegValue == null || RegValue.ToString().Equals(FilterType.Contains.ToString()))
            {
                SetFilterState(FilterType.Contains);
            }
            else
            {
                SetFilterState(FilterType.StartsWith);
            }

            // Only possible after LoadComboBoxes has filled the combo; setting the index raises
            // SelectedIndexChanged, which applies the same state again.
            if (cmbFilterType.Items.Count!=0) cmbFilterType.SelectedIndex = Convert.ToInt32(mFilterState);
        }

        /// <summary>
        /// A saved column mode with a missing or zero column index falls back to show-all. The
        /// index was written as an int, so it reads back as a DWORD and the cast works; assigning 0
        /// covers the missing case. Setting SelectedIndex raises SelectedValueChanged, which
        /// rederives the mode and reapplies the filter.
        /// </summary>
        private void LoadFindByStateFromRegistry(RegistryKey regKey)
        {
            var RegValue = regKey.GetValue(cREGKEY_STATEFINDBY);
            if (RegValue == null || RegValue.ToString().Equals(FindByType.ShowAll.ToString()))
            {
                SetFinderState(FindByType.ShowAll);
            }
            else
            {
                var RegIndex = regKey.GetValue(cREGKEY_COLINDEX);
                if (RegIndex == null || RegIndex.ToString().Equals("0"))
                {
                    RegIndex = 0;
                    SetFinderState(FindByType.ShowAll);
                }
                else
                {
                    SetFinderState(FindByType.ShowColumm);
                }
                cmbFindBy.SelectedIndex = (int)RegIndex;
            }
        }

        /// <summary>
        /// Only FORM_LEFT is checked because SaveToRegistry writes all four bounds together; each
        /// was saved from an int, so the casts read DWORDs. CreateSubKey opens the key or creates
        /// it empty.
        /// </summary>
        private void PositionFromRegistry()
        {
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(mSettingLocation);
            var MyValue = regKey.GetValue(cREGKEY_FORMLEFT);

            if (MyValue != null) // IE: There must be at least one or it would be null
            {
                Left = (int)MyValue;
                MyValue = regKey.GetValue(cREGKEY_FORMTOP);
                Top = (int)MyValue;
                MyValue = regKey.GetValue(cREGKEY_FORMWIDTH);
                Width = (int)MyValue;
                MyValue = regKey.GetValue(cREGKEY_FORMHEIGHT);
                Height = (int)MyValue;
            }
            regKey = null;
        }

        /// <summary>
        /// Filter mode is loaded first so that the find-by selection, which reapplies the filter,
        /// uses the restored mode.
        /// </summary>
        private void LoadStateFromRegistry()
        {
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(mSettingLocation);

            LoadFilterStateFromRegistry(regKey);
            LoadFindByStateFromRegistry(regKey);

            regKey.Close();
            regKey = null;
        }

        /// <summary>
        /// Enums are stored as their names and the index and bounds as DWORDs, matching how the
        /// load methods read them back.
        /// </summary>
        private void SaveToRegistry()
        {
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(mSettingLocation);
            regKey.SetValue(cREGKEY_STATEFILTER, mFilterState);
            regKey.SetValue(cREGKEY_STATEFINDBY, mFindByState);
            regKey.SetValue(cREGKEY_COLINDEX, cmbFindBy.SelectedIndex);
            regKey.SetValue(cREGKEY_FORMLEFT, Left);
            regKey.SetValue(cREGKEY_FORMTOP, Top);
            regKey.SetValue(cREGKEY_FORMWIDTH, Width);
            regKey.SetValue(cREGKEY_FORMHEIGHT, Height);
            regKey.Close();
            regKey = null;
        }

        /// <summary>
        /// Setting each DataSource selects item 0 and raises the change handlers, so the filter is
        /// applied once in StartsWith and show-all before the registry state replaces them.
        /// </summary>
        private void LoadComboBoxes(DataTable dsSource)
        {
            if (dsSource == null) return;
            mFilterTypes = new string[2];
            mFilterTypes[(int) FilterType.StartsWith] = cFINDER_TEXT_STARTSWITH;
            mFilterTypes[(int) FilterType.Contains] = cFINDER_TEXT_CONTAINS;
            cmbFilterType.DataSource = mFilterTypes;
            mDataSetColumns = new List<string>();
            mDataSetColumns.Add(cTEXT_FINDBY_SHOWALL);
            // With no fields the captions come from the columns of the first table of the DataSet
            // that owns mDataSet.
            if (mSearcherFields.Count == 0)
            {
                foreach (DataColumn column in mDataSet.DataSet.Tables[0].Columns)
                {
                    mDataSetColumns.Add(column.ColumnName);
                }
            }
            else
            {
                mDataSetColumns.AddRange(mSearcherFields.Select(f => f.ColumnText));
            }
            cmbFindBy.DataSource = mDataSetColumns;
        }

        /// <summary>
        /// The grid must be bound before the combos are filled and the registry state applied,
        /// since those steps fire handlers that filter its DataView; the designer leaves the inputs
        /// disabled until this point.
        /// </summary>
        private void frmSearcher_Shown(object sender, EventArgs e)
        {
            LoadGrid(mDataSet);
            LoadComboBoxes(mDataSet);
            LoadStateFromRegistry();

            if (!edtFilter.Text.Equals(string.Empty))
            {
                SetFilterState(mFilterState);
            }

            grdDisplay.Visible = true;
            cmbFilterType.Enabled = true;
            cmbFindBy.Enabled = true;
            cmdSelect.Enabled = true;
            edtFilter.Enabled = true;
            if (edtFilter.Visible)
            {
                edtFilter.Focus();
            }
            else
            {
                cmdSelect.Focus();
            }
        }

        /// <summary>
        /// Binds the table's DefaultView and clears any earlier RowFilter. With an initial value it
        /// looks for the field named like the return field: a string column is matched by prefix,
        /// any other only if the value parses as an int, compared with =. On a match the first hit
        /// is made current and scrolled to, using its table row index as the grid row index;
        /// otherwise the last row is made current.
        /// </summary>
        private void LoadGrid(DataTable data)
        {
            if (data == null) return;
            DataRow[] rows = null;
            string strFindText = string.Empty;
            bool bParsed = false;

            grdDisplay.DataSource = data.DefaultView;
            ((DataView) grdDisplay.DataSource).RowFilter = string.Empty;

            if (mInitialValue == null)
            {
                mInitialValue = string.Empty;
            }

            if (!mInitialValue.Equals(string.Empty))
            {
                for (int c = 0; c < mSearcherFields.Count; c++)
                {
                    if (mSearcherFields[c].ColumnName == mReturnFieldName)
                    {
                        // We're returning the text value of the filtered column
                        Type colType = mSearcherFields[c].ColumnType;
                        if (colType == typeof(string))
                        {
                            strFindText = " Like '" + EscapeLikeValue(mInitialValue) + "%'";
                            bParsed = true;
                        }
                        else
                        {
                            // parse value to be sure it a number value
                            int iValue;
                            bParsed = Int32.TryParse(mInitialValue, out iValue);
                            strFindText = " = " + EscapeLikeValue(mInitialValue);
                        }

                        if (bParsed)
                        {
                            rows = data.Select($"Convert({mReturnFieldName}, 'System.String') " + strFindText );
                        }

                        if (rows != null && rows.Length != 0)
                        {
                            int iRow = mDataSet.Rows.IndexOf(rows[0]);
                            grdDisplay.CurrentCell = grdDisplay[0,iRow];
                            grdDisplay.FirstDisplayedScrollingRowIndex = iRow; // make that row visible
                        }
                        else
                        {
                            if (grdDisplay.RowCount > 0)
                            {
                                grdDisplay.CurrentCell = grdDisplay[0, mDataSet.Rows.Count - 1];
                            }
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every close, Cancel and the window's close box included, so position and filter
        /// choices are always kept.
        /// </summary>
        private void frmSearcher_FormClosing(object sender, FormClosingEventArgs e)
        {
            SaveToRegistry();
        }

        /// <summary>
        /// Each keystroke restarts the countdown, so the filter is rebuilt only after a one-second
        /// pause.
        /// </summary>
        private void edtFilter_TextChanged(object sender, EventArgs e)
        {
            mTimer.Interval = cTIMER_INTERVAL;
            mTimer.Start();
        }

        private void cmbFilterType_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetFilterState((FilterType)cmbFilterType.SelectedIndex);
        }

        private void cmbFindBy_SelectedValueChanged(object sender, EventArgs e)
        {
            if (cmbFindBy.SelectedIndex == 0)
            {
                SetFinderState(FindByType.ShowAll);
            }
            else
            {
                SetFinderState(FindByType.ShowColumm);
            }
            SetFilterState(mFilterState);
        }

        /// <summary>
        /// RowIndex is -1 for the column header, which must not select.
        /// </summary>
        private void grdDisplay_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                SelectValue();
            }
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Empty string rather than null, so a caller can tell Cancel from Select with no
            // current row.
            mReturnValue = string.Empty;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void cmdSelect_Click(object sender, EventArgs e)
        {
            SelectValue();
        }

        private void mTimer_Tick(object sender, EventArgs e)
        {
            TimeOut();
        }

        /// <summary>
        /// Reads the return column of the current row and trims trailing spaces, so a padded AB
        /// becomes AB. With no current row ReturnValue is null but the dialog still closes with OK.
        /// </summary>
        private void SelectValue()
        {
            Debug.Assert(!string.IsNullOrEmpty(mReturnFieldName), "Return Field is null");

            if (grdDisplay.CurrentRow != null)
            {
                Debug.Assert(grdDisplay.CurrentRow.Cells[mReturnFieldName].Value != null, "No such return field column");
                mReturnValue = grdDisplay.CurrentRow.Cells[mReturnFieldName].Value.ToString().TrimEnd();
            }
            else
            {
                mReturnValue = null;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void TimeOut()
        {
            SetFilterState(mFilterState);
        }

        private void grdDisplay_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            MessageBox.Show(grdDisplay.Columns[e.ColumnIndex].Name + ": " + e.Exception.Message);
        }

        private void frmSearcher_Load(object sender, EventArgs e)
        {
            PositionFromRegistry();
        }

        /// <summary>
        /// Marking Enter as handled keeps the grid from acting on the key itself, so the current
        /// row is the one returned.
        /// </summary>
        private void grdDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                grdDisplay.EndEdit();
                SelectValue();
                e.Handled = true;
            }
        }

        private void grdDisplay_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Relies on grid column order matching mSearcherFields, as set up in
            // SetDisplayColumns.
            SearcherField field = mSearcherFields[e.ColumnIndex];
            // this may throw a warning, but is the only way to do this, because of type conversions required
            e.Value = field.GetFormattedValue(e.Value);
            e.FormattingApplied = true;
        }

        /// <summary>
        /// Wraps *, %, [ and ] in brackets so they match literally in a Like pattern, and doubles
        /// single quotes so the value stays inside its quoted literal; O'Neil 50% becomes O''Neil
        /// 50[%].
        /// </summary>
        private string EscapeLikeValue(string strValue)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < strValue.Length; i++)
            {
                char c = strValue[i];
                if (c == '*' || c == '%' || c == '[' || c == ']')
                    sb.Append("[").Append(c).Append("]");
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
                
            return sb.ToString();
        }
    }
}
