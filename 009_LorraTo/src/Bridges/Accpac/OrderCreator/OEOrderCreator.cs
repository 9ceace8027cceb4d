using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AccpacCOMAPI;
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Serializer;
using LorraTo.Bridges.Accpac;
using LorraTo.Helpers;
using LorraTo.Settings.Accpac;

namespace LorraTo.Bridges.Accpac.OrderCreator
{
    /// <summary>
    /// Bridge to use serializer from serializer library
    /// </summary>
    internal class OEOrderCreator : AccpacViewBridge
    {
        protected const string ParameterKey = "REQUEST";
        private const string OrderTransform = "OEOrder";
        private const string WebOrder = "Web Order";
        private const string CalculateTaxCommand = "1";

        private Veltato.Sage300.Core.SuperViews.ConcreteSuperView customersSuperView;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opts"></param>
        /// <param name="input"></param>
        public OEOrderCreator(LorraTo.Settings.WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        public override XmlDocument GetOutput()
        {
            if (Input.Parameters.ContainsKey(ParameterKey) == false)
            {
                throw new Exception("REQUEST not present in Xml.");
            }
            XmlDocument orderXml = TransformHelpers.TransformXml(Input.Parameters[ParameterKey], OrderTransform);
            AddDetailComments(orderXml);
            XmlNode nodeHeader = orderXml.DocumentElement;

            // The order's customer must exist
            customersSuperView = GetSuperview("AR0024");
            AccpacView customers = customersSuperView.GetDataSource("AR0024");
            string customer = nodeHeader.SelectSingleNode("CUSTOMER") == null ? string.Empty : nodeHeader.SelectSingleNode("CUSTOMER").InnerText;
            customers.Fields.get_FieldByName("IDCUST").Value = customer;
            if (!customers.Read())
            {
                throw new Exception(string.Format("Customer {0} does not exist.", customer));
            }

            // Apply the order settings of the connection
            ErrorManager errorManager = new ErrorManager();
            SetField(nodeHeader, "ORDSOURCE", AccpacOptions.OrderSource.ToString());
            if (AccpacOptions.OrderOnHold) SetField(nodeHeader, "ONHOLD", "1");
            if (AccpacOptions.InsertWebOrderDesc) SetField(nodeHeader, "DESCR", WebOrder);
            if (AccpacOptions.InsertWebOrderRef) SetField(nodeHeader, "REFERENCE", WebOrder);
            if (!AccpacOptions.OverwriteLineItemDesc)
            {
                foreach (XmlNode description in nodeHeader.SelectNodes("OE0500/DESCR")) description.ParentNode.RemoveChild(description);
            }
            if (!AccpacOptions.InsertZeroValueMiscCharges)
            {
                foreach (XmlNode charge in nodeHeader.SelectNodes("OE0500[normalize-space(MISCCHARGE) != '' and not(EXTPRICE != 0)]")) nodeHeader.RemoveChild(charge);
            }
            if (AccpacOptions.PaymentsEnabled)
            {
                IPaymentInserter paymentInserter = new CardPaymentInserter();
                if (!paymentInserter.InsertOrderAuthorization(nodeHeader, AccpacOptions))
                {
                    errorManager.AddMessage(string.Format("{0}: no payment authorization was added to the order.", paymentInserter.Name));
                }
            }
            // Taxes are calculated once the lines are in
            if (AccpacOptions.CalculateTax)
            {
                XmlElement calculateTax = orderXml.CreateElement("PROCESSCMD");
                calculateTax.SetAttribute("process", "1");
                calculateTax.InnerText = CalculateTaxCommand;
                nodeHeader.AppendChild(calculateTax);
            }

            // The order goes in through the order super view
            SuperViewSerializer serializer = new SuperViewSerializer(new Veltato.Sage300.Core.SuperViews.ConcreteSuperView(AccpacOptions.Session, nodeHeader.Name, DBLink));
            serializer.Serialize(nodeHeader, errorManager);

            // An order that was not written has no number
            string orderNumber = string.Empty, invoiceNumber = string.Empty;
            if (errorManager.Messages.Any(m => m.Type == N49Message.MessageType.Error) == false)
            {
                AccpacView header = serializer.SuperView.GetDataSource(nodeHeader.Name);
                orderNumber = header.Fields.get_FieldByName("ORDERNO").Value as string;
                invoiceNumber = header.Fields.get_FieldByName("INVNUMBER").Value as string;
            }
            return GetResponse(errorManager, orderNumber, invoiceNumber);
        }

        /// <summary>
        /// Sets a field of the header node, adding the node when the request has none
        /// </summary>
        private void SetField(XmlNode nodeHeader, string name, string value)
        {
            XmlNode field = nodeHeader.SelectSingleNode(name) ?? nodeHeader.AppendChild(nodeHeader.OwnerDocument.CreateElement(name));
            field.InnerText = value;
        }

        /// <summary>
        /// reformats comments that are embedded to the detail node in the xml file
        /// </summary>
        /// <param name="transformedXml"></param>
        /// <remarks>
        /// Sage 300 OE0500 is used to give comments for individual lines of an order.
        /// It has a viewtype naming conflict with the expected Xml in this bridge.
        /// This logic uses the OE0500 comment, looks for a parent node, and constructes its own 
        /// structure to be written to the xml
        /// </remarks>
        private void AddDetailComments(XmlDocument transformedXml)
        {
            // The search spans the whole document, so every order detail's OE0500 comment is
            // rewritten.
            XmlNodeList comments = transformedXml.SelectNodes("//OE0500/COMMENT");
            if (comments != null && comments.Count > 0)
            {
                //break the comment up into 80 character chunks at using space delimiters
                for (int commentNode = 0; commentNode < comments.Count; commentNode++)
                {
                    XmlNode comment = comments[commentNode];

                    List<string> commentLines = GetCommentLinesFromString(comment.InnerText);
                    AddDetailComment(transformedXml, comment.ParentNode, commentLines);
                    // The original COMMENT is removed once its replacement nodes are added, so the
                    // comment is not sent twice.
                    comment.ParentNode.RemoveChild(comment);
                }
            }
        }

        /// <summary>
        /// Converts the parent xml node to the correct set of xml nodes, replacing the existing OE0500 nodes
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="parentNode"></param>
        /// <param name="commentLines"></param>
        private void AddDetailComment(XmlDocument xmlDoc, XmlNode parentNode, List<string> commentLines)
        {
            // An empty comment adds no COMMINST flag, so the line is left without comment data.
            if (commentLines.Count == 0) return;
            // Append additional Detail View infomation tag
            XmlElement commInst = xmlDoc.CreateElement("COMMINST");
            // COMMINST of 1 marks the detail as having comment lines attached.
            commInst.InnerText = "1";
            parentNode.AppendChild(commInst);


            // Append each line of detail line comments instead of the single OE0500 line
            for (int lineNum = 0; lineNum < commentLines.Count; lineNum++)
            {
                XmlElement detailLineComment = xmlDoc.CreateElement("OE0180");
                detailLineComment.SetAttribute("viewtype", "Detail");

                // Attach Comment view type number = 1
                XmlElement commInType = xmlDoc.CreateElement("COINTYPE");
                commInType.InnerText = "1";
                detailLineComment.AppendChild(commInType);

                // Attach Text
                XmlElement commText = xmlDoc.CreateElement("COIN");
                commText.InnerText = commentLines[lineNum];
                detailLineComment.AppendChild(commText);

                parentNode.AppendChild(detailLineComment);
            }

        }

        /// <summary>
        /// Breakup a comment into lines with 80 characters each.
        /// </summary>
        /// <param name="Comment"></param>
        /// <remarks>
        /// The OE0500.COMMENT inner wont let us add more than 80 chars at a time.
        /// This logic is to allow for comments larger than that to be added to the order.
        /// Some edge cases with invalid comments will occur, if \ is on the 80'th character, or above;
        /// Otherwise comment lines should be clean
        /// </remarks>
        /// <returns></returns>
        private List<string> GetCommentLinesFromString(string Comment)
        {
            List<string> Lines = new List<string>();
            // Line indexes and word indexes, for chunkging the string
            int lineStart = 0, wordBreak = -1;

            // Go through each character of the comment
            // Creating 80 character line strings out of the Comment
            for (int i = 0; i < Comment.Length; i++)
            {
                var c = Comment[i];

                // Breaks at 80 characters (index 79 from the line start), at a newline, at a
                // backslash, or at the last character.
                if (i - lineStart == 79 || c == '\n' || c == '\\' || i == Comment.Length - 1)
                {
                    // a backslash only breaks the line when it is followed by 'n'
                    if (c == '\\' && i != Comment.Length - 1 && Comment[i + 1] != 'n')
                        continue;

                    // With no space since the line start, the line is cut at the current
                    // character. For "ab cd" with a break at 'd', the line ends after the space at
                    // index 3, so "ab " is taken and "cd" begins the next line.
                    if (wordBreak == -1 || c == '\n' || i == Comment.Length - 1) // no word break found, new line or end of comment
                        wordBreak = i + 1;
                    // else break at the last word break

                    Lines.Add(Comment.Substring(lineStart, wordBreak - lineStart));
                    // After a word break the next line starts mid-line, so the 79 count restarts
                    // from the text left over.
                    lineStart = wordBreak;
                    wordBreak = -1;
                }

                // A space is recorded after the line check, so a space on the breaking character
                // itself is not used for that break.
                if (c == ' ')
                    wordBreak = i + 1;
            }

            return Lines;
        }

        /// <summary>
        /// Returns an Xml Document containing the order number
        /// </summary>
        /// <param name="errorManager"></param>
        /// <param name="orderNumber"></param>
        /// <returns></returns>
        protected XmlDocument GetResponse(ErrorManager errorManager, string orderNumber, string invoiceNumber)
        {
            string warnings = string.Empty;
            // Every message, including errors, is joined into the warnings text.
            if (errorManager.Messages.Count > 0)
            {
                // Join all messages into a string
                warnings = string.Join("\n ", errorManager.Messages.Select(x => x.Message).ToArray());
            }

            // Creat a new Xml doc
            XmlDocument orderResults = new XmlDocument();
            // check for the ordernumber
            if (!String.IsNullOrWhiteSpace(orderNumber))
            {
                // Create a tree
                XmlElement xml = orderResults.CreateElement("XML");

                // Create a node that contains "Order Number"
                XmlElement ordernumberNode = orderResults.CreateElement("OrderNumber");
                // Assign the OrderNumber to its value
                ordernumberNode.InnerText = orderNumber;
                // Append it before the end of the tree
                xml.AppendChild(ordernumberNode);

                // The invoice number is optional and added only after the order number.
                if (!String.IsNullOrWhiteSpace(invoiceNumber))
                {
                    // Create a node that contains "Invoice Number"
                    XmlElement invoiceNumberNode = orderResults.CreateElement("InvoiceNumber");
                    // Assign the InvoiceNumber to its value
                    invoiceNumberNode.InnerText = invoiceNumber;
                    // Append it before the end of the tree
                    xml.AppendChild(invoiceNumberNode);
                }

                // Create a node that contains "Warnings"
                if (!String.IsNullOrWhiteSpace(warnings))
                {
                    XmlNode warningNode = orderResults.CreateElement("Warnings");
                    // Assign the warning string from the error manager to Warnings
                    warningNode.InnerText = warnings;
                    // appends it to the tree
                    xml.AppendChild(warningNode);
                }

                // Appends the tree to the recently created Xml node "orderResults"
                orderResults.AppendChild(xml);
            }
            else
            {
                // No Ordernumber means error
                // Throw the error
                throw new Exception(warnings);
            }

            return orderResults;
        }

        /// <summary>
        /// Sets a superview connection to pass on accpac
        /// </summary>
        /// <param name="viewid"></param>
        /// <returns></returns>
        protected Veltato.Sage300.Core.SuperViews.ConcreteSuperView GetSuperview(string viewid)
        {
            if (!LoadDBLink())
            {
                throw new Exception("Unable to create dbLink.");
            }
            // Unlike the superview in the serializer bridges, this one is returned without InUse
            // tracking.
            return new Veltato.Sage300.Core.SuperViews.ConcreteSuperView(AccpacOptions.Session, viewid, DBLink);
        }
    }
}
