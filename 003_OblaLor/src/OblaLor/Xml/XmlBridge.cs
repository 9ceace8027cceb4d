using System;
using System.Xml;
using System.IO;
using OblaLor.ErrorHandler;


namespace OblaLor.Xml
{
    /// <summary>
    /// Wraps one XML file, which is loaded on construction. Changes stay in memory until Save.
    /// Dirty reports unsaved changes observed through document events.
    /// </summary>
    public class XmlBridge : Entity
    {
        #region private fields

        private string mstrXmlFileName;
        private XmlDocument mDoc;
        private XmlNode mRoot;
        bool  bDirty;

        #endregion


        #region public property

        public bool Dirty
        {
            get { return bDirty; }
        }

        #endregion

        #region public method
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="strXmlFileName">Xml file name</param>
        public XmlBridge(string strXmlFileName)
        {
            // A missing file shows the error form and ends the process with exit code -1.
            FileInfo fInfo = new FileInfo(strXmlFileName);
            if(!fInfo.Exists) 
            {
                 ErrorManager theEM = new ErrorManager();
                 theEM.AddError(new Exception(strXmlFileName + "can not find"));    
                 theEM.ShowForm(true);
                 System.Environment.Exit(-1);
            }
            mstrXmlFileName = strXmlFileName;
            LoadXml();

        }	// Constructor

        /// <summary>
        /// Get the specified node by tag name
        /// </summary>
        /// <param name="strNodeName">the tag name</param>
        /// <returns>XmlNode</returns>
        public XmlNode GetXmlNode(string strNodeName)
        {
			// The name is appended to descendant:: as XPath, so the first match anywhere under the
			// root is used. Returns null when nothing matches.
			return mRoot.SelectSingleNode("descendant::" + strNodeName);
        }

        /// <summary>
        /// Get Node value
        /// </summary>
        /// <param name="strNodeName">node tag name</param>
        /// <returns>Node value(inner text)</returns>
        public string GetNodeValue(string strNodeName)
        {
            // Any failure, including a missing node, is reported and gives the empty string. A
            // missing node and an empty one look the same to the caller.
            try
            {
                XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strNodeName);
                return currentNode.InnerText;
            } catch(Exception ex)
            {
                XmlBridge.HandleErrors(ex);
                return string.Empty;
            }
        } //GetNodeValue

        /// <summary>
        /// Get the specified node value with the specified parent node
        /// </summary>
        /// <param name="strParentName">Parent node name</param>
        /// <param name="iChildNum">Child Number(start 0)</param>
        public string GetNodeValue(string strParentName, int iChildNum)
        {
            // A missing parent or an out-of-range child index throws.
            XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strParentName);
			return currentNode.ChildNodes[iChildNum].InnerText;
        } //GetNodeValue

        /// <summary>
        /// Get all children names of the specified parent node
        /// </summary>
        /// <param name="strParentNode">Parent node name</param>
        public string[] GetChildren(string strParentNode)
        {
            // Returns null, not an empty array, when the parent has no children. A missing parent
            // throws.
            XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strParentNode);
            string[] strNodeNames = null;
            if(currentNode.HasChildNodes)
            {
                strNodeNames = new string[currentNode.ChildNodes.Count];
                int i=0;
                foreach(XmlNode node in currentNode.ChildNodes)
                {
                    // ChildNodes includes text nodes, so a parent holding only text gives
                    // {"#text"}.
                    strNodeNames[i++] = node.Name;
                }
            }
            return strNodeNames;
        } //GetChildren

        /// <summary>
        /// Set the specified node value
        /// </summary>
        /// <param name="strNodeName">The node tag name</param>
        /// <param name="strValue">node value</param>
        public void SetNodeValue(string strNodeName, string strValue)
        {
            XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strNodeName);
            string strNodeValue = currentNode.InnerText;
            // Writing only on a change keeps an identical value from firing the events that set
            // Dirty.
            if(!strNodeValue.Equals(strValue))
            {
                currentNode.InnerText = strValue;
            }

        } //SetNodeValue

        /// <summary>
        /// Set node value with specifed parent name
        /// </summary>
        /// <param name="strParentName">The parent name</param>
        /// <param name="strNodeName">The node name</param>
        /// <param name="strValue">Node value</param>
        public void SetNodeValue(string strParentName, string strNodeName, string strValue)
        {
            // A missing child is created under the first matching parent. If the parent is missing
            // too, InsertNode throws.
            XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strParentName + "/" + strNodeName);
            if(currentNode == null)
            {
                InsertNode(strParentName, strNodeName, strValue);
                return;
            }
            string strNodeValue = currentNode.InnerText;
            if(!strNodeValue.Equals(strValue))
            {
                currentNode.InnerText = strValue;
            }
        } //SetNodeValue

        /// <summary>
        /// Set node value with specified parent name and child number
        /// </summary>
        public void SetNodeValue(string strParentName, int iChildNum, string strValue)
        {
            // Unlike the other overloads, a missing parent is silently ignored.
            XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strParentName);
            if(currentNode == null)
            {
                return;
            }
            string strNodeValue = currentNode.ChildNodes[iChildNum].InnerText;
            if(!strNodeValue.Equals(strValue))
            {
                currentNode.ChildNodes[iChildNum].InnerText = strValue;
            }
        } //SetNodeValue

        /// <summary>
        /// Set all children values
        /// </summary>
        /// <param name="strParentNode">parent node name</param>
        /// <param name="strValues">array of child values</param>
        public void SetChildrenValue(string strParentNode, string[] strValues)
        {
            XmlNode currentNode = mRoot.SelectSingleNode("descendant::" + strParentNode);
            // Nothing changes unless the parent has at least as many children as values. With 3
            // children and 2 values, the first two are set and the third is kept. With 2 children
            // and 3 values, nothing is set.
            if(!currentNode.HasChildNodes || currentNode.ChildNodes.Count < strValues.Length)
            {
                return;
            }
            int i=0;
            foreach(XmlNode node in currentNode.ChildNodes)
            {
                if(i >= strValues.Length)
                {
                    break;
                }
                string strNodeValue = node.InnerText;
                if(!strNodeValue.Equals(strValues[i]))
                {
                    node.InnerText = strValues[i];
                }
                i++;
            }
                        
        }	// SetChildrenValue

        /// <summary>
        /// Insert a new node
        /// </summary>
        /// <param name="strParentNode">parent node name</param>
        /// <param name="strNewNodeName">new node name</param>
        /// <param name="strNewNodeValue">new node value</param>
        public void InsertNode(string strParentNode, string strNewNodeName, string strNewNodeValue)
        {
            XmlNode parentNode = mRoot.SelectSingleNode("descendant::" + strParentNode);
            // The element is appended as the last child, even if one with that name exists. The
            // insertion sets Dirty.
            XmlNode newNode = mDoc.CreateElement(strNewNodeName);
            newNode.InnerText = strNewNodeValue;
            parentNode.AppendChild(newNode);
        } // InsertNode

        /// <summary>
        /// Save changes
        /// </summary>
        /// <returns>true if successfully saved, otherwise false</returns>
        public bool Save()
        {   
            // Dirty is cleared only after a successful save. On failure it stays set and false is
            // returned.
            try{
                mDoc.Save(mstrXmlFileName);
                bDirty = false;
                return true;
            } catch(Exception ex)
            {
                XmlBridge.HandleErrors(ex);
                return false;
            }
        } //Save

        /// <summary>
        /// Reads with the same settings as LoadXml but attaches no dirty tracking.
        /// </summary>
        public static XmlDocument LoadInitXml(string initFile)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            XmlDocument doc = new XmlDocument();
            XmlReader reader = XmlReader.Create(initFile, settings);
            doc.Load(reader);
            reader.Close();
            return doc;
        }
        #endregion
        #region private method
        /// <summary>
        /// Load Xml file and check if it's well-formed
        /// </summary>
        private void LoadXml()
        {
            // Comments and insignificant whitespace are dropped on load, so Save writes the file
            // without them.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            mDoc = new XmlDocument();
            XmlReader reader = XmlReader.Create(mstrXmlFileName, settings);
            mDoc.Load(reader);
            reader.Close();
            // The handlers are attached only after Load, so reading the file never marks the
            // document dirty.
            bDirty = false;
            // Set the root element
            mRoot = mDoc.DocumentElement;

            //Register NodeChanged and NodeInserted event handlers
            mDoc.NodeChanged += new XmlNodeChangedEventHandler(SetXmlDirty);
            mDoc.NodeInserted += new XmlNodeChangedEventHandler(SetXmlDirty);

        } //LoadXml
        /// <summary>
        /// Only changed and inserted nodes set the flag. Removed nodes are not observed.
        /// </summary>
        private void SetXmlDirty(object sender, XmlNodeChangedEventArgs e)
        {
            bDirty = true;
        }
        #endregion
    } //XmlBridge
}
