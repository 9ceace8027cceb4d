/*
 * Collects error and warning messages into two lists of N49Error, taken from plain strings,
 * exceptions and the error collections of Accpac sessions. It then either shows them in a
 * frmErrorForm dialog or appends the errors to a text file. Every AddErrors, AddError and
 * AddWarning overload writes into one of the two lists, and ShowForm and WriteErrorsToFile read
 * them and, by default, clear them afterwards. The session overloads sort each entry into warnings
 * or errors, while AddErrors(AccpacSession) and AddError(AccpacErrors) also clear the source
 * collection once it is copied. ErrorFormMgr is an older, obsolete collector that keeps only
 * errors in an untyped ArrayList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using AccpacCOMAPI;

namespace OblaLor.ErrorHandler
{

   public class ErrorManager
   {
      #region data ----------------------

      enum ErrorType { AccpacError, CustomError }

      /// <summary>
      /// The setter replaces the backing list outright, and ErrorCount and the dialog read whatever
      /// list is set, so it must not be set to null.
      /// </summary>
      public List<N49Error> Errors { get { return m_alErrors; } set { m_alErrors = value; } }
      public List<N49Error> Warnings { get { return m_alWarnings; } set { m_alWarnings = value; } }

      /// <summary>
      /// Counts errors only, so a manager holding nothing but warnings reports zero and
      /// ShowFormPostCreate does not open the dialog.
      /// </summary>
      public int ErrorCount { get { return m_alErrors.Count; }}

      /// <summary>
      /// Title and column header text copied onto the dialog in ShowFormPostCreate; both stay null
      /// until the properties are set.
      /// </summary>
      protected string mTitle;
      protected string mErrorColumnText;

      protected List<N49Error> m_alWarnings;
      protected List<N49Error> m_alErrors;

      public string Title { get { return mTitle; } set { mTitle = value; } }
      public string ErrorColumnTitle { get { return mErrorColumnText; } set { mErrorColumnText = value; } }

      #region Constants

      private const String cCOL_NUMBER = "Number";

      private const String cCONTROL_TEXTBOX = "txtErrorText";
      private const String cCONTROL_GRID = "gridErrors";

      #endregion

      #endregion -------------



      #region ctors ----------------------

      /// <summary>
      /// Both lists start empty, so ErrorCount is 0 and every Add method can append at once.
      /// </summary>
      public ErrorManager()
      {
         m_alWarnings = new List<N49Error>();
         m_alErrors = new List<N49Error>();
      }

      #endregion -------------


      #region virtual methods ----------------------
      
      public void ClearErrors()
      {
         m_alWarnings.Clear();
         m_alErrors.Clear();
      }

      //--------------------

      public void AddErrors(ArrayList errors)
      {
         // Only the first element's type is checked, and only in debug builds; the foreach cast to
         // String below throws InvalidCastException at the first non-string element.
         if (errors.Count > 0)
         {
            System.Diagnostics.Debug.Assert(errors[0].GetType().Equals(typeof(String)),
               "AddErrors only accepts strings at the moment.");
         }

         foreach (String strError in errors)
         {
            // Uses a conversion from String to N49Error declared on N49Error.
            m_alErrors.Add((N49Error)strError);
         }
      }
      //--------------------

      public void AddErrors(N49Error[] errors)
      {
         // AddRange keeps the array order; a null array throws ArgumentNullException.
         m_alErrors.AddRange(errors);
      }
      // --------------------

      public void AddErrors(List<N49Error> errors)
      {
         foreach (N49Error error in errors)
         {
            m_alErrors.Add(error);
         }
      }

      //--------------------

      public void AddErrors(List<String> errors)
      {
         if (errors.Count > 0)
         {
            System.Diagnostics.Debug.Assert(errors[0].GetType().Equals(typeof(String)),	
               "AddErrors only accepts strings at the moment.");
         }

         foreach (String strError in errors)
         {
            m_alErrors.Add((N49Error)strError);
         }
      }

      public void AddErrors(N49Session session)
      {
         // With an empty predicate every message is stored with a leading space, because
         // AddErrors(string, AccpacSession) always joins predicate and message with " ". For
         // example, "X" becomes " X".
         AddErrors(string.Empty, session);
      }

      public void AddErrors(AccpacSession session)
      {
         AddErrors(string.Empty,session);
         // Clearing the session's collection after copying keeps the same messages from being
         // collected again on a later call; the predicate overload leaves the collection as it is.
         session.Errors.Clear();
      }

      public void AddErrors(String strPredicate, N49Session session)
      {
         AddErrors(strPredicate, session.Session);
      }
      //--------------------

      public void AddErrors(String strPredicate, AccpacSession session)
      {
         bool bIsWarning = false;

         for (int iErrorIndex = 0; iErrorIndex < session.Errors.Count; iErrorIndex++)
         {
            // GetPriority is looked up by reflection on the runtime type of the errors collection.
            // If it exists, the priority decides whether the entry is a warning; otherwise the
            // text is searched for "Warning".
            MethodInfo minfErrorCount = session.Errors.GetType().GetMethod("GetPriority");

            if (minfErrorCount != null)
                bIsWarning = (tagErrorPriority)minfErrorCount
                                        .Invoke(session.Errors,
                                        new object[] { iErrorIndex }) == tagErrorPriority.tagEWARNING  ;
            else
                bIsWarning = session.Errors.Item(iErrorIndex).Contains("Warning");

            if (bIsWarning)
            {
               m_alWarnings.Add((N49Error)(strPredicate + " " + session.Errors.Item(iErrorIndex)));
            }
            else
            {
               // Even when the priority says error, a message whose text contains "Warning"
               // (case-sensitive) still goes to the warnings list. For example, "Warning: low
               // stock" with error priority ends up as a warning.
               if (session.Errors.Item(iErrorIndex).Contains("Warning"))
               {
                  m_alWarnings.Add((N49Error)(strPredicate + " " + session.Errors.Item(iErrorIndex)));
               }
               else
               {
                  // Goes through AddError(String), which wraps the text in an N49Error with an
                  // empty title.
                  AddError(strPredicate + " " + session.Errors.Item(iErrorIndex));
               }
            }
         }
      }
      //--------------------

      public void AddError(String strError, String strErrorTitle)
      {
         // The N49Error constructor takes the title first and the message second.
         AddError(new N49Error(strErrorTitle, strError));      
      }
      
      /// <summary>
      /// Returns the text that was added.
      /// </summary>
      public string AddError(String strError)
      {
         // The text is returned unchanged so the caller can reuse it after recording it.
         AddError(strError, string.Empty);
         return strError;
      }

      public void AddError(N49Error n49Error)
      {
         m_alErrors.Add(n49Error);
      }
      //---------------------

      public void AddError(System.Exception ex) 
      {
         // ex.ToString() includes the type, message and stack trace. When there is an inner
         // exception, only its Message is kept as the Error text.
         N49Error e = new N49Error(ex.ToString());

         if (ex.InnerException != null)
         {
            e.Error = ex.InnerException.Message;
         }

         m_alErrors.Add(e);      
      }
      //--------------------

      public void AddError(AccpacErrors Errors)
      {
         // N49Error.GetErrors converts the collection into one N49Error per entry, and the
         // collection is cleared once they are added.
         N49Error[] arrErrors = N49Error.GetErrors(Errors);

         for (int iRow = 0; iRow < arrErrors.Length; iRow++)
         {
            AddError(arrErrors[iRow]);
         }

         Errors.Clear();
      }
      //--------------------

      public void AddError(Exception ex, AccpacSession ses)
      {
         // The session's own messages are preferred; the exception is recorded only when the
         // session reported none, and otherwise it is dropped.
         if (ses.Errors.Count > 0)
         {
            AddError(ses.Errors);
         }
         else
         {
            AddError(ex);
         }
      }

      //------------

      public void AddWarning(String warning)
      {         
         N49Error n49Warning = new N49Error(warning);

         m_alWarnings.Add(n49Warning);
      }

      #endregion -------------



      #region Public Methods -------------

      /// <summary>
      /// Applies the title to the form and the header text to column 0. The dialog is shown modally
      /// only when there is at least one error, and the lists are cleared afterwards whether or not
      /// it was shown.
      /// </summary>
      protected void ShowFormPostCreate(frmErrorForm frm, bool bClearErrors)
      {
         frm.Text = this.mTitle;
         frm.gridErrors.Columns[0].HeaderText = mErrorColumnText;

         if (ErrorCount > 0)
         {
            frm.ShowDialog();
         }

         if (bClearErrors)
         {
            m_alWarnings.Clear();
            m_alErrors.Clear();
         }
      }

      public virtual void ShowForm()
      {
         // Clears both lists after the dialog by default.
         ShowForm(true);
      }
      
      public virtual void ShowForm(bool bClearErrors)
      {
         // The form is built with both lists before ShowFormPostCreate sets its captions and
         // decides whether to show it.
         frmErrorForm frm = new frmErrorForm(m_alWarnings, m_alErrors);
         
         ShowFormPostCreate(frm,bClearErrors);
      }
      //--------------------
      public void WriteErrorsToFile(String fileName)
      {
         WriteErrorsToFile(fileName, true);
      }
      //-------------
      public void WriteErrorsToFile(String fileName, bool clearErrors)
      {
         FileStream fs;

         // A missing file is created; an existing one is opened for appending, so earlier lines
         // are kept.
         if (!File.Exists(fileName))
         {
            fs = File.Create(fileName);
         }
         else
         {
            fs = File.Open(fileName, FileMode.Append, FileAccess.Write);
         }

         TextWriter tw = new StreamWriter(fs);
         
         // Only Errors are written, never Warnings, and each line is stamped with the current
         // local time in the current culture's format.
         foreach (N49Error error in this.Errors)
         {            
            // The title is left out when it is empty or equals the message, giving "time -
            // message"; otherwise the line is "time - title: message".
            if (error.Title.Equals(error.Error) || String.IsNullOrEmpty(error.Title))
            {
               tw.WriteLine(DateTime.Now.ToString() + " - " + error.Error);
            }
            else
            {
               tw.WriteLine(DateTime.Now.ToString() + " - " + error.Title + ": " + error.Error);
            }
         }

         // Closing the StreamWriter flushes it and closes the underlying FileStream.
         tw.Close();
         tw.Dispose();

         // ClearErrors empties both errors and warnings, not just the ones written.
         if (clearErrors)
         {
            ClearErrors();
         }

      }

      /// <summary>
      /// A throwaway manager with a null title; ShowForm clears it after the dialog closes.
      /// </summary>
      public static void ShowError(string strError)
      {
         ErrorManager mgr = new ErrorManager();
         mgr.AddError(strError);
         mgr.ShowForm();
      }

      public static void ShowErrors(Exception  ex, AccpacSession accpacSession)
      {
         ErrorManager mgr = new ErrorManager();
         mgr.AddError(ex, accpacSession);
         mgr.ShowForm();
      }

      #endregion -------------
   }

   //--------------------

   [Obsolete]
   public class ErrorFormMgr 
   {
      #region data ----------------------
      enum ErrorType {AccpacError, CustomError}

      /// <summary>
      /// An untyped list; GetErrorText casts each entry to N49Error, so anything assigned through
      /// Errors must hold only N49Error objects.
      /// </summary>
      ArrayList m_alErrors;
      
      public int ErrorCount { get { return m_alErrors.Count; } }

      public ArrayList Errors { get { return m_alErrors; } set { m_alErrors = value; } }

      #region Constants

      private const String cCOL_NUMBER = "Number";

      private const String cCONTROL_TEXTBOX = "txtErrorText";
      private const String cCONTROL_GRID = "gridErrors";

      #endregion

      #endregion -------------

      #region ctor ----------------------
      public ErrorFormMgr()
      {
         m_alErrors = new ArrayList();
      }
      #endregion -------------

      #region Methods -------------
      
      public void ClearErrors()
      {
         m_alErrors.Clear();
      }
      //--------------------
      public void AddError(N49Error n49Error)
      {
         m_alErrors.Add(n49Error);      
      }
      //---------------------
      public void AddError(System.Exception ex) 
      {
         // Unlike ErrorManager.AddError(Exception), only ex.Message is kept, with no stack trace.
         N49Error e = new N49Error(ex.Message);
         if (ex.InnerException != null)
            e.Error = ex.InnerException.Message;
         m_alErrors.Add(e);      
      }
      //--------------------

      public String GetErrorText(int iRowIndex)
      {
         // An index past the end fails the debug assert and returns null in release builds; a
         // negative index throws ArgumentOutOfRangeException from the ArrayList.
         System.Diagnostics.Debug.Assert(iRowIndex < m_alErrors.Count);

         if (iRowIndex < m_alErrors.Count)
         {
            return ((N49Error)m_alErrors[iRowIndex]).Error;
         }
         else
         {
            return null;
         }
      }
      //--------------------

      internal void AddAccpacErrors(AccpacErrors Errors)
      {
         // Unlike ErrorManager.AddError(AccpacErrors), the source collection is not cleared.
         N49Error[] arrErrors = N49Error.GetErrors(Errors);

         for (int iRow = 0; iRow < arrErrors.Length; iRow++)
         {
            AddError(arrErrors[iRow]);
         }
      }
      #endregion -------------
   }
}
