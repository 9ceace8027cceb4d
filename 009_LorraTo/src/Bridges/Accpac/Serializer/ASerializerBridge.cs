using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AccpacCOMAPI;
using Veltato.Sage300.Core;
using Veltato.Sage300.Core.Messages;
using LorraTo.Settings;
using Veltato.Sage300.Core.SuperViews;
using Veltato.Sage300.Serializer;

namespace LorraTo.Bridges.Accpac.Serializer
{
    /// <summary>
    /// Base class for the deserializer and serializer bridges
    /// </summary>
    internal abstract class ASerializerBridge : AccpacViewBridge
    {
        protected const string ParameterKey = "REQUEST";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opts"></param>
        /// <param name="input"></param>
        public ASerializerBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        /// <summary>
        /// Derived class must implement the serialization or deserialization method
        /// </summary>
        /// <param name="serializer"></param>
        /// <param name="xmlDoc"></param>
        /// <param name="errorManager"></param>
        /// <param name="keyfield"></param>
        /// <returns></returns>
        protected abstract XmlDocument Serialize(SuperViewSerializer serializer, XmlDocument xmlDoc, ErrorManager errorManager, string keyfield);

        /// <summary>
        /// Override base method
        /// </summary>
        /// <returns></returns>
        public override XmlDocument GetOutput()
        {
            // The request body arrives under the REQUEST parameter; without it there is nothing to
            // load, so the call fails before any view is opened.
            if (Input.Parameters.ContainsKey(ParameterKey) == false)
            {
                throw new Exception("REQUEST not present in Xml.");
            }
            XmlDocument results = new XmlDocument();

            // Get keyfield
            string keyfield = Input.Key;
            string requestXml = Input.Parameters[ParameterKey];

            //load xml
            XmlDocument xmlDoc = new XmlDocument();
            // Clearing the resolver stops LoadXml from fetching external DTDs or entities named in
            // the request.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(requestXml);
            //viewid is the parent node in the xml document
            string viewid = GetBaseViewId(xmlDoc);

            // Each call builds a new superview, so the InUse flag here only guards this one
            // instance for the length of the call.
            ConnectSuperView superview = GetSuperview(viewid);

            //create error manager and serializer 
            SuperViewSerializer serializer = new SuperViewSerializer(superview.Superview);
            //load errormanager with initialize superview errors
            ErrorManager errorManager = new ErrorManager();

            //serialize/deserialize
            try
            {
                // InUse is set before the work and cleared in finally, so an exception inside
                // Serialize never leaves the superview marked busy.
                superview.InUse = true;
                results = Serialize(serializer,xmlDoc, errorManager, keyfield);
            }
            catch (Exception ex)
            {
                // Exceptions are turned into error messages rather than rethrown, so CheckErrors
                // below reports them together with any messages the serializer added.
                errorManager.AddError(ex, AccpacOptions.Session);
            }
            finally
            {
                superview.InUse = false;
            }

            // Errors throw here, so the warning block below only runs for calls that finished with
            // no error messages.
            CheckErrors(errorManager);

            //get the warnings
            List<N49Message> warnings = errorManager.Messages.Where(m => m.Type == N49Message.MessageType.Warning).ToList();
            if (warnings.Count > 0)
            {
                var warningText = string.Empty;
                foreach (var warning in warnings)
                {
                    // Each warning ends with a newline, so the text always has a trailing line
                    // break.
                    warningText += warning.Message + Environment.NewLine;
                }

                XmlElement warnNode = results.CreateElement("Warning");
                warnNode.InnerText = warningText;
                // Serializer results have a Results root and get the warning appended inside it; a
                // document without Results gets Warning as its root instead.
                if (results.SelectSingleNode("//Results") != null)
                {
                    results.SelectSingleNode("//Results").AppendChild(warnNode);
                }
                else
                {
                    // On an empty document this makes Warning the root; if results already has a
                    // different root element, AppendChild throws because a document can hold only
                    // one root.
                    results.AppendChild(warnNode);
                }
            }
            return results;
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Extracts the parent node from the xml, this will be the baseview
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <returns></returns>
        protected string GetBaseViewId(XmlDocument xmlDoc)
        {
            // DocumentElement is the root element, so a leading XML declaration or comment is
            // skipped and the view id is taken from the root's name.
            return xmlDoc.DocumentElement.Name;
        }

        /// <summary>
        /// Creates a concrete superview for requested base view
        /// </summary>
        /// <param name="viewid"></param>
        /// <returns></returns>
        protected ConnectSuperView GetSuperview(string viewid)
        {
            // The database link must exist before a ConcreteSuperView can be built on it.
            if (!LoadDBLink())
            {
                throw new Exception("Unable to create dbLink.");
            }
            ConnectSuperView superview = new ConnectSuperView()
            {
                InUse = false,
                ParentViewId = viewid,
                Superview = new ConcreteSuperView(AccpacOptions.Session, viewid, DBLink)
            };
            return superview;
        }

        /// <summary>
        /// Throws errors found
        /// </summary>
        /// <param name="errorManager"></param>
        /// <returns></returns>
        protected void CheckErrors(ErrorManager errorManager)
        {
            //check the error messages
            List<N49Message> errors = errorManager.Messages.Where(m => m.Type == N49Message.MessageType.Error).ToList();
            if (errors.Count > 0)
            {
                var errorText = string.Empty;
                // Once any error exists, every message is joined into the exception text, warnings
                // included.
                foreach (var error in errorManager.Messages)
                {
                    errorText += error.Message + Environment.NewLine;
                }
                throw new Exception(errorText);
            }
        }

        /// <summary>
        /// Class for tracking concrete superviews. CSV's are not thread safe, we need to make sure one is not being used by another transaction.
        /// </summary>
        internal class ConnectSuperView
        {
            public string ParentViewId { get; set; }

            public bool InUse { get; set; }

            public ASuperView Superview { get; set; }
        }

    }
}
