using System;
using AccpacCOMAPI;

namespace OblaLor.ErrorHandler
{
    /// <summary>
    /// Holds a title and a message for one error. The one-argument constructor and the implicit
    /// conversion from string put the same text in both.
    /// </summary>
    public class N49Error
    {
        /// <summary>
        /// The title of the error message
        /// </summary>
        private string m_strTitle;
        /// <summary>
        /// The error message
        /// </summary>
        private string m_strError;

        /// <summary>
        /// Default construtor for a Payteligence Error
        /// </summary>
        public N49Error()
        { }

        /// <summary>
        /// Constructor for the BRAVIVIA Error, takes in an Error and uses it as its title
        /// </summary>
        /// <param name="strError">The new error</param>
        public N49Error(string strError)
        {
            m_strTitle = strError;
            m_strError = strError;
        }

        //<summary>
        // Consturctor for BRAVIVIA Error which sets title and message
        //<summary>
        public N49Error(string strTitle, string strError)
        {
            m_strTitle = strTitle;
            m_strError = strError;
        }

        //<summary>
        // Gets and sets title of error
        //</summary>
        public string Title
        {
            get
            {
                return m_strTitle;
            }
            set
            {
                m_strTitle = value;
            }
        }

        //<summary>
        // Gets or sets Error of error class
        //</summary>
        public string Error
        {
            get
            {
                return m_strError;
            }
            set
            {
                m_strError = value;
            }
        }

        /// <summary>
        /// The implicit cast of a string to an BRAVIVIA Error object
        /// </summary>
        /// <param name="strError">The string error message</param>
        /// <returns>An BRAVIVIA error</returns>
        public static implicit operator N49Error(string strError)
        {
            return new N49Error(strError);
        }

        /// <summary>
        /// Builds the display text for entry iIndex of Errors. It is a priority prefix, then the
        /// message, then a Source line, and an Error Code line only when a native error is present.
        /// </summary>
        private static string GetErrorFromAccpacError(int iIndex, AccpacErrors Errors)
        {
            string strMessage = null;
            string bstrSource = null; 
            string bstrNativeError = null; 
            string bstrContext = null; 
            int plNativeErr = 0;
            tagErrorPriority oPriority = default(tagErrorPriority);
            string strOut = "";

            Errors.Get(iIndex, ref strMessage, ref oPriority, ref bstrSource, ref bstrNativeError, ref bstrContext, ref plNativeErr);

            // Both strings are verbatim. This matches the four characters backslash, n, backslash,
            // n and writes the four characters backslash, r, backslash, n; neither side is a real
            // line break.
            strMessage = strMessage.Replace(@"\n\n", @"\r\n");

            // A priority outside these five leaves the prefix empty, so the text starts with the
            // message itself.
            if (oPriority == tagErrorPriority.DBMS_ERROR)
                strOut = "Error: ";
            else if (oPriority == tagErrorPriority.INFO_MESSAGE)
                strOut = "Message: ";
            else if (oPriority == tagErrorPriority.SECURITY_ERROR)
                strOut = "Security Error: ";
            else if (oPriority == tagErrorPriority.SEVERE_ERROR)
                strOut = "SEVERE ERROR: ";
            else if (oPriority == tagErrorPriority.WARNING)
                strOut = "Warning ";

            strOut = strOut + strMessage;
            strOut = strOut + "\r\nSource: " + bstrSource;

            if (!String.IsNullOrEmpty(bstrNativeError))
                strOut = strOut + "\r\nError Code: " + bstrNativeError;

            return strOut;
        }

        public static N49Error[] GetErrors(AccpacErrors Errors)
        {
            // One entry per item in Errors, in the same order, indexed from 0. An empty collection
            // gives an empty array.
            N49Error[] output = new N49Error[Errors.Count];

            for (int i = 0; i < Errors.Count; i++)
            {
                output[i] = new N49Error(GetErrorFromAccpacError(i, Errors));
            }
            return output;
        }

        /// <summary>
        /// Override ToString function and return the title
        /// </summary>
        /// <returns>the title of the error</returns>
        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Override the Equals function and compare errors.
        /// </summary>
        /// <param name="obj">The other object to compare</param>
        /// <returns>True or false, depending on whether the objects are the same.</returns>
        public override bool Equals(object obj)
        {
            // Matching uses the Error text only; Title plays no part. Because ToString returns
            // Title, two errors can be equal yet show different text.
            if (obj.GetType().Equals(typeof(string)))
            {
                return obj.ToString().Equals(Error);
            }
            else if (obj.GetType().Equals(typeof(N49Error)))
            {
                return ((N49Error)(obj)).Error.Equals(Error);
            }
            else
            {
                return base.Equals(obj);
            }
        }
    }
}
