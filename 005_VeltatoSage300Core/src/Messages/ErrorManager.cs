using Veltato.Sage300.Core.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.Messages
{
    #region ErrorManager
    /// <summary>
    /// Class to store and iterate over N49Messages
    /// </summary>
    public class ErrorManager
    {
        #region Properties
        public List<N49Message> Messages { get; set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public ErrorManager()
        {
            Messages = new List<N49Message>();
        }

        /// <summary>
        /// Add Sage300 errors to the error manager messages list from a Sage300 session
        /// </summary>
        /// <param name="session">Sage300 Session</param>
        /// <param name="parameters">Keys and Details</param>
        public void AddError(AccpacSession session, Dictionary<string, object> parameters = null)
        {
            // Copies every queued session error, then clears the queue so a later call does not
            // add the same errors again.
            AccpacErrors errors = session.Errors;
            for (int i = 0; i < errors.Count; i++)
            {
                string Description = null;
                tagErrorPriority Priority = default(tagErrorPriority);
                string Source = null;
                string Matter = null;
                string HelpFile = null;
                int HelpContext = 0;
                // Fills the ref variables for entry i; only Description and Priority are kept.
                errors.Get(i, ref Description, ref Priority, ref Source, ref Matter, ref HelpFile, ref HelpContext);

                N49Message.MessageType type;
                // Any priority other than message or warning is recorded as an error.
                switch (Priority)
                {
                    case tagErrorPriority.ERRPRI_MESSAGE:
                        type = N49Message.MessageType.Message;
                        break;
                    case tagErrorPriority.ERRPRI_WARNING:
                        type = N49Message.MessageType.Warning;
                        break;
                    default:
                        type = N49Message.MessageType.Error;
                        break;
                }
                // All messages added in one call share the same parameters dictionary instance.
                N49Message message = new N49Message
                {
                    Title = Description,
                    Message = Description,
                    Type = type,
                    Parameters = parameters
                };
                Messages.Add(message);
            }
            session.Errors.Clear();
        }

        public void AddMessage(string message)
        {
            Messages.Add(new N49Message(message));
        }

        /// <summary>
        /// Add Exception dealing with non-sage300 errors to the error manager messages list from a Sage300 session 
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="parameters">Keys and Details</param>
        public void AddError(Exception ex, Dictionary<string, object> parameters = null)
        {
            // Title gets the short exception text, Message gets the full ToString output.
            N49Message message = new N49Message();
            message.Title = ex.Message;
            message.Message = ex.ToString();
            message.Type = N49Message.MessageType.Error;
            message.Parameters = parameters;

            if (ex.InnerException != null)
            {
                message.Message = message.Message + "\r\nInner Exception: " + ex.InnerException.Message;
            }

            Messages.Add(message);
        }

        public void AddError(string error, Dictionary<string, object> parameters = null)
        {
            N49Message message = new N49Message();
            message.Message = error;
            message.Title = error;
            message.Type = N49Message.MessageType.Error;
            message.Parameters = parameters;
            Messages.Add(message);
        }

        /// <summary>
        /// Queued session errors take precedence, and the exception is then not recorded. A null
        /// session always records the exception.
        /// </summary>
        public void AddError(Exception ex, AccpacSession ses, Dictionary<string, object> parameters = null)
        {
            if (ses != null && ses.Errors.Count > 0)
            {
                AddError(ses, parameters);
            }
            else
            {
                AddError(ex, parameters);
            }
        }

        /// <summary>
        /// Returns a new list on each call.
        /// </summary>
        public static List<N49Message> GetErrors(Exception ex, AccpacSession ses, Dictionary<string, object> parameters = null)
        {
            ErrorManager eManager = new ErrorManager();
            eManager.AddError(ex, ses, parameters);
            return eManager.Messages;
        }
    }
    #endregion

    #region N49Message
    /// <summary>
    /// Custom message class containing messages, message titles and being able to add on dictionaries containing keys and values to the message (usually used to store debug info inside a message such as the batch and entry number of a record).
    /// </summary>
    public class N49Message
    {
        #region Properties
        public string Title { get; set; }
        public string Message { get; set; }
        public Dictionary<string, object> Parameters { get; set; }
        /// <summary>
        /// Defaults to Message, so AddMessage and the constructors give informational messages
        /// unless Type is set.
        /// </summary>
        public MessageType Type { get; set; } = MessageType.Message;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public N49Message()
        {
        }

        /// <summary>
        /// Create a new N49Message with message
        /// </summary>
        /// <param name="message">Message</param>
        public N49Message(string message)
        {
            Title = message;
            Message = message;
        }
        public N49Message(string title, string message)
        {
            Title = title;
            Message = message;
        }
        #endregion

        #region Enums
        public enum MessageType { Message, Warning, Error }
        #endregion
    }
    #endregion
}
