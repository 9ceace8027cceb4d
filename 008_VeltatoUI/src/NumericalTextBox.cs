/*
 * A text box that accepts only digits, backspace and one decimal point; any other key press is
 * marked handled, so the base class never inserts it. Text is right-aligned. Typing a point into
 * an empty box first writes a leading zero.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace Veltato.UI
{
    public class NumericalTextBox : TextBox
    {
        public NumericalTextBox()
            : base()
        {
            TextAlign = HorizontalAlignment.Right;
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (ValidChar(e.KeyChar))
            {
                base.OnKeyPress(e);
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// char.IsNumber accepts any Unicode numeric character, not only 0-9. A '.' is accepted
        /// only while the text has no point yet. With empty text it first sets "0" and moves the
        /// caret after it, so the base handler then inserts the point and the box shows "0.".
        /// </summary>
        private bool ValidChar(char keyChar)
        {
            if (char.IsNumber(keyChar))
            {
                return true;
            }
            else if (keyChar.Equals(Convert.ToChar(Keys.Back)))
            {
                return true;
            }
            else if (keyChar.Equals('.'))
            {
                if (Text.Equals(string.Empty))
                {
                    // they pressed a decimal space with no values
                    // auto place a zero
                    Text = "0";
                    // IndexOf('0') is 0 here, so the caret lands at 1, just past the zero, where
                    // the point will be inserted.
                    this.SelectionStart = Text.IndexOf('0') + 1;
                    this.SelectionLength = 0;
                    return true;
                }
                else if (Text.Contains('.'))
                {
                    // there is already a decimal point within this number
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
                return false;
        }
    }
}
