/*
 * Pairs a combo box's displayed Text, returned by ToString, with any value.
 */
namespace Altezo_Connect_V2.Controls
{
    public class ComboboxItem
    {
        public string Text { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
