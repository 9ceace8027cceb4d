/*
 * Loads an XML file once into a process-wide instance and looks up element text by a dotted path
 * of element names below the root. The first GetInstance call loads the file; later calls return
 * the same instance whatever file name they pass. Only the root element is kept after loading.
 */
using System;
using System.Xml;

namespace OblaLor.Tools
{
    public class IniFile
    {

        private System.Xml.XmlNode mRoot;
        /// <summary>
        /// Set by the constructor and read by the parameterless GetInstance; it can also be
        /// assigned before that first call.
        /// </summary>
        public static string FileName;
        private static IniFile mInstance;
        private System.Xml.XmlDocument m_doc;

        private IniFile(string strFileName)
        {
            FileName = strFileName;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            m_doc = new System.Xml.XmlDocument();
            try
            {
                m_doc.Load(XmlReader.Create(FileName, settings));
                // The root element, whether or not an XML declaration precedes it.
                mRoot = m_doc.DocumentElement;       

            }
             catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Only the root element is kept, so the document reference is cleared whether or
                // not loading worked.
                m_doc = null;
            }

            
        }


        public static IniFile GetInstance()
        {
            // The assert fires only in debug builds.
            System.Diagnostics.Debug.Assert(!string.IsNullOrEmpty(FileName), "Need to set these with other GetInstance, or manually as static members");
            return GetInstance(FileName);
        }

        public static IniFile GetInstance(string FileName)
        {
            if (mInstance == null)
            {
                mInstance = new IniFile(FileName);
            }
            return mInstance;
        }

        /// <summary>
        /// Returns the element's inner text, or an empty string when no element matches.
        /// </summary>
        public string GetFieldValue(string[] Keys)
        {
            System.Xml.XmlNode node = GetFieldValue(Keys, mRoot.ChildNodes);
            if (node == null)
            {
                return string.Empty;
            }

            return node.InnerText;
        }

        public string GetFieldValue(string Keys)
        {
            // Example: "Database.Server" looks for a Database child of the root, then a Server
            // child inside it.
            return GetFieldValue(Keys.Split(".".ToCharArray()));
        }

        private System.Xml.XmlNode GetFieldValue(string[] keys, System.Xml.XmlNodeList nodeList)
        {
            if (keys.Length == 1)
            {
                foreach (System.Xml.XmlNode node in nodeList)
                {
                    // The last key is matched ignoring case and surrounding spaces, and the first
                    // match wins.
                    if (node.Name.ToString().ToUpper().Trim().Equals(keys[0].ToString().ToUpper().Trim()))
                    {
                        return node;
                    }
                }
                return null;
            }

            string pProperty = keys[0];
            string[] nextKeys = new string[keys.Length - 1];
            Array.Copy(keys, 1, nextKeys, 0, nextKeys.Length);
            foreach (XmlNode node in nodeList)
            {
                // Keys before the last must match the element name exactly, including case, and
                // only the first match is followed.
                if (node.Name.Equals(pProperty))
                {
                    if (!node.HasChildNodes)
                    {
                        // A node that holds only text has a text child, so it does not throw here;
                        // the search then finds no element and returns null.
                        throw new Exception("Key is not complete but no current node has no children.");
                    }
                    return this.GetFieldValue(nextKeys, node.ChildNodes);
                }
            }

            return null;

        }
    }
}
