/*
 * Lists messages in a details view, one row each with its type and title, and fills the read-only
 * box below with the selected message's text followed by one "key: value" line per parameter.
 * Enter or Esc closes the form with DialogResult.OK.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Veltato.Sage300.Core.Messages;

namespace Veltato.Sage300
{
    /// <summary>
    /// Shows a list of messages, one row each with its type and title; the selected message's
    /// whole text and parameters show below the list.
    /// </summary>
    public class MessageForm : Form
    {
        private readonly ListView messageList = new ListView();
        private readonly TextBox detailTextBox = new TextBox();
        private readonly Button closeButton = new Button();
        /// <summary>
        /// Kept for the selection handler: row i of the list is messages[i], because rows are added
        /// in list order and no sorting is set.
        /// </summary>
        private readonly List<N49Message> messages;

        public MessageForm(List<N49Message> messages)
        {
            this.messages = messages;

            messageList.Dock = DockStyle.Fill;
            messageList.View = View.Details;
            messageList.FullRowSelect = true;
            messageList.MultiSelect = false;
            messageList.Columns.Add("Type", 70);
            messageList.Columns.Add("Title", 420);
            foreach (var message in messages)
            {
                messageList.Items.Add(new ListViewItem(new string[] { message.Type.ToString(), message.Title }));
            }
            messageList.SelectedIndexChanged += MessageList_SelectedIndexChanged;

            detailTextBox.Dock = DockStyle.Bottom;
            detailTextBox.Height = 120;
            detailTextBox.Multiline = true;
            detailTextBox.ReadOnly = true;
            detailTextBox.ScrollBars = ScrollBars.Both;

            closeButton.Dock = DockStyle.Bottom;
            closeButton.Text = "&Close";
            closeButton.DialogResult = DialogResult.OK;

            // Docked controls are laid out from the last one added, so the button takes the very
            // bottom, the text box sits above it and the list fills the rest.
            Controls.Add(messageList);
            Controls.Add(detailTextBox);
            Controls.Add(closeButton);
            AcceptButton = closeButton;
            CancelButton = closeButton;
            ClientSize = new System.Drawing.Size(500, 340);
            StartPosition = FormStartPosition.CenterParent;
            Text = "Messages";

            if (messageList.Items.Count > 0)
            {
                messageList.Items[0].Selected = true;
            }
        }

        private void MessageList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The event also fires while the selection moves and no row is selected; returning
            // then keeps the previous detail text.
            if (messageList.SelectedIndices.Count == 0)
            {
                return;
            }
            N49Message message = messages[messageList.SelectedIndices[0]];
            // For a Message of "Post failed" with parameters {Batch: 12}, the box shows "Post
            // failed" and then a line "Batch: 12"; null parameters give the message alone.
            string detail = message.Message;
            if (message.Parameters != null)
            {
                foreach (var parameter in message.Parameters)
                {
                    detail += "\r\n" + parameter.Key + ": " + parameter.Value;
                }
            }
            detailTextBox.Text = detail;
        }
    }
}
