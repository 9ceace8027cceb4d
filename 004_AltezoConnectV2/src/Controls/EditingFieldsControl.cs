/*
 * Lets the user choose which views allow field editing and which fields each view has. SetSettings
 * loads the settings' list of views into the combo box. Picking a view binds its field list to the
 * grid. The + and - buttons add or remove views in that same list. The checkbox turns all the
 * editing controls on or off together. The host reads AllowEditing and UpdateableViews back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

using LorraTo.Settings;
using LorraTo.Security;
using LorraTo;

namespace Altezo_Connect_V2.Controls
{
    public partial class EditingFieldsControl : UserControl
    {
        /// <summary>
        /// Hidden keeps the designer from writing this list into InitializeComponent.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<UpdateableView> UpdateableViews { get; set; } = new List<UpdateableView>();

        /// <summary>
        /// Reads the checkbox directly, so it always matches what is on screen.
        /// </summary>
        public bool AllowEditing
        {
            get { return this.allowFieldEditingCheckBox.Checked; }
        }

        public EditingFieldsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// After a non-null settings object is passed in, UpdateableViews is the same list object
        /// as settings.UpdateableViews, so adding or removing views here changes the settings as
        /// well. When settings is null, the current list is loaded instead, which starts out empty.
        /// </summary>
        public void SetSettings(WebConnectSettings settings)
        {
            if (settings != null)
            {
                this.UpdateableViews = settings.UpdateableViews;

                // Setting Checked also raises CheckedChanged, which sets the same four Enabled
                // flags again.
                this.newEditViewButton.Enabled = this.deleteEditViewButton.Enabled = this.editViewComboBox.Enabled = this.editingFieldsGridView.Enabled = this.allowFieldEditingCheckBox.Checked = Convert.ToBoolean(settings.AllowEditing);
            }
            this.editViewComboBox.Items.AddRange(UpdateableViews.ToArray());

            if (this.editViewComboBox.Items.Count > 0)
            {
                // Raises SelectedIndexChanged, so the first view's fields appear in the grid at
                // once.
                this.editViewComboBox.SelectedIndex = 0;
            }
        }

        // Select View
        private void editViewComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This happens when the items are cleared or the selected item is removed, so the grid
            // is emptied rather than left showing a view that is gone.
            if (this.editViewComboBox.SelectedItem == null)
            {
                this.editingFieldsGridView.Enabled = false;

                this.editingFieldsGridView.DataSource = null;
                this.editingFieldsGridView.Rows.Clear();

                return;
            }

            // The grid stays read-only while editing is off, even when a view is selected.
            this.editingFieldsGridView.Enabled = this.allowFieldEditingCheckBox.Checked;

            this.editingFieldsGridView.AllowUserToAddRows = true;

            // The BindingList wraps the view's own Fields list rather than copying it, so edits in
            // the grid change the view directly.
            BindingList<ViewField> viewFieldsBindingList = new BindingList<ViewField>(((UpdateableView)this.editViewComboBox.SelectedItem).Fields);

            this.editingFieldsGridView.DataSource = viewFieldsBindingList;

            // hide empty row
            viewFieldsBindingList.AddingNew += ViewFields_AddingNew;
        }

        private void ViewFields_AddingNew(object sender, AddingNewEventArgs e)
        {
            var list = (BindingList<ViewField>)sender;
            // If the grid has as many rows as the list has items, the last list item is removed
            // before the new item is added.
            if (this.editingFieldsGridView.Rows.Count == list.Count)
            {
                list.RemoveAt(list.Count - 1);
            }
        }

        // Add New View
        private void newEditViewButton_Click(object sender, EventArgs e)
        {
            editViewComboBox.Visible = false;
            editViewTextBox.Visible = true;
        }

        // Remove View
        private void deleteEditViewButton_Click(object sender, EventArgs e)
        {
            // The item's ToString text is compared with each view's ViewID.GetValue() below, so
            // those two values must match for a removal to happen.
            var selectedViewID = this.editViewComboBox.SelectedItem?.ToString();
            if (String.IsNullOrEmpty(selectedViewID))
            {
                return;
            }

            var result = MessageBox.Show("Are you sure you want to remove [" + selectedViewID + "] view?", "Delete confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
            if (result == DialogResult.Yes && this.UpdateableViews.Any(c => c.ViewID.GetValue() == selectedViewID))
            {
                // The view is removed from both UpdateableViews and the combo box.
                this.UpdateableViews.RemoveAll(c => c.ViewID.GetValue() == selectedViewID);
                // Removes only the selected combo entry, even if RemoveAll above dropped several
                // views from the list.
                this.editViewComboBox.Items.RemoveAt(this.editViewComboBox.SelectedIndex);
            }
        }

        // Enter View
        private void editViewTextBox_Leave(object sender, EventArgs e)
        {
            UpdateableView newUpdateableView = null;
            var newTableValue = this.editViewTextBox.Text;

            // Empty text adds nothing and only swaps the combo box back into view.
            if (!String.IsNullOrEmpty(newTableValue))
            {
                foreach (UpdateableView uv in UpdateableViews)
                {
                    // The loop does not stop at a match, so each matching view shows a message and
                    // the last one found is the one selected.
                    if (newTableValue.Equals(uv.ToString()))
                    {
                        newUpdateableView = uv;
                        MessageBox.Show("View <" + newTableValue + "> already exists.");
                    }
                }

                if (newUpdateableView == null)
                {
                    newUpdateableView = new UpdateableView();

                    // The typed name is stored only in encrypted form, through Encryptor.Encrypt.
                    newUpdateableView.ViewID = Encryptor.Encrypt(newTableValue);

                    this.UpdateableViews.Add(newUpdateableView);

                    this.editViewComboBox.Items.Add(newUpdateableView);
                }

                // Selecting the view raises SelectedIndexChanged, which binds the grid to this
                // view's fields.
                this.editViewComboBox.SelectedItem = newUpdateableView;
            }

            this.editViewComboBox.Visible = true;
            this.editViewTextBox.Visible = false;

            this.editViewTextBox.Clear();
        }

        private void allowFieldEditingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The editViewTextBox is not in this chain, so it keeps whatever state it already had.
            this.newEditViewButton.Enabled = this.deleteEditViewButton.Enabled = this.editViewComboBox.Enabled = this.editingFieldsGridView.Enabled = this.allowFieldEditingCheckBox.Checked;
        }
    }
}
