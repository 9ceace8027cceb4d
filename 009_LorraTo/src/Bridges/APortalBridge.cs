using System;
using System.Xml;
using LorraTo.Settings;

namespace LorraTo.Bridges
{
    /// <summary>
    /// Base for every bridge the factory returns. The settings and input are fixed at construction
    /// and are readable only by subclasses. Callers get the result from GetOutput and then call
    /// Close.
    /// </summary>
    public abstract class APortalBridge
    {
        #region Member variables

        /// <summary>
        /// The plugin folder for custom code.
        /// </summary>
        protected const string PluginFolder = "Plugins";

        /// <summary>
        /// Data from Altezo.
        /// </summary>
        private AltezoInput mInput;

        /// <summary>
        /// The connection settings.
        /// </summary>
        private WebConnectSettings mOpts;

        #endregion

        #region Methods

         /// <summary>
        /// Gets the output document.
        /// </summary>
        /// <returns>The document to be returned.</returns>
        public abstract XmlDocument GetOutput();

        /// <summary>
        /// Closes any open connections, etc.
        /// </summary>
        /// <remarks>Should be called once finished.</remarks>
        public abstract void Close();        

        #endregion        

        #region Events

        /// <summary>
        /// Triggered when there is a message to relay.
        /// </summary>
        public event EventHandler<OnMessageEventArgs> OnMessage;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the data from Altezo.
        /// </summary>
        protected AltezoInput Input
        {
            get { return mInput; }
        }

        /// <summary>
        /// Gets the connection options.
        /// </summary>
        protected WebConnectSettings Options
        {
            get { return mOpts; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the APortalBridge class.
        /// </summary>
        /// <param name="opts">The connection settings.</param>
        /// <param name="input">The information from Altezo.</param>
        public APortalBridge(WebConnectSettings opts, AltezoInput input)
        {
            mOpts = opts;
            mInput = input;
        }

        /// <summary>
        /// Calls the OnMessage event.
        /// </summary>
        /// <param name="message">The message to be sent to Altezo.</param>
        protected void CallOnMessage(string message)
        {
            // With no subscribers the event is null, so the message is dropped rather than raising
            // NullReferenceException.
            if (OnMessage != null)
            {
                OnMessage(this, new OnMessageEventArgs(message));
            }
        }

        /// <summary>
        /// Gets an Xml document containing a success message.
        /// </summary>
        /// <returns>An Xml document containing a success message.</returns>
        protected XmlDocument GetSuccessXml()
        {
            XmlDocument doc = new XmlDocument();
            // The windows-1252 declaration belongs to the legacy success reply; query output
            // declares UTF-8 instead.
            XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "windows-1252", null);
            doc.AppendChild(xmldecl);

            XmlNode node = doc.CreateElement("XML");
            node.InnerText = "Success";
            doc.AppendChild(node);
            return doc;
        }
    }
}
