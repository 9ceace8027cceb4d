/*
 * Moves records between XML and the views of an ASuperView, in both directions. In Serialize, each
 * element that has element children names a view: its name is the view id and its viewtype
 * attribute picks the path. Leaf elements set that view's fields. RecordExists chooses between the
 * create path (generate or create, then insert, optionally inside a transaction) and the update or
 * delete path. The keys and view type of every record touched are written to the Log document,
 * into the element that currentNode points at for the top-level record. Deserialize runs the other
 * way: it browses each view node's records by its keys or browse attribute and copies the field
 * values into a Results document. Session errors are moved into an ErrorManager and cleared after
 * each field and after each top-level record.
 */
using AccpacCOMAPI;
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Messages;
using Veltato.Sage300.Core.SuperViews;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace Veltato.Sage300.Serializer
{
    public partial class SuperViewSerializer
    {
        public delegate void DocumentCompleteHandler(object sender, XmlDocument docExported);

        /// <summary>
        /// Signature of OnRecordExists; the args carry the XML node whose record was found.
        /// </summary>
        public delegate void RecordExistsHandler(object sender, OnDocumentCompleteArgs e);

        public delegate void OnRecordCreatingHandler(object sender, OnRecordCreateEventArgs e);

        /// <summary>
        /// Shared by OnAfterInsert and OnAfterRead. keyValue is the KeyFieldName field of the
        /// view's current record, and the sender passed is the super view rather than the
        /// serializer.
        /// </summary>
        public delegate void AfterInsertHandler(object sender, object keyValue);

        public delegate void OnFetchingSubViewHandler(object sender, OnRecordCreateEventArgs e);

        public class OnDocumentCompleteArgs : EventArgs
        {
            private XmlNode eventNode;

            public OnDocumentCompleteArgs(XmlNode node)
            {
                eventNode = node;
            }

            public XmlNode GetEventNode()
            {
                return eventNode;
            }
        }

        /// <summary>
        /// Handed to the record-creating, record-created and fetching-sub-view events, so a handler
        /// gets the data source itself together with the XML node being worked on.
        /// </summary>
        public class OnRecordCreateEventArgs : EventArgs
        {
            public AccpacView View;
            public XmlNode SerializeXml;

            public OnRecordCreateEventArgs(AccpacView view, XmlNode xmlNode)
            {
                View = view;
                SerializeXml = xmlNode;
            }
        }

        /// <summary>
        /// Raised at the end of ExplicitSerialize for STANDARD views only, and only when
        /// KeyFieldName is set. It fires after inserts, updates and deletes alike.
        /// </summary>
        public event AfterInsertHandler OnAfterInsert;

        /// <summary>
        /// Raised once per record fetched by DeserializeNode, after that record's child elements
        /// are written, provided KeyFieldName is set.
        /// </summary>
        public event AfterInsertHandler OnAfterRead;

        public event DocumentCompleteHandler OnDocumentComplete;

        /// <summary>
        /// Raised when RecordExists finds the record, after its keys are logged and before any
        /// delete or update.
        /// </summary>
        public event RecordExistsHandler OnRecordExists;

        /// <summary>
        /// Raised just before RecordGenerate or RecordCreate on the create path; OnRecordCreated
        /// follows right after the call.
        /// </summary>
        public event OnRecordCreatingHandler OnRecordCreating;

        public event EventHandler<OnRecordCreateEventArgs> OnRecordCreated;

        /// <summary>
        /// Raised by DeserializeNode only for a view node whose parent is an element. The root node
        /// of a document does not trigger it, because its parent is the document.
        /// </summary>
        public event OnFetchingSubViewHandler OnFetchingSubView;

        /// <summary>
        /// Log document. Each top-level view id not already present gets one element here, which
        /// collects a viewtype attribute and copies of key records.
        /// </summary>
        private XmlDocument _log;

        private string mTableName;

        /// <summary>
        /// Relays every insert, change or removal in the Log document, once Serialize has attached
        /// its handlers.
        /// </summary>
        public event EventHandler OnLogChanged;

        /// <summary>
        /// Set from the super view's link whenever a BATCH node is handled. It is not reset, so
        /// later records handled by this instance use it for their transactions too.
        /// </summary>
        private AccpacDBLink batchDbLink;

        private ASuperView mView;

        public SuperViewSerializer(ASuperView view)
        {
            mView = view;
            _log = new XmlDocument();
        }

        public XmlDocument Log
        {
            get { return _log; }
            set { _log = value; }
        }

        /// <summary>
        /// When true, field-level failures in SerializeSingleNode are recorded and the next field
        /// is tried. When false, the first failure ends the whole top-level record, and
        /// Serialize(XmlNode) records it.
        /// </summary>
        public bool ContinueOnError { get; set; }

        private string mKeyFieldName;

        /// <summary>
        /// Name of a child element used to find an existing record when a node has neither browse
        /// nor keys. It also supplies the value passed to OnAfterInsert and OnAfterRead.
        /// </summary>
        public string KeyFieldName
        {
            get { return mKeyFieldName; }
            set { mKeyFieldName = value; }
        }

        public string TableName
        {
            get { return mTableName; }
        }

        /// <summary>
        /// Reads null when there is no super view; setting it without a view has no effect.
        /// </summary>
        public AccpacSession Session
        {
            get
            {
                if (mView != null)
                {
                    return mView.Session;
                }
                return null;
            }
            set
            {
                if (mView != null)
                {
                    mView.Session = value;
                }
            }
        }

        private bool mBrowseOrder = false;

        /// <summary>
        /// If this is true, the pre-browse and post-browse will be called.  This can cause data to be overwritten
        /// in cases that the record may not exist yet, but has not been created.
        /// </summary>
        public bool BrowseOrder
        {
            get { return mBrowseOrder; }
            set { this.mBrowseOrder = value; }
        }

        public ASuperView SuperView
        {
            get { return mView; }
        }

        public XmlDocument Deserialize(XmlNode deserializeXml, ErrorManager errorManager)
        {
            // The result is a fresh document with a declaration and a Results root; each fetched
            // record of the top view node becomes a child of Results.
            XmlDocument docResult = new XmlDocument();
            docResult.AppendChild(docResult.CreateXmlDeclaration("1.0", "UTF-8", string.Empty));
            XmlElement document = docResult.CreateElement("Results");
            docResult.AppendChild(document);

            // A document starts from its root element; any other node starts from its first child,
            // whatever that child's node type.
            XmlNode nodeSource = (deserializeXml as XmlDocument)?.DocumentElement ?? deserializeXml.FirstChild;
            DeserializeNode(nodeSource, document, docResult);
            return docResult;
        }

        public ErrorManager Serialize(string serializeText)
        {
            XmlDocument docSerialize = new XmlDocument();
            // Malformed text makes LoadXml throw out of this method, before any ErrorManager
            // exists to record it.
            docSerialize.LoadXml(serializeText);
            var mgr = new ErrorManager();
            // Cast to object so the document overload serializes each record under the root.
            this.Serialize((object)docSerialize, mgr);
            return mgr;
        }

        /// <summary>
        /// An XmlDocument passed here binds to this XmlNode overload, so the document node itself
        /// is handled as one record. Whole documents go through Serialize(string) or the object
        /// overload.
        /// </summary>
        public ErrorManager Serialize(XmlNode node)
        {
            var mgr = new ErrorManager();
            Serialize(node, mgr);
            return mgr;
        }

        public void Serialize(object oSerialize, ErrorManager mgr)
        {
            try
            {
                // Anything other than an XmlDocument fails this cast; the failure is recorded in
                // mgr, not thrown.
                XmlDocument docSerialize = (XmlDocument)oSerialize;
                // The root element, whether or not an XML declaration precedes it.
                XmlNode nodeSerialize = docSerialize.DocumentElement;
                // Each child of the root is a separate top-level record. A failure in one is
                // recorded by the XmlNode overload, and the loop continues with the next.
                foreach (XmlNode node in nodeSerialize.ChildNodes)
                {
                    Serialize(node, mgr);
                }
            }
            catch (Exception ex)
            {
                AddErrors(Session, ex, mgr);
            }
        }

        public void Serialize(XmlNode nodeHeader, ErrorManager mgr)
        {
            try
            {
                try
                {
                    string viewId = GetExplicitViewId(nodeHeader);
                    // A log element is created only once per view id, the first as the log's root and
                    // any other inside it. A second record for the same view keeps writing into
                    // whatever currentNode already points at.
                    if (this.Log.SelectSingleNode(viewId) == null && this.Log.SelectSingleNode("*/" + viewId) == null)
                    {
                        // From here on OnLogChanged relays the log document's node events.
                        this.Log.NodeChanged += Log_NodeChanged;
                        this.Log.NodeRemoved += Log_NodeChanged;
                        this.Log.NodeInserted += Log_NodeChanged;

                        XmlElement viewNode = Log.CreateElement(viewId);
                        // With no root yet, the new element becomes the log's root; later ones go
                        // under that root. Example: records A then B give <A><B/></A>, with
                        // currentNode left on B.
                        currentNode = (Log.DocumentElement ?? (XmlNode)Log).AppendChild(viewNode);
                    }

                    ExplicitSerialize(nodeHeader, mgr);
                    // Resets the batch flag for the next top-level record. This happens only after
                    // a successful pass; a failing record leaves the flag as its last step set it.
                    bIsFirstBatchHeaderDetail = true;
                }
                catch (SerializerException serializerEx)
                {
                    // The failing XML node is stored under the key "node" next to the session's
                    // errors.
                    var errorParams = new Dictionary<string, object>();
                    errorParams.Add("node", serializerEx.OriginatingNode);
                    mgr.AddError(serializerEx, mView.Session, errorParams);
                }
                catch (Exception ex)
                {
                    mgr.AddError(ex, mView.Session);
                }
            }
            finally
            {
                // This runs on success too, so any messages this record left on the view session
                // are recorded and then cleared before the next record.
                mgr.AddError(mView.Session);
                mView.Session.Errors.Clear();
            }
        }

        private void Log_NodeChanged(object sender, XmlNodeChangedEventArgs e)
        {
            OnLogChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Manual serialize method that uses the explicit behavior flags defined in the xml serialization grammar.
        /// </summary>
        /// <param name="nodeParent">Node to serialize</param>
        /// <param name="mgr">Error manager that collects the errors</param>
        private void ExplicitSerialize(XmlNode nodeParent, ErrorManager mgr)
        {
            // The element name picks the data source and the viewtype attribute picks the path;
            // missing or unknown types fall back to STANDARD.
            string viewId = GetExplicitViewId(nodeParent);
            DataSourceType dataSourceType = GetExplicitDataSourceType(nodeParent);
            AccpacView dataSource = mView.GetDataSource(viewId);

            if (dataSourceType == DataSourceType.BATCH)
            {
                this.batchDbLink = mView.DBLink;
            }

            WritePerformanceLog("Check Record Exists");
            // RecordExists clears the data source and may leave it positioned on the matching
            // record, so it must run before either path.
            bool recordExists = RecordExists(dataSource, nodeParent);
            WritePerformanceLog("Finished Record Exists");
            if (!recordExists)
            {
                if (dataSourceType == DataSourceType.BATCH)
                {
                    WritePerformanceLog("Begin RecordGenerate");
                    OnRecordCreating?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeParent));
                    // BATCH records are generated but never inserted here. Sub nodes are
                    // serialized after generation, and the keys logged are the ones the batch
                    // holds after they run.
                    dataSource.RecordGenerate(true);
                    OnRecordCreated?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeParent));
                    WritePerformanceLog("Record Generated");
                    SerializeSubNodes(nodeParent, dataSource, mgr);
                    RecordViewType(dataSourceType.ToString());
                    RecordKeys(dataSource);
                }
                else
                {
                    // A BIN view is positioned before the new record is generated, either on the
                    // line named by the insert-after attributes or on the last record.
                    if (dataSourceType.Equals(DataSourceType.BIN))
                    {
                        //Take each of the insert after field and attempt to retrieve the highest value and set the inserted field to that value.
                        XmlAttribute attrInsertValues = nodeParent.Attributes["insertaftervalues"];
                        XmlAttribute attrInsertFields = nodeParent.Attributes["insertafterfields"];
                        XmlAttribute attrOrder = nodeParent.Attributes["order"];
                        if ((attrInsertValues != null) && (attrInsertFields != null))
                        {
                            // Both lists are split on single spaces and paired by index, so
                            // neither a field name nor a value can contain a space. Example:
                            // insertafterfields="LINE" and insertaftervalues="20" browse
                            // LINE="20".
                            string[] values = attrInsertValues.InnerText.Split(' ');
                            string[] fields = attrInsertFields.InnerText.Split(' ');

                            int order = -1;

                            if (attrOrder != null)
                            {
                                // A non-numeric order attribute fails the whole record.
                                if (!int.TryParse(attrOrder.InnerText, out order))
                                {
                                    throw new Exception(string.Format("Unable to parse order attribute.  Value {0}.", attrOrder.InnerText));
                                }
                            }

                            if (values.Length != fields.Length)
                            {
                                throw new Exception("Insert values and insert fields have a different number of items.");
                            }

                            //set all the values
                            for (int i = 0; i < values.Length; i++)
                            {
                                string fieldName = fields[i];
                                string value = values[i];
                                WritePerformanceLog(string.Format("Setting {0} to {1}", fieldName, value));
                                string browseString = String.Format("{0}=\"{1}\"", fieldName, value);
                                dataSource.Browse(browseString, true);
                                WritePerformanceLog(string.Format("{0} Set", fieldName));
                            }
                            WritePerformanceLog("Begin Read");
                            // If the browsed line is found, the view stays on it; otherwise
                            // GoBottom moves to the last record. Without both insert-after
                            // attributes, GoBottom is the only positioning.
                            bool read = dataSource.Fetch();
                            WritePerformanceLog("Read finished");

                            if (!read)
                            {
                                WritePerformanceLog("Begin GoBottom");
                                dataSource.GoBottom();
                                WritePerformanceLog("GoBottomed");
                            }
                        }
                        else
                        {
                            WritePerformanceLog("Begin GoBottom");
                            dataSource.GoBottom();
                            WritePerformanceLog("GoBottom");
                        }
                    }

                    // if the header xml node has the batch property, then it must be a header or detail and we must
                    // generate a record with a call of the generate method.
                    if (BelongsToBatch(nodeParent))
                    {
                        // we must check that the view does not exist so that we do not run generate twice as
                        // each generate call generates a new transaction number
                        if (dataSourceType == DataSourceType.BIN)
                        {
                            // A generate happens when the flag is off or the view has no current
                            // record; with the flag on and a record present, the current record is
                            // reused. A batch member that is neither BIN nor STANDARD gets no
                            // generate or create call at all.
                            if (!bIsFirstBatchHeaderDetail || !dataSource.Exists)
                            {
                                WritePerformanceLog("Begin RecordGenerate");
                                OnRecordCreating?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeParent));
                                dataSource.RecordGenerate(false);
                                OnRecordCreated?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeParent));
                                WritePerformanceLog("RecordGenerated");
                            }
                        }
                        else if (dataSourceType == DataSourceType.STANDARD)
                        {
                            WritePerformanceLog("Begin RecordCreate");
                            OnRecordCreating?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeParent));
                            dataSource.RecordCreate(tagViewRecordCreateEnum.VIEW_RECORD_CREATE_DELAYKEY);
                            OnRecordCreated?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeParent));                          
                            WritePerformanceLog("Record Created");
                            // Turning the flag on here makes the save below pick Update when the
                            // view reports an existing record.
                            bIsFirstBatchHeaderDetail = true;
                        }
                    }
                    else
                    {
                        // Outside a batch, every view type, STANDARD included, starts its new
                        // record with RecordGenerate(false).
                        dataSource.RecordGenerate(false);
                    }

                    // RecordViewType and RecordKeys both write to the shared currentNode. Nested
                    // views therefore overwrite viewtype and add their own key records beside this
                    // one.
                    RecordViewType(dataSourceType.ToString());
                    // Fields and child views are set after the record is generated or created and
                    // before it is saved.
                    SerializeSubNodes(nodeParent, dataSource, mgr);

                    if (RequiresTransaction(nodeParent))
                    {
                        int errorCode = 0;
                        WritePerformanceLog("Begin TransactionBegin");
                        // Uses batchDbLink, set when a BATCH node was handled earlier by this
                        // instance, or else the view's own link.
                        AccpacDBLink transactionDbLink = batchDbLink ?? mView.DBLink;
                        // The insert and key logging run inside this transaction; any exception
                        // rolls the transaction back and is rethrown to the caller.
                        transactionDbLink.TransactionBegin(out errorCode);
                        WritePerformanceLog("Begin Insert");
                        try
                        {
                            dataSource.Insert();
                            RecordKeys(dataSource);
                        }
                        catch (Exception ex)
                        {
                            transactionDbLink.TransactionRollback(out errorCode);
                            throw ex;
                        }
                        WritePerformanceLog("Inserted");
                        WritePerformanceLog("Begin TransactionCommit");
                        transactionDbLink.TransactionCommit(out errorCode);
                        WritePerformanceLog("Commit transaction");
                    }
                    else
                    {
                        if (BelongsToBatch(nodeParent))
                        {
                            // Update runs only when the flag is on and the view has a current
                            // record; otherwise a new record is inserted. The flag is then
                            // cleared, so later batch members insert until something turns it on
                            // again.
                            if (dataSource.Exists && bIsFirstBatchHeaderDetail)
                            {
                                WritePerformanceLog("Begin Update");
                                dataSource.Update();
                                WritePerformanceLog("Updated");
                            }
                            else
                            {
                                WritePerformanceLog("Begin Insert");
                                dataSource.Insert();
                                WritePerformanceLog("Inserted");
                            }
                            RecordKeys(dataSource);
                            bIsFirstBatchHeaderDetail = false;
                        }
                        else
                        {
                            WritePerformanceLog("Begin Insert");
                            dataSource.Insert();
                            WritePerformanceLog("Inserted");
                            RecordKeys(dataSource);
                        }
                    }
                }
            }
            else
            {
                // Logging happens before the event and before any delete, so the log holds the
                // keys of the record as it was found.
                RecordViewType(dataSourceType.ToString());
                RecordKeys(dataSource);

                if (OnRecordExists != null)
                {
                    OnRecordExists(this,
                        new OnDocumentCompleteArgs(nodeParent));
                }

                // A delete skips both the fields and the child views of the located record.
                if (this.DeleteRecords(dataSource, nodeParent))
                {
                    //No need to serialize sub nodes……this data is about to be thrown away.
                }
                else
                {
                    SerializeSubNodes(nodeParent, dataSource, mgr);

                    {
                        // An insert attribute on the node of an existing record makes it Insert
                        // instead of Update, after its fields are set.
                        if (this.IsSpecialCaseInsert(dataSource, nodeParent))
                        {
                            dataSource.Insert();
                        }
                        else dataSource.Update();
                    }


                }
            }

            // This check follows every path above, deletes included; the key value is read from
            // the view after the save.
            if (dataSourceType.Equals(DataSourceType.STANDARD))
            {
                if (OnAfterInsert != null)
                {
                    if (!string.IsNullOrEmpty(this.KeyFieldName))
                    {
                        OnAfterInsert(this.mView, GetFieldValue(dataSource, this.KeyFieldName));
                    }
                }
            }
        }

        private bool DeleteRecords(AccpacView dataSource, XmlNode nodeTarget)
        {
            // The attribute's presence alone triggers the delete; its value is never read.
            if ((nodeTarget.Attributes != null) && (nodeTarget.Attributes["delete"] != null))
            {
                dataSource.Delete();
                return true;
            }
            return false;
        }

        /// <summary>
        /// An existing record is inserted rather than updated when its node has the insert attribute.
        /// </summary>
        private bool IsSpecialCaseInsert(AccpacView dataSource, XmlNode nodeTarget)
        {
            return (nodeTarget.Attributes != null) && (nodeTarget.Attributes["insert"] != null);
        }

        /// <summary>
        /// Serializes the child nodes of a view node: a child with element nodes is a view of its own,
        /// any other child is a field of the data source.
        /// </summary>
        private void SerializeSubNodes(XmlNode nodeParent, AccpacView dataSource, ErrorManager mgr)
        {
            // Only elements count, so text and comments between them are skipped. A child view
            // recurses into ExplicitSerialize with its own view id and type.
            foreach (XmlNode node in nodeParent.ChildNodes.OfType<XmlElement>())
            {
                if (node.ChildNodes.OfType<XmlElement>().Any())
                {
                    ExplicitSerialize(node, mgr);
                }
                else
                {
                    SerializeSingleNode(dataSource, node, mgr);
                }
            }
        }

        private bool RequiresTransaction(XmlNode nodeParent)
        {
            if (nodeParent.Attributes == null)
            {
                return false;
            }
            else
            {
                // The attribute's presence is enough; its value is not read.
                XmlAttribute attr = nodeParent.Attributes["requirestransaction"];
                return attr != null;
            }
        }

        /// <summary>
        /// Clears the data source, then looks for the node's record in one of three ways: a browse
        /// filter (browse attribute), key fields set from child elements (keys attribute), or the
        /// single KeyFieldName child. Returns false when none of these applies or nothing matches.
        /// </summary>
        private bool RecordExists(AccpacView dataSource, XmlNode nodeTarget)
        {
            // if there is no KeyFieldName specified OR the XmlNode does not have a KeyFieldName node, return false as
            // exploring records is not required
            bool read = false;  // by default, the record does not exist

            WritePerformanceLog("Begin record clear");
            dataSource.RecordClear();
            WritePerformanceLog("Record Cleared");

            if ((nodeTarget.Attributes != null) && (nodeTarget.Attributes["browse"] != null))
            {
                string browseString = string.Empty;
                if (nodeTarget.Attributes["keys"] != null)
                {
                    StringBuilder browse = new StringBuilder();
                    // With keys present, the browse attribute's value is ignored and the filter is
                    // built from the key children. Example: keys="A B" with <A>1
                    // </A><B>x&amp;y</B> gives A="1" AND B="x&y".
                    string[] keyFields = nodeTarget.Attributes["keys"].Value.ToString().Split(' ');
                    foreach (string key in keyFields)
                    {
                        if (nodeTarget.SelectSingleNode(key) == null)
                        {
                            throw new Exception(String.Format("Unable to find {0} node to create browse statement.", key));
                        }
                        browse.Append(key);
                        browse.Append("=\"");
                        browse.Append(HttpUtility.HtmlDecode(nodeTarget.SelectSingleNode(key).InnerXml.TrimEnd(null)));
                        browse.Append("\"");
                        browse.Append(" AND ");
                    }
                    // Drops the trailing " AND " (five characters) left after the last key.
                    browse.Remove(browse.Length-5,5);
                    browseString = browse.ToString();
                }
                else
                {
                    browseString = HttpUtility.HtmlDecode(nodeTarget.Attributes["browse"].InnerText);
                }

                XmlAttribute xOrder = nodeTarget.Attributes["order"];
                if (xOrder != null)
                {
                    int order = -1;
                    if (!int.TryParse(xOrder.InnerText, out order))
                    {
                        throw new Exception(String.Format("Unable to parse order attribute.  Value {0}.", xOrder.InnerText));
                    }
                    // On this path a bad order attribute throws a message that names the value.
                    dataSource.Order = order;
                }
                WritePerformanceLog(string.Format("Browsestring: {0}", browseString));
                WritePerformanceLog("Begin GoTop");
                // GoTop comes before Browse so the filter is applied from the first record.
                dataSource.GoTop();
                WritePerformanceLog("GoTopped");
                WritePerformanceLog("Begin browse");
                dataSource.Browse(browseString, true);
                WritePerformanceLog("Browsed");
                WritePerformanceLog("Begin Fetch");
                read = dataSource.Fetch();
                WritePerformanceLog("Fetched");
                if (!read)
                {
                    WritePerformanceLog("Begin Go Top");
                    dataSource.GoTop();
                    WritePerformanceLog("GoTopped");
                    WritePerformanceLog("Begin Browse");
                    dataSource.Browse(browseString, true);
                    WritePerformanceLog("Browsed");
                    WritePerformanceLog("Begin Fetch");
                    dataSource.Fetch();
                    WritePerformanceLog("Fetched");
                }
            }
            else
            {
                if ((nodeTarget.Attributes != null) && (nodeTarget.Attributes["order"] != null))
                {
                    // int.Parse throws a FormatException on a non-numeric order attribute here.
                    int order = int.Parse(nodeTarget.Attributes["order"].Value.ToString());
                    dataSource.Order = order;
                }

                if (nodeTarget.Attributes != null && (nodeTarget.Attributes["keys"] != null))
                {
                    string[] keyFields = nodeTarget.Attributes["keys"].Value.ToString().Split(' ');
                    foreach (string sKey in keyFields)
                    {
                        XmlNode key = nodeTarget.SelectSingleNode(sKey);
                        if (key == null)
                        {
                            throw new Exception(String.Format("Key field {0} does not exist.  Please check the Xml's key list", sKey));
                        }

                        // Key values are set untrimmed as strings, unlike the browse path, which
                        // trims and HTML-decodes them.
                        SetFieldValue(dataSource, sKey, nodeTarget.SelectSingleNode(sKey).InnerText);
                    }

                    // Read looks the record up by the key fields just set; the browse path uses
                    // Fetch instead.
                    read = dataSource.Read();
                }
                else if (!String.IsNullOrWhiteSpace(this.KeyFieldName) && nodeTarget.SelectSingleNode(this.KeyFieldName) != null)
                {
                    SetFieldValue(dataSource, this.KeyFieldName, nodeTarget.SelectSingleNode(this.KeyFieldName).InnerText);
                    WritePerformanceLog("Begin read");
                    read = dataSource.Read();
                    WritePerformanceLog("Finished Read");
                }
                else
                {
                    read = false;  // by default, the record does not exist
                }
            }
            if (!read)
            {
                // An unmatched record with a delete flag anywhere below it aborts, as there is no
                // parent to delete from.
                XmlNode hasDelete = nodeTarget.SelectSingleNode(".//*[@delete]");
                if (hasDelete != null)
                {
                    throw new Exception("Deletion terminated because parent was not found.");
                }
            }
            return read;
        }


        /// <summary>
        /// Record's the view type in the log
        /// </summary>
        /// <param name="viewType"></param>
        private void RecordViewType(string viewType)
        {
            // Set the view type on the current log node

            XmlAttribute attr = this.Log.CreateAttribute("viewtype");
            attr.Value = viewType;
            // SetNamedItem replaces any earlier viewtype, so the log node keeps only the last type
            // written by any view in the record.
            currentNode.Attributes.SetNamedItem(attr);
        }

        /// <summary>
        /// Records the key fields of the data source's current record in the log
        /// </summary>
        /// <param name="dataSource"></param>
        private void RecordKeys(AccpacView dataSource)
        {
            // Builds one element per call, named after the view and holding its key fields.
            // Example: key fields K1=7 and K2=3 give <VIEWID><K1>7</K1><K2>3</K2></VIEWID>.
            XmlElement record = this.Log.CreateElement(dataSource.ViewID);
            for (int i = 0; i < dataSource.Fields.Count; i++)
            {
                AccpacViewField field = dataSource.Fields.get_FieldByIndex(i);
                // Each field is tested for FLD_KEY through the super view, walking the fields by
                // index.
                if (mView.TestFieldAttributes(dataSource, field.Name, tagFieldAttributeEnum.FLD_KEY))
                {
                    XmlElement key = this.Log.CreateElement(field.Name);
                    // Invariant culture keeps numbers and dates in the same text form whatever the
                    // machine's culture is.
                    key.InnerText = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
                    record.AppendChild(key);
                }
            }
            AppendToLog(record);
        }

        private void SetFieldValue(AccpacView dataSource, string fieldName, object value)
        {
            dataSource.Fields.get_FieldByName(fieldName).Value = value;
        }

        private object GetFieldValue(AccpacView dataSource, string fieldName)
        {
            return dataSource.Fields.get_FieldByName(fieldName).Value;
        }

        /// <summary>
        /// Appends a cloned child node onto the current log node on the current document.
        /// </summary>
        /// <param name="child"></param>
        private void AppendToLog(XmlNode child)
        {
            // Before Serialize has created a log element, currentNode is null and the record is
            // dropped.
            if (currentNode != null)
            {
                System.Xml.XmlNode cloneNode = child.Clone();
                // ImportNode makes the copy belong to currentNode's document, which need not be
                // the document that created the record.
                System.Xml.XmlNode childNode = currentNode.OwnerDocument.ImportNode(cloneNode, true);
                currentNode.AppendChild(childNode);
            }
        }

        /// <summary>
        /// Manual serialization method, this version does not call the modified or added methods so that 
        /// unecessary processing is skipped and read only fields can be written to the ddm. 
        /// </summary>
        /// <param name="dataSource">AccpacView to write to</param>
        /// <param name="node">XmlNode to serialize</param>
        /// <returns></returns>
        private void SerializeSingleNode(AccpacView dataSource, XmlNode node, ErrorManager mgr)
        {
            try
            {
                // An element with no attributes just takes its text, trimmed at the end. Any
                // attribute sends it through the flag handling below, where the plain setter does
                // not trim.
                if (node.Attributes != null && node.Attributes.Count != 0)
                {
                    // check that the xml node does not have the ignore attribute
                    if (node.Attributes["Ignore"] == null)
                    {
                        object value = node.InnerText;
                        // check if 'DateTime' is in the attribute
                        if (node.Attributes["DateTime"] != null)
                        {
                            // not worried about the other nulls
                            if (value.ToString().Equals("0000-00-00 00:00:00"))
                            {
                                value = String.Empty;
                            }

                            if (value.ToString().Equals("NULL"))
                            {
                                value = String.Empty;
                            }

                            // handle DateTime better
                            if (!String.IsNullOrEmpty(value.ToString()))
                            {
                                // An empty DateTimeFormat attribute counts as no format.
                                string format = node.Attributes["DateTimeFormat"] != null ? node.Attributes["DateTimeFormat"].InnerText : String.Empty;
                                if (format != String.Empty)
                                {
                                    try
                                    {
                                        // With a format, the text must match it exactly in
                                        // invariant culture; on a mismatch, value stays the
                                        // original string.
                                        value = DateTime.ParseExact(value.ToString(),
                                            format,
                                            CultureInfo.InvariantCulture);
                                    }
                                    catch (Exception dateEx)
                                    {
                                        // The message is added before any throw, so it is kept
                                        // even when the record stops.
                                        mgr.Messages.Add(new N49Message(
                                            $"The date {value.ToString()} could not be formatted to {format}."));

                                        if (!ContinueOnError)
                                        {
                                            throw new SerializerException(node, dateEx);
                                        }
                                        else
                                        {
                                            var errorParams = GetErrorParams(node);

                                            // add in the session errors
                                            if (dataSource.Session.Errors.Count == 0)
                                            {
                                                mgr.AddError(dateEx, errorParams);
                                            }
                                            else
                                            {
                                                mgr.AddError(dataSource.Session, errorParams);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    DateTime date;
                                    // Without a format, parsing uses the current culture, and text
                                    // it cannot parse stays a string.
                                    if (DateTime.TryParse(value.ToString(), out date))
                                    {
                                        value = date;
                                    }
                                }
                            }

                            //Make sure we are setting dates in the date format...
                            if (value != null && value.GetType() == typeof(DateTime) && node.Name.Equals("VALUE"))
                            {
                                value = Sage300DateFormatter.DateTimeToAccpacDate((DateTime)value);
                            }
                        }

                        try
                        {
                            // check if a force attribute is in the field
                            if (node.Attributes["process"] != null)
                            {
                                // process sets the field and then runs Process on the view.
                                // PROCESSCMD is set without a check; any other field is set only
                                // when FLD_EDITABLE is on, and a non-editable one is skipped
                                // without an error.
                                if (node.Name.Equals("PROCESSCMD"))
                                {
                                    SetFieldValue(dataSource, node.Name, value.ToString().TrimEnd(null));
                                    dataSource.Process();
                                }
                                else if (mView.TestFieldAttributes(dataSource, node.Name, tagFieldAttributeEnum.FLD_EDITABLE))
                                {
                                    //Only SetField if not read only.
                                    SetFieldValue(dataSource, node.Name, value.ToString().TrimEnd(null));
                                    dataSource.Process();
                                }
                            }
                            else if (node.Attributes["force"] != null)
                            {
                                SetFieldValue(dataSource, node.Name, value);
                            }
                            else if (node.Attributes["insert"] != null)
                            {
                                // insert and read ignore the node's value and act on the whole
                                // view at that point in the field order. Fields above the node are
                                // already set; those below it are not.
                                dataSource.Insert();
                            }
                            else if (node.Attributes["read"] != null)
                            {
                                dataSource.Read();
                            }
                            else
                            {
                                SetFieldValue(dataSource, node.Name, value);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Without ContinueOnError the outer handler stops the record.
                            if (!ContinueOnError)
                            {
                                throw;
                            }
                            // Session errors are recorded and the field is left alone. When only
                            // the exception was recorded, the value is set once more, and a second
                            // failure lands in the outer handler.
                            if (!AddErrors(dataSource.Session, ex, mgr))
                            {
                                SetFieldValue(dataSource, node.Name, value);
                            }
                        }
                    }
                }
                else
                {
                    SetFieldValue(dataSource, node.Name, node.InnerText.TrimEnd(null));
                }


                // pre-emptive clears if memory becomes a problem
                mgr.AddError(dataSource.Session);
                dataSource.Session.Errors.Clear();
            }
            catch (Exception ex)
            {
                if (!ContinueOnError)
                {
                    // Wrapping keeps the failing node for the caller. A SerializerException thrown
                    // from the date branch is wrapped again with the same message.
                    throw new SerializerException(node, ex);
                }
                else
                {
                    var errorParams = GetErrorParams(node);

                    // add in the session errors
                    if (dataSource.Session.Errors.Count == 0)
                    {
                        mgr.AddError(ex, errorParams);
                    }
                    else
                    {
                        mgr.AddError(dataSource.Session, errorParams);
                    }
                }
            }
        }

        private void DeserializeChildNodes(XmlNode parentNode, XmlNode deserializedNode, AccpacView view, XmlDocument doc)
        {
            // Walks the template node's children: optional-field views and other views recurse,
            // and every other child becomes a field element on the current record.
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                //If the child node contains element nodes, treat it as its own view.
                if (node.ChildNodes.OfType<XmlElement>().Any())
                {
                    DataSourceType viewType = this.GetExplicitDataSourceType(node);
                    if (viewType == DataSourceType.OPTIONAL_FIELD)
                    {
                        this.DeserializeOptionalFieldNode(node, deserializedNode, doc);
                    }
                    else
                    {
                        DeserializeNode(node, deserializedNode, doc);
                    }
                }
                else
                {
                    //Make an entry for the parent node.
                    deserializedNode.AppendChild(DerserializeSingleNode(node, view, doc));
                }
            }
        }

        /// <summary>
        /// Deserializes a view node: each record of the view that the node's browse or keys attribute
        /// selects (all of them without either) is added to the parent as an element named after the view.
        /// </summary>
        /// <param name="nodeSource">View node to deserialize</param>
        /// <param name="deserializedParent">Node that receives the records</param>
        /// <param name="doc">Result document</param>
        private void DeserializeNode(XmlNode nodeSource, XmlNode deserializedParent, XmlDocument doc)
        {
            // The view is chosen by the template element's name, just as in serialization.
            AccpacView dataSource = mView.GetDataSource(GetExplicitViewId(nodeSource));
            if (nodeSource.ParentNode is XmlElement)
            {
                OnFetchingSubView?.Invoke(this, new OnRecordCreateEventArgs(dataSource, nodeSource));
            }

            string keys = string.Empty;
            string browse = string.Empty;
            int order = -1;
            TryGetStringAttribute(nodeSource, "keys", ref keys);
            TryGetStringAttribute(nodeSource, "browse", ref browse);
            // A present but non-numeric order attribute throws a SerializerException instead of
            // being skipped.
            if (TryGetIntAttribute(nodeSource, "order", ref order))
            {
                dataSource.Order = order;
            }

            // Keys take priority over browse, and with neither the filter is empty. Key values
            // come raw from the template's key children, while the browse attribute is
            // HTML-decoded.
            dataSource.Browse(GetBrowseString(nodeSource, keys, HttpUtility.HtmlDecode(browse)), true);
            // Each fetched record adds one element, so a view with no match adds nothing, and a
            // child view is browsed again under each parent record.
            while (dataSource.Fetch())
            {
                XmlElement record = doc.CreateElement(nodeSource.Name);
                deserializedParent.AppendChild(record);
                DeserializeChildNodes(nodeSource, record, dataSource, doc);
                if (OnAfterRead != null && !string.IsNullOrEmpty(this.KeyFieldName))
                {
                    OnAfterRead(this.mView, GetFieldValue(dataSource, this.KeyFieldName));
                }
            }
        }

        /// <summary>
        /// Makes an element named after the field node holding the field's value in the view's current record.
        /// </summary>
        private XmlNode DerserializeSingleNode(XmlNode node, AccpacView view, XmlDocument doc)
        {
            XmlElement element = doc.CreateElement(node.Name);
            // A null field value gives an empty element, because Convert.ToString returns an empty
            // string for null.
            element.InnerText = Convert.ToString(GetFieldValue(view, node.Name), CultureInfo.InvariantCulture).TrimEnd(null);
            return element;
        }

        /// <summary>
        /// Deserializes an optional field view: each child node names an optional field, and gets the
        /// VALUE of that optional field (empty when the record has none).
        /// </summary>
        private void DeserializeOptionalFieldNode(XmlNode node, XmlNode deserializedNode, XmlDocument doc)
        {
            AccpacView dataSource = mView.GetDataSource(GetExplicitViewId(node));
            XmlElement optionalFields = doc.CreateElement(node.Name);
            foreach (XmlNode field in node.ChildNodes.OfType<XmlElement>())
            {
                // The filter is replaced for each field, so each child gets at most one value,
                // taken from the first match.
                dataSource.Browse(string.Format("OPTFIELD = \"{0}\"", field.Name), true);
                XmlElement value = doc.CreateElement(field.Name);
                if (dataSource.Fetch())
                {
                    value.InnerText = Convert.ToString(GetFieldValue(dataSource, "VALUE"), CultureInfo.InvariantCulture).TrimEnd(null);
                }
                optionalFields.AppendChild(value);
            }
            deserializedNode.AppendChild(optionalFields);
        }

        /// <summary>
        /// Returns true when session errors were recorded and cleared, which also happens when ex
        /// is null. Returns false when only the exception was recorded, or nothing at all for an
        /// empty message.
        /// </summary>
        private bool AddErrors(AccpacSession session, Exception ex, ErrorManager mgr)
        {
            if (session.Errors.Count > 0 || ex == null)
            {
                mgr.AddError(session);
                session.Errors.Clear();
                return true;
            }
            else
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    mgr.AddError(ex);
                }
                return false;
            }

        }


        /// <summary>
        /// Retrieves an explicitly named view type for the purpose of serialization and deserialization.
        /// If no explicit view type is defined then we assume the view type from the node's name.
        /// </summary>
        /// <param name="node">Element node that is to be serialized or deserialized.</param>
        /// <returns></returns>
        private string GetExplicitViewId(XmlNode node)
        {
            // The name is taken as it is, prefix included; no attribute is consulted.
            return node.Name;
        }

        /// <summary>
        /// Retrieves an explicitly named data source type for the purpose of serialization and deserialization.
        /// If no explicit view type is defined then we assume to show all of the Data in the view for the node.
        /// </summary>
        /// <param name="node">Element node that is to be serialized or deserialized.</param>
        /// <returns>DataSourceType based upon every view node at a given level.</returns>
        private DataSourceType GetExplicitDataSourceType(XmlNode node)
        {
            if (node.Attributes == null)
            {
                return DataSourceType.STANDARD;
            }

            XmlAttribute viewType = node.Attributes["viewtype"];
            if (viewType == null)
            {
                return DataSourceType.STANDARD;
            }

            DataSourceType source;
            // Enum.TryParse is case-sensitive here, so viewtype="batch" falls back to STANDARD.
            if (Enum.TryParse(viewType.InnerText, out source))
            {
                return source;
            }

            return DataSourceType.STANDARD;
        }

        /// <summary>
        /// Helper method that determines if the node belongs to a batch transaction,
        /// it eliminates any potential wors cast o(n^2) lookups for alot of xml documents.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool BelongsToBatch(XmlNode node)
        {
            // Checks the node itself and then each ancestor; the document node, whose parent is
            // null, ends the walk. Example: a detail under a header under a BATCH node counts as a
            // batch member.
            if (node.ParentNode == null)
            {
                return false;
            }

            DataSourceType source = this.GetExplicitDataSourceType(node);
            if (source == DataSourceType.BATCH)
            {
                return true;
            }

            return this.BelongsToBatch(node.ParentNode);
        }


        /// <summary>
        /// Turned on after each top-level record and after a batch STANDARD create, and off after
        /// each batch save; it picks reuse-and-update over generate-and-insert.
        /// </summary>
        private bool bIsFirstBatchHeaderDetail; // variable used for header/detail batch transaction logic
        /// <summary>
        /// Log element of the current top-level view id; nested views write their viewtype and keys
        /// into it as well.
        /// </summary>
        private XmlNode currentNode;

        protected void WritePerformanceLog(string log, string filename = @"c:\veltato\serializerlog.txt")
        {
        }

        private Dictionary<string, object> GetErrorParams(XmlNode node)
        {
            var errorParams = new Dictionary<string, object>();
            errorParams.Add("node", node);
            return errorParams;
        }

        private bool TryGetStringAttribute(XmlNode node, string attributeName, ref string result)
        {
            // Leaves result untouched when the attribute is absent, so callers set their defaults
            // beforehand.
            if (node.Attributes[attributeName] != null)
            {
                result = node.Attributes[attributeName].InnerText;
                return true;
            }

            return false;
        }

        private bool TryGetIntAttribute(XmlNode node, string attributeName, ref int result)
        {
            if (node.Attributes[attributeName] != null)
            {
                // A missing attribute leaves the default, but a present non-numeric one throws
                // instead of returning false.
                if (!int.TryParse(node.Attributes[attributeName].InnerText, out result))
                {
                    throw new SerializerException(node,
                        new Exception(
                            $"Value in attribute {attributeName} is not a number. Value: {node.Attributes[attributeName].InnerText}"));
                }

                return true;
            }

            return false;
        }

        private string GetBrowseString(XmlNode node, string keys, string browse)
        {
            // Example: keys="ID TYPE" with <ID>5</ID><TYPE>A</TYPE> gives ID="5" and TYPE="A";
            // with no keys, the browse text is returned unchanged.
            string result = "";
            if (String.IsNullOrWhiteSpace(keys))
            {
                result = browse;
            }
            else
            {
                string[] keyFields = keys.Split(' ');
                foreach (string sKey in keyFields)
                {
                    // The separator is added only once result has text, so the first key gets
                    // none.
                    if (!String.IsNullOrWhiteSpace(result))
                    {
                        result += " and ";
                    }
                    XmlNode key = node.SelectSingleNode(sKey);
                    if (key == null)
                    {
                        throw new SerializerException(node,
                            string.Format("Unable to find key field {0} node to be used for browsing.", sKey));
                    }

                    string value = key.InnerText;
                    result += sKey;
                    result += "=";
                    result += "\"";
                    result += value;
                    result += "\"";
                }
            }

            return result;
        }
    }
}
