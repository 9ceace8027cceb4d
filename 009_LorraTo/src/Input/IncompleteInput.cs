/*
 * Holds raw request bytes with a Process that parses nothing, so none of its request fields are
 * filled.
 */
namespace LorraTo.Input
{
    class IncompleteInput : AltezoInput
    {
        public IncompleteInput(byte[] Data)
            : base(Data)
        {

        }

        public override void Process()
        {
            //do nothing.
        }
    }
}
