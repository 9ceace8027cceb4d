/*
 * Builds database tables from an XML schema file whose root holds one element per table. Each
 * element carries a name attribute (keyed by Resources.cTABLE_NAME), an optional version attribute
 * and one child per field. The children become Field objects, which are passed with the table name
 * to the IActivatorBridge that issues the actual drop and create. CreateSchema rebuilds the whole
 * file. CreateTable picks one table by name and version; when no exact match exists it falls back
 * to an unversioned element or to the lowest version that sorts after the requested one.
 */
using System;
using System.Linq;
using System.Collections;
using OblaLor.Activation;
using OblaLor.PortCommunication;
using OblaLor;
using System.Xml;
using OblaLor.Properties;
using System.IO;

namespace OblaLor.Activation
{
    public class N49XmlActivator : Entity
    {
        /// <summary>
        /// Receives every drop and create; the activator itself sends no SQL.
        /// </summary>
        private IActivatorBridge mBridge;

        /// <summary>
        /// Every child node of the table element becomes a Field, so the element must hold only
        /// field definitions. Fields are built before the try, so a malformed field node throws to
        /// the caller, while a missing name attribute or a bridge exception is passed to
        /// HandleErrors and yields false.
        /// </summary>
        private bool CreateTable(XmlNode table)
        {
            ArrayList m_alFields = new ArrayList();
            foreach (XmlNode fieldNode in table.ChildNodes)
            {
                m_alFields.Add(new Field(fieldNode));
            }

            try
            {
                string tblname = table.Attributes[Resources.cTABLE_NAME].Value.ToString();
                mBridge.CreateTable(tblname, m_alFields);
            }
            catch (Exception Ex)
            {
                HandleErrors(Ex);
                return false;
            }

            return true;
        }

        public N49XmlActivator(IActivatorBridge bridge)
        {
            mBridge = bridge;
        }


        /// <summary>
        /// Create the tables from the xml schema file. Calls CreateTable for every table node.
        /// </summary>
        public void CreateSchema(string SchemaFileName)
        {
            // Every table in the file is dropped first, including versioned ones, and drop
            // failures are ignored, so missing tables do not stop the rebuild.
            XmlNode root = this.GetXmlRoot(SchemaFileName);
            this.DropSchema(root);

            foreach (XmlNode table in root.ChildNodes)
            {
                // Only unversioned table elements are created, so a versioned element's table is
                // dropped here and not recreated.
                if (table.Attributes["version"] == null)
                {
                    CreateTable(table);
                }
            }
        }

        public void CreateTable(string strSchemaFileName, string strTableName)
        {
            // An empty version matches only table elements without a version attribute, and no
            // fallback is tried.
            CreateTable(strSchemaFileName, strTableName, string.Empty);
        }

        /// <summary>
        /// Creates a table from an xml schema. 
        /// This method drops the table and creates it from the schema.
        /// This method features versioning.
        /// </summary>
        public void CreateTable(string strSchemaFileName, string strTableName, string strVersion)
        {
            XmlNode root;
            XmlNode selected = null;
            bool bAssigned = false;

            root = GetXmlRoot(strSchemaFileName);

            foreach(XmlNode table in root.ChildNodes)
            {
                // The name attribute has trailing spaces trimmed before the comparison, while the
                // requested name is compared exactly and case-sensitively.
                string TableName = table.Attributes[Resources.cTABLE_NAME].Value.ToString();

                if (strTableName.Equals(TableName.TrimEnd()))
                {
                    string strTableVersion;

                    if (table.Attributes["version"] == null)
                        strTableVersion = string.Empty;
                    else
                        strTableVersion = table.Attributes["version"].Value.ToString();

                    // An exact version match (both empty counts as a match) drops and creates at
                    // once; if several elements match exactly, each is applied in file order and
                    // the last one wins.
                    if (strTableVersion.Equals(strVersion))
                    {
                        ArrayList m_alFields = new ArrayList();

                        foreach (XmlNode fieldNode in table.ChildNodes)
                        {
                            m_alFields.Add(new Field(fieldNode));
                        }

                        mBridge.DropTable(TableName);
                        mBridge.CreateTable(TableName, m_alFields);

                        bAssigned = true;                        
                    }
                    else if (!strVersion.Equals(string.Empty))
                    {
                        // Fallback candidates exist only when a version was requested: an
                        // unversioned element, or one whose version sorts at or after the
                        // requested one. The comparison is by string, not by number, so "10" sorts
                        // before "9".
                        if (strTableVersion.Equals(string.Empty) || strTableVersion.CompareTo(strVersion) >= 0)
                        {
                            if (selected == null)
                            {
                                selected = table;
                            }
                            else
                            {
                                // Among candidates a versioned element beats an unversioned one,
                                // and among versioned ones the lowest wins. Example: a request for
                                // "2" with elements versioned "", "3" and "5" picks "" first,
                                // replaces it with "3", then keeps "3" because "5" is not lower.
                                string strSelectedTableVersion = selected != null && selected.Attributes["version"] != null ? selected.Attributes["version"].Value.ToString() : string.Empty;

                                if (strSelectedTableVersion.Equals(string.Empty) && !strTableVersion.Equals(string.Empty))
                                {
                                    selected = table;
                                }
                                else if (!strTableVersion.Equals(string.Empty) && strTableVersion.CompareTo(strSelectedTableVersion) < 0)
                                {
                                    selected = table;
                                }
                            }
                        }
                    }
                }
            }

            // The fallback runs only when no exact match was found, and it drops and creates under
            // the requested name rather than the element's own name attribute.
            if ((!bAssigned) && (selected != null))
            {
                ArrayList m_alFields = new ArrayList();

                foreach (XmlNode fieldNode in selected.ChildNodes)
                {
                    m_alFields.Add(new Field(fieldNode));
                }

                mBridge.DropTable(strTableName);
                mBridge.CreateTable(strTableName, m_alFields);

                bAssigned = true;                
            }
        }

        private void DropSchema(XmlNode schema)
        {
            foreach (XmlNode table in schema.ChildNodes)
            {
                DropTable(table);
            }
        }
        
        /// <summary>
        /// Any error, such as a missing name attribute or a failed drop, is swallowed so that
        /// schema-wide drops continue.
        /// </summary>
        private void DropTable(XmlNode table)
        {
            try
            {
                string tblname = table.Attributes[Resources.cTABLE_NAME].Value.ToString();
                mBridge.DropTable(tblname);
            }
            catch
            {
            }
        }

        #region Helper Private Methods

        /// <summary>
        /// Whitespace and comments are skipped while loading, so ChildNodes holds no whitespace or
        /// comment nodes that would otherwise be turned into Fields.
        /// </summary>
        private XmlNode GetXmlRoot(string SchemaFileName)
        {
            XmlNode root;

            XmlDocument xmlDoc = new XmlDocument();
            XmlReaderSettings set = new XmlReaderSettings();
            set.ConformanceLevel = ConformanceLevel.Document;
            set.IgnoreWhitespace = true;
            set.IgnoreComments = true;
            xmlDoc.Load(XmlReader.Create(SchemaFileName, set));
            // Takes the document element, whether or not an XML declaration precedes it.
            root = xmlDoc.DocumentElement;

            return root;
        }
        #endregion
    }
}
