/*
 * Hosts a screen for importing users through N49Login and for editing its login instructions in a
 * grid. The constructor fills the data-source list from the DataSource enum and finds the
 * WebConnectSettings whose source matches the connection name. It then builds N49Login from that
 * entry's database settings, defines the grid columns and loads the stored instructions. The
 * settings and login fields are shared by the handlers and stay null when no match is found.
 * Saving checks each row against RequiredFields and stores rows one by one; saving, or a removal
 * that login reports as done, reloads the grid from login.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using LorraTo.Authentication;
using LorraTo.Settings;
using Altezo_Connect_V2.Forms;

namespace Altezo_Connect_V2.Controls
{
    public partial class N49LoginUserControl : UserControl
    {
        /// <summary>
        /// Each member is one import source, and its Description text becomes the combo box entry.
        /// </summary>
        private enum DataSource
        {
            [Description("Import users from Excel spreadsheet")]
            Excel
        }

        /// <summary>
        /// These names must match the column Names added in the constructor, because they are used
        /// as column and cell keys for header colouring, validation and saving.
        /// </summary>
        private static readonly string[] RequiredFields = { "Type", "Table", "Login 1", "Email", "Password" };

        /// <summary>
        /// Created only when matching settings are found, so it stays null otherwise.
        /// </summary>
        private N49Login login;
        private WebConnectSettings settings;

        private DataSource SelectedDataSource
        {
            // Unboxes the selected ComboboxItem's Value, which the constructor always sets to a
            // DataSource member.
            get { return (DataSource)(dataSourceComboBox.SelectedItem as ComboboxItem).Value; }
        }

        public N49LoginUserControl(string connectionName)
        {
            InitializeComponent();

            foreach (DataSource source in Enum.GetValues(typeof(DataSource)))
            {
                var item = new ComboboxItem()
                {
                    Value = source,
                    Text = GetDescription(source)
                };
                dataSourceComboBox.Items.Add(item);
            }

            // Setting the index raises SelectedIndexChanged, so the items must already be in the
            // list for SelectedDataSource to read one.
            dataSourceComboBox.SelectedIndex = 0;

            // Takes the first server setting whose Source, passed through Helpers.GetValue, equals
            // connectionName, or null when none does.
            settings = WebConnectSettings.GetServerSettings(WebConnectSettings.OptionsLocation).Where(c => Helpers.GetValue(c.Source).Equals(connectionName)).FirstOrDefault();
            if (settings != null)
            {
                login = new N49Login(settings.DatabaseSettings);
            }
            else
            {
                MessageBox.Show($"Cannot find associated settings for Connection <{connectionName}>.",
                    "Settings not found",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }

            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Type" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Table" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Login 1" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Login 2" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Login 3" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Login 4" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Email" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Password" });
            n49LoginInstructionDataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "Connection String" });

            // Header visual styles must be off, or the colours set below on the required headers
            // are not drawn.
            n49LoginInstructionDataGridView.EnableHeadersVisualStyles = false;
            foreach (var field in RequiredFields)
            {
                n49LoginInstructionDataGridView.Columns[field].HeaderCell.Style.ForeColor = System.Drawing.Color.MediumVioletRed;
                n49LoginInstructionDataGridView.Columns[field].HeaderCell.Style.BackColor = System.Drawing.Color.LightGoldenrodYellow;
            }

            LoadN49LoginInstructions();

            n49LoginInstructionDataGridView.CellValidating += N49LoginInstructionDataGridView_CellValidating;
        }

        private void LoadN49LoginInstructions()
        {
            // Clears first so that a reload replaces rows instead of appending them; with no login
            // the grid stays empty.
            n49LoginInstructionDataGridView.Rows.Clear();
            if (login == null)
            {
                return;
            }

            foreach (var instruction in login.GetN49LoginInstructions())
            {
                // Rows.Add returns the new row's index, and that row is then filled cell by cell
                // by column name.
                int rowIndex = n49LoginInstructionDataGridView.Rows.Add();
                DataGridViewRow row = n49LoginInstructionDataGridView.Rows[rowIndex];

                row.Cells["Type"].Value = instruction.Type;
                row.Cells["Table"].Value = instruction.TableName;
                row.Cells["Login 1"].Value = instruction.Login1ColumnName;
                row.Cells["Login 2"].Value = instruction.Login2ColumnName;
                row.Cells["Login 3"].Value = instruction.Login3ColumnName;
                row.Cells["Login 4"].Value = instruction.Login4ColumnName;
                row.Cells["Email"].Value = instruction.EmailColumnName;
                row.Cells["Password"].Value = instruction.DefaultPasswordColumnName;
                row.Cells["Connection String"].Value = instruction.OptionalConnectionString;
            }
        }

        /// <summary>
        /// Shows a Mandatory error on an empty required cell and clears it once the cell is filled;
        /// e.Cancel is not set, so the edit is still committed. A cell holding only spaces passes
        /// here but is rejected on save by IsNullOrWhiteSpace.
        /// </summary>
        private void N49LoginInstructionDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (RequiredFields.Contains(n49LoginInstructionDataGridView.Columns[e.ColumnIndex].Name))
            {
                if (e.FormattedValue.ToString() == string.Empty)
                {
                    n49LoginInstructionDataGridView[e.ColumnIndex, e.RowIndex].ErrorText = "Mandatory";
                }
                else
                {
                    n49LoginInstructionDataGridView[e.ColumnIndex, e.RowIndex].ErrorText = string.Empty;
                }
            }
        }

        private bool SaveN49LoginInstructionDataGridView()
        {
            return false;
        }

        /// <summary>
        /// Reads the DescriptionAttribute on the enum member's field by reflection, so
        /// DataSource.Excel gives "Import users from Excel spreadsheet"; a member without the
        /// attribute gives null.
        /// </summary>
        private static string GetDescription(Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                System.Reflection.FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return null;
        }

        private void dataSourceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedItem = SelectedDataSource;
            if (selectedItem == DataSource.Excel)
            {
                // Only the Excel source shows the file path label, text box and Browse button.
                filePathLabel.Visible = filePathTextBox.Visible = filePathBrowseButton.Visible = true;
            }
        }

        private void filePathBrowseButton_Click(object sender, EventArgs e)
        {
            // The filter lists both .xls and .xlsx files under one entry.
            OpenFileDialog dialog = new OpenFileDialog()
            {
                Filter = "Excel Files|*.xls;*.xlsx;"
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                filePathTextBox.Text = dialog.FileName;
            }
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            var selectedItem = SelectedDataSource;

            if (selectedItem.Equals(DataSource.Excel))
            {
                try
                {
                    // Passes the typed path and the Clear all and add flag to login; any
                    // exception's message is shown instead of Done.
                    login.Import(filePathTextBox.Text, clearAllAndAddCheckBox.Checked);
                    MessageBox.Show("Done");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        private void resetPasswordLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Without settings there are no database settings to hand to the manager form.
            if (settings == null)
            {
                return;
            }
            var manager = new N49AuthenticationManagerForm(settings.DatabaseSettings);
            manager.ShowDialog();
        }

        private void addInstructionButton_Click(object sender, EventArgs e)
        {
            n49LoginInstructionDataGridView.Rows.Add();
        }

        private void removeInstructionButton_Click(object sender, EventArgs e)
        {
            // With no current cell no row is selected, so there is nothing to remove.
            if (n49LoginInstructionDataGridView.CurrentCell == null)
            {
                return;
            }

            int index = n49LoginInstructionDataGridView.CurrentCell.RowIndex;
            string type = n49LoginInstructionDataGridView.Rows[index].Cells["Type"].Value?.ToString() ?? string.Empty;

            // A row whose Type is Default is never removed and gets no prompt. The prompt shows a
            // 1-based row number, so index 2 appears as [3].
            if (!type.Equals("Default") && MessageBox.Show($"Are you sure you want to remove the selected instruction? [{index + 1}]", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The grid row is removed before login is asked; the grid is reloaded from login
                // only when RemoveN49LoginInstruction returns true for this Type.
                n49LoginInstructionDataGridView.Rows.RemoveAt(index);

                if(login != null && login.RemoveN49LoginInstruction(type))
                {
                    MessageBox.Show("Removed successfully.");
                    LoadN49LoginInstructions();
                }
            }
        }

        private void saveInstructionButton_Click(object sender, EventArgs e)
        {
            if (login == null)
            {
                return;
            }
            // Rows are checked and saved one at a time, so rows before one that fails a
            // required-field check have already been passed to SaveN49LoginInstructions when the
            // method returns.
            foreach (DataGridViewRow row in n49LoginInstructionDataGridView.Rows)
            {
                bool isEmpty = false;
                foreach (string field in RequiredFields)
                {
                    if (string.IsNullOrWhiteSpace(row.Cells[field].Value?.ToString()))
                    {
                        // The last row is the grid's new row while user row adding is on. Because
                        // Type is the first required field, a blank Type there marks the row empty
                        // and skips it instead of reporting an error.
                        if (row.Index == n49LoginInstructionDataGridView.Rows.Count - 1 && field.Equals("Type"))
                        {
                            isEmpty = true;
                            break;
                        }

                        MessageBox.Show($"[{field}] cannot be blank. Please correct it and try again. [{row.Index + 1}]");
                        return;
                    }
                }

                if (!isEmpty)
                {
                    // Login 2 to 4 and Connection String are optional and may be passed as null.
                    var instruction = new N49LoginInstruction
                    {
                        Type = row.Cells["Type"]?.Value?.ToString(),
                        TableName = row.Cells["Table"]?.Value?.ToString(),
                        Login1ColumnName = row.Cells["Login 1"]?.Value?.ToString(),
                        Login2ColumnName = row.Cells["Login 2"]?.Value?.ToString(),
                        Login3ColumnName = row.Cells["Login 3"]?.Value?.ToString(),
                        Login4ColumnName = row.Cells["Login 4"]?.Value?.ToString(),
                        EmailColumnName = row.Cells["Email"]?.Value?.ToString(),
                        DefaultPasswordColumnName = row.Cells["Password"]?.Value?.ToString(),
                        OptionalConnectionString = row.Cells["Connection String"]?.Value?.ToString()
                    };

                    login.SaveN49LoginInstructions(instruction);
                }
            }

            MessageBox.Show("Save successfully");
            // Reloads so that the grid shows what login now holds.
            LoadN49LoginInstructions();
        }
    }
}
