/*
 * Chooses the concrete input class for a request by reading the input type from its XML. It then
 * builds a new input from the same raw bytes, so the returned object still needs its own Process
 * call. A separate method wraps bytes in an input that is never parsed.
 */
using System;
using System.Xml;
using System.Security.Cryptography;

namespace LorraTo.Input
{
    public class InputFactory
    {
        const string cINPUTTYPE = "INPUTTYPE";
        const string cROOT = "XML";


        /// <summary>
        /// Only Command and Query are handled; any other number, defined or not, throws
        /// ArgumentException.
        /// </summary>
        public static AltezoInput GetInput(AltezoInput input)
        {
            InputType iType = GetInputType(input.GetDocument());
            switch (iType)
            {
                case InputType.Command:
                    return new AltezoCommand(input.Data);
                case InputType.Query:
                    return new AltezoQuery(input.Data);
                default:
                    throw new ArgumentException("Unable to handle input type " + iType.ToString());
            }
        }

        public static AltezoInput GetIncompleteInput(byte[] Data)
        {
            return new IncompleteInput(Data);
        }

        static InputType GetInputType(XmlDocument doc)
        {
            InputType iType;
            XmlNode n = doc.GetElementsByTagName(cROOT)[0];
            XmlNode node = n.SelectSingleNode(cINPUTTYPE);
            // A request without an input-type element is treated as a Query.
            if (node == null)
            {
                iType = InputType.Query;
            }
            else
            {
                // Non-numeric text throws FormatException before any cast happens.
                int iInputType = Convert.ToInt32(node.InnerText);
                iType = (InputType)(iInputType);
            }
            return iType;
        }
    }
}
