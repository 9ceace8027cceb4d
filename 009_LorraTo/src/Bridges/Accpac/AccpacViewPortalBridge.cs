/*
 * Runs a paged read against an Accpac view and turns the requested fields of each record into an
 * AltezoQueryOutput XML document. GetOutput opens a company DB link, read-only unless
 * OpenAsReadOnly says otherwise, and opens the view named by the input. It then filters and orders
 * the view with FilterAccpacView, skips earlier pages with SkipToPage and copies up to
 * EntriesPerPage records. When that pass adds nothing, it browses again from the top or bottom and
 * skips with GoToPage instead. A string named step records the current stage so HandleError can
 * prefix any failure with it, and both the success and catch paths of GetOutput end in Close,
 * which releases the link and clears dbLinkOpen.
 */
using System;
using System.Linq;
using System.Xml;
using AccpacCOMAPI;
using Veltato.Sage300.Serializer;
using LorraTo.Settings;
using LorraTo.Settings.Accpac;
using LorraTo.Security;

namespace LorraTo.Bridges.Accpac
{
    internal partial class AccpacViewPortalBridge : APortalBridge
    {
        /// <summary>
        /// Custom .NET format for date values: two-digit month, two-digit day, four-digit year,
        /// where each '/' becomes the current culture's date separator.
        /// </summary>
        private const string DATETIME_FORMAT = "MM/dd/yyyy";
        /// <summary>
        /// Company database link opened by GetOutput and released by Close; it stays null until
        /// GetOutput reaches OpenDBLink.
        /// </summary>
        private AccpacCOMAPI.AccpacDBLink mDBLink;
        /// <summary>
        /// True only between a successful OpenDBLink in GetOutput and the next Close; HandleError
        /// reads it to tell a link that never opened from other failures.
        /// </summary>
        private bool dbLinkOpen = false;

        /// <summary>
        /// Options is cast on every access; its Session opens the DB link and is the fallback error
        /// source in HandleError.
        /// </summary>
        private AccpacServerOptions Settings
        {
            get { return (AccpacServerOptions)this.Options; }
        }


        /// <summary>
        /// No link is opened here; GetOutput opens and closes one per call.
        /// </summary>
        public AccpacViewPortalBridge(AccpacServerOptions opts, AltezoInput input) : base(opts, input)
        {

        }

        /// <summary>
        /// Returns one page of rows from the view named by Input.View, one Results entry per record
        /// with each Input.Fields value as a string. Pages start at 1: with Page 3 and
        /// EntriesPerPage 10, the first 20 records are skipped and at most the next 10 are copied.
        /// Any exception goes through HandleError, which closes the link and builds a new exception
        /// whose message starts with the last step text.
        /// </summary>
        public override XmlDocument GetOutput()
        {

            // Updated before each stage so the catch block can tell HandleError where the failure
            // happened; during the field loops it also carries the field name and value.
            string step = string.Empty;
            AccpacView aView = null;
            XmlDocument doc = null;

            AltezoQueryOutput output;
            int iResults;

            try
            {
                step = "Get AltezoQueryOutput";
                output = new AltezoQueryOutput(this.Input);

                step = "GetAccpacView";
                // Only the first sort type sets the direction; an empty SortTypes array throws
                // here and is reported under the step 'GetAccpacView'.
                bool bAscending = (this.Input.SortTypes[0] == Sort.Ascending);

                // Only view AR0130 with a filter mentioning PENDNGBAL gets a writable link; every
                // other request opens read-only.
                if (OpenAsReadOnly(Input))
                    mDBLink = Settings.Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_READONLY);
                else
                    //AR0130 needs to be opened as write to allow us to load transaction in batches
                    mDBLink = Settings.Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_NOFLAG);

                // Set only after OpenDBLink returns, so a failure while opening leaves it false
                // and HandleError reports 'DBLink is closed.' when the session holds no errors.
                dbLinkOpen = true;
                mDBLink.OpenView(this.Input.View, out aView);

                step = "Compose View";
                aView.RecordClear();

                step = "Fetch Results";

                SetupFields(aView, this.Input.GetDocument());
                bool iSuccess;

                // FilterAccpacView returns GoTop's result, so false here means no record matched
                // and the first loop is skipped.
                iSuccess = FilterAccpacView(aView, this.Input.Filter, this.Input.Key, bAscending);

                ProcessView(aView, this.Input.GetDocument());

                step = "Go to page";
                // Skips (Page-1)*EntriesPerPage records; if the view runs out first, iSuccess
                // turns false and this pass copies nothing. The && keeps SkipToPage from running
                // when the filter found nothing.
                iSuccess = iSuccess && SkipToPage(aView, this.Input.Page, this.Input.EntriesPerPage);
                // Rows copied so far plus one; it stays 1 only when no row was copied, which is
                // what starts the second pass below.
                iResults = 1;

                step = "Fetching Results";
                // The view is already on a record when this loop starts, so the current record is
                // read first and Fetch moves on at the end of each turn.
                while (iSuccess)
                {

                    step = "New Results";
                    Results rCurrent = new Results();

                    step = "Add Fields";
                    for (int i = 0; i < this.Input.Fields.Length; i++)
                    {
                       
                        step = "Get Field Index " + i;
                        string strFieldName = this.Input.Fields[i].Trim();
                        step = "Got Field " + strFieldName + ".  Now getting value.";
                        string strFieldValue;
                        // Values are read from the current record by trimmed field name; null
                        // becomes an empty string, a DateTime uses DATETIME_FORMAT and anything
                        // else uses ToString.
                        object objFieldValue = ((IAccpacViewField)aView.Fields.get_FieldByName(strFieldName)).Value;
                        if (objFieldValue != null)
                        {
                            if (objFieldValue.GetType() == typeof(DateTime))
                            {
                                strFieldValue = ((DateTime)objFieldValue).ToString(DATETIME_FORMAT);
                            }
                            else
                            {
                                strFieldValue = objFieldValue.ToString();
                            }
                        }
                        else
                        {
                            strFieldValue = String.Empty;
                        }

                        step = "Got Value " + strFieldValue + ".  Now adding value to result collection";
                        rCurrent.AddResult(strFieldName, strFieldValue);
                    }

                    step = "Add results to output";
                    output.AddResults(rCurrent);

                    step = "Check Break";
                    // Stops once EntriesPerPage rows are copied: with 3, rows 1 and 2 raise
                    // iResults to 2 and 3, and row 3 meets 3+1 > 3 and breaks with iSuccess still
                    // true, so no retry follows.
                    if (iResults + 1 > this.Input.EntriesPerPage)
                        break;
                    else
                        iResults++;

                    step = "Finished Entry, fetching next result.";
                    iSuccess = aView.Fetch();
                }

                // True only when the first pass copied nothing, because the filter matched no
                // record or SkipToPage ran out.
                if (!iSuccess && iResults == 1)
                {
                    step = "Failed browse trying again.";
                    // Repositions at the end the browse starts from: top for ascending, bottom for
                    // descending.
                    if (bAscending)
                        aView.GoTop();
                    else
                        aView.GoBottom();

                    step = "#2 Getting key.";
                    int tkey;
                    // The key is applied as the view order only when it parses as an integer; a
                    // non-numeric key leaves the order unchanged.
                    if (int.TryParse(this.Input.Key, out tkey))
                        aView.Order = tkey;

                    step = "#2 Browse";
                    aView.Browse(this.Input.Filter, bAscending);

                    step = "#2 Go to page";
                    // GoToPage returns nothing; if it runs out of records, the Fetch in the loop
                    // below simply returns false.
                    GoToPage(aView, this.Input.Page, this.Input.EntriesPerPage);

                    step = "#2 Fetching Results";
                    if (aView.Exists)
                    {
                        // Here Fetch runs before each read, so each record is read after the
                        // cursor has moved.
                        while (aView.Fetch())
                        {

                            step = "#2 New Results";
                            Results rCurrent = new Results();

                            step = "#2 Add Fields";
                            for (int i = 0; i < this.Input.Fields.Length; i++)
                            {

                                step = "#2 Get Field Index " + i;
                                string strFieldName = this.Input.Fields[i].Trim();
                                step = "#2 Got Field " + strFieldName + ".  Now getting value.";
                                string strFieldValue;
                                object objFieldValue = ((IAccpacViewField)aView.Fields.get_FieldByName(strFieldName)).Value;
                                if (objFieldValue != null)
                                {
                                    if(objFieldValue.GetType() == typeof(DateTime))
                                    {
                                        strFieldValue = ((DateTime)objFieldValue).ToString(DATETIME_FORMAT);
                                    }
                                    else
                                    {
                                        strFieldValue = objFieldValue.ToString();
                                    }
                                }
                                else
                                {
                                    strFieldValue = String.Empty;
                                }
                                step = "#2 Got Value " + strFieldValue + ".  Now adding value to result collection";
                                rCurrent.AddResult(strFieldName, strFieldValue);
                            }

                            step = "#2 Add results to output";
                            output.AddResults(rCurrent);

                            step = "#2 Check Break";
                            // Same page limit as the first pass; iResults is still 1 because the
                            // first pass copied nothing.
                            if (iResults + 1 > this.Input.EntriesPerPage)
                                break;
                            else
                                iResults++;

                            step = "#2 Finished Entry, fetching next result.";
                        }
                    }
                }

                step = "Create Output";
                doc = output.GetDocument();

                step = "Complete.  Returning...";

                // Errors left on the session after a normal run are reported through CallOnMessage
                // and cleared; they do not fail the request.
                CheckForErrors(aView);

                aView = null;
                this.Close();
                return doc;
            }
            catch (Exception e)
            {
                // The exception built by HandleError is thrown in place of e; e's text appears in
                // the message only when the session held no errors and the link had opened.
                throw HandleError(step, aView, e);
            }

        }

        /// <summary>  
        /// to allow transactions to be post in AR0130
        /// </summary>
        /// <param name="input"></param>
        private bool OpenAsReadOnly(AltezoInput input)
        {
            // Ordinal, case-sensitive checks: only the exact view ID AR0130 with a filter
            // containing PENDNGBAL returns false, and Filter is read only for that view.
            if (input.View.Equals("AR0130"))
            {
                if (input.Filter.Contains("PENDNGBAL"))
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Reports each error on the view's session to CallOnMessage as a text block with its
        /// priority and message, then clears that collection.
        /// </summary>
        private void CheckForErrors(AccpacView view)
        {
            int errorCount = 0;
            AccpacErrors errors = null;
            // errorCount stays 0 unless a collection with entries is captured here; with 0,
            // nothing is read and nothing is cleared.
            if (view.Session.Errors.Count > 0)
            {
                errors = view.Session.Errors;
                errorCount = view.Session.Errors.Count;
            }
            else if (this.Settings.Session.Errors.Count > 0)
            {
                errors = view.Session.Errors;
                errorCount = view.Session.Errors.Count;
            }

            string sErrorDisplay;
            string sMessage = null;
            tagErrorPriority eErrorType = default(tagErrorPriority);
            string sProperty = null;
            string sForndID = null;
            string sLanguage = null;
            int iRetCode = 0;
            if (errorCount > 0)
            {
                for (int i = 0; i < errorCount; i++)
                {
                    try
                    {
                        // Reads error i into the ref locals, which are reused for every index.
                        errors.Get(i, ref sMessage, ref eErrorType, ref sProperty, ref sForndID, ref sLanguage, ref iRetCode);

                        sErrorDisplay = "Accpac Error detected.\r\n";
                        sErrorDisplay += "Error Type: " + eErrorType.ToString() + "\r\n";
                        sErrorDisplay += "Message: " + sMessage;

                        this.CallOnMessage(sErrorDisplay);
                    }catch(Exception e) {

                        // Failures with exactly this message are dropped silently; any other
                        // failure text is reported and the loop goes on to the next index.
                        if (!e.Message.Equals("Value does not fall within the expected range."))
                        {
                            this.CallOnMessage(e.Message);
                        }
                    }
                }
                // Clearing after the loop keeps these errors from being reported again by a later
                // CheckForErrors or HandleError on the same session.
                errors.Clear();
            }
        }


        /// <summary>
        /// Builds the exception callers throw: the step text followed by each session error on its
        /// own line, or, with no session errors, 'DBLink is closed.' or the step text plus
        /// ex.ToString(). It clears the errors it used and closes the link before returning.
        /// </summary>
        protected Exception HandleError(string errorMessage, AccpacView view, Exception ex)
        {

            AccpacErrors errors;
            // A null view, as when GetOutput fails before OpenView sets one, falls back to the
            // settings session's errors.
            if (view != null)
                errors = view.Session.Errors;
            else
                errors = this.Settings.Session.Errors;

            string ret = errorMessage;
            if (errors.Count > 0)
            {
                OblaLor.ErrorHandler.N49Error[] nErrors = OblaLor.ErrorHandler.N49Error.GetErrors(errors);
                string lstErrors = string.Empty;
                foreach (OblaLor.ErrorHandler.N49Error anError in nErrors)
                {
                    lstErrors += anError.Error;
                    lstErrors += "\r\n";
                }
                errors.Clear();
                ret = ret + "\r\n" + lstErrors;
            }
            else
            {
                // With no session errors and a link that never opened, the step text is replaced,
                // not prefixed.
                if (!dbLinkOpen)
                    ret = "DBLink is closed.";
                else
                    ret = ret + "\r\n" + ex.ToString();
            }

            view = null;
            this.Close();
            return new Exception(ret);
        }



        /// <summary>
        /// Any exception from mDBLink.Close is swallowed, including the NullReferenceException when
        /// mDBLink was never assigned, so Close can run more than once without throwing.
        /// </summary>
        public override void Close()
        {
            try
            {
                mDBLink.Close();

            }catch { }
            finally
            {
                dbLinkOpen = false;
            }
        }

        /// <summary>
        /// Sets the order from strKey when it parses as an integer, browses with the filter text
        /// and direction, and returns GoTop's result.
        /// </summary>
        private bool FilterAccpacView(AccpacView view, string strParameters, string strKey, bool bAscending)
        {

            int iKey;
            if (int.TryParse(strKey, out iKey))
                view.Order = iKey;

            view.Browse(strParameters, bAscending);
            return view.GoTop();
        }

        /// <summary>
        /// Fetches past (iStartPage-1)*iEntriesPerPage records and returns quietly if the view runs
        /// out; page 2 with 25 per page fetches 25 times, and page 1 fetches none.
        /// </summary>
        private void GoToPage(AccpacView view, int iStartPage, int iEntriesPerPage)
        {
            int iStartResults = ((iStartPage - 1) * iEntriesPerPage);
            for (int i = 0; i < iStartResults; i++)
            {
                if (!view.Fetch())
                    return;
            }
        }

        /// <summary>
        /// Same skip as GoToPage but returns false when Fetch fails before the count is reached; it
        /// returns true when nothing needs skipping.
        /// </summary>
        private bool SkipToPage(AccpacView view, int iStartPage, int iEntriesPerPage)
        {
            int iStartResults = ((iStartPage - 1) * iEntriesPerPage);
            for (int i = 0; i < iStartResults; i++)
            {
                if (!view.Fetch())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same two-pass paging as GetOutput on a view opened by the caller, but every value, dates
        /// included, uses plain ToString, and exceptions are not caught here.
        /// </summary>
        private AltezoQueryOutput FetchViewResults(AccpacView view)
        {
            string step;
            AltezoQueryOutput output = new AltezoQueryOutput(this.Input);
            int iResults;

            bool bAscending = (this.Input.SortTypes[0] == Sort.Ascending);

            step = "Filter first criteria";
            bool iSuccess = FilterAccpacView(view, this.Input.Filter, this.Input.Key, bAscending);

            step = "Go to page";
            iSuccess = iSuccess && SkipToPage(view, this.Input.Page, this.Input.EntriesPerPage);

            iResults = 1;

            step = "Fetching Results";
            while (iSuccess)
            {
                step = "New Results";
                Results rCurrent = new Results();

                step = "Add Fields";
                for (int i = 0; i < this.Input.Fields.Length; i++)
                {

                    step = "Get Field Index " + i;
                    string strFieldName = this.Input.Fields[i].Trim();
                    step = "Got Field " + strFieldName + ".  Now getting value.";
                    string strFieldValue;
                    object objFieldValue = ((IAccpacViewField)view.Fields.get_FieldByName(strFieldName)).Value;
                    if (objFieldValue != null)
                    {
                        strFieldValue = objFieldValue.ToString();
                    }
                    else
                    {
                        strFieldValue = String.Empty;
                    }

                    step = "Got Value " + strFieldValue + ".  Now adding value to result collection";
                    rCurrent.AddResult(strFieldName, strFieldValue);
                }

                step = "Add results to output";
                output.AddResults(rCurrent);

                step = "Check Break";
                if (iResults + 1 > this.Input.EntriesPerPage)
                    break;
                else
                    iResults++;
                step = "Finished Entry, fetching next result.";
                iSuccess = view.Fetch();
            }

            if (!iSuccess && iResults == 1)
            {
                step = "Failed browse trying again.";
                // Only a descending sort is moved before the second browse; an ascending one skips
                // this move.
                if (!bAscending)
                {
                    step = "#2 Going bottom.";
                    view.GoBottom();
                }

                step = "#2 Getting key.";
                int tkey;
                if (int.TryParse(this.Input.Key, out tkey))
                    view.Order = tkey;

                step = "#2 Browse";
                view.Browse(this.Input.Filter, bAscending);

                step = "#2 Go to page";
                GoToPage(view, this.Input.Page, this.Input.EntriesPerPage);

                step = "#2 Fetching Results";
                // The assignment keeps iSuccess equal to the last Fetch result, and each turn
                // reads the record Fetch has just moved to.
                while ((iSuccess = view.Fetch()))
                {
                    step = "#2 New Results";
                    Results rCurrent = new Results();

                    step = "#2 Add Fields";
                    for (int i = 0; i < this.Input.Fields.Length; i++)
                    {

                        step = "#2 Get Field Index " + i;
                        string strFieldName = this.Input.Fields[i].Trim();
                        step = "#2 Got Field " + strFieldName + ".  Now getting value.";
                        string strFieldValue;
                        object objFieldValue = ((IAccpacViewField)view.Fields.get_FieldByName(strFieldName)).Value;
                        if (objFieldValue != null)
                        {
                            strFieldValue = objFieldValue.ToString();
                        }
                        else
                        {
                            strFieldValue = String.Empty;
                        }
                        step = "#2 Got Value " + strFieldValue + ".  Now adding value to result collection";
                        rCurrent.AddResult(strFieldName, strFieldValue);
                    }

                    step = "#2 Add results to output";
                    output.AddResults(rCurrent);

                    step = "#2 Check Break";
                    if (iResults + 1 > this.Input.EntriesPerPage)
                        break;
                    else
                        iResults++;

                    step = "#2 Finished Entry, fetching next result.";
                }
            }


            return output;
        }

        /// <summary>
        /// Copies detail records grouped under header records: for each header record Fetch
        /// returns, details are fetched until they run out or EntriesPerPage rows are copied, with
        /// fields read from the details view only. Paging counts detail rows, not headers, and any
        /// exception is wrapped by HandleError with the text 'Detail Fetch Error'.
        /// </summary>
        private AltezoQueryOutput FetchDetailViewResults(AccpacView header, AccpacView details)
        {
            try
            {
                int iResults;

                AltezoQueryOutput output = new AltezoQueryOutput(this.Input);

                bool bAscending = (this.Input.SortTypes[0] == Sort.Ascending);

                // GoTop's result is ignored; the loops rely on their own Fetch results.
                FilterAccpacView(header, this.Input.Filter, this.Input.Key, bAscending);

                GoToPage(header, details, this.Input.Page, this.Input.EntriesPerPage);

                // True means keep going; it turns false once the page is full, which stops both
                // loops.
                bool bBreak = true;

                iResults = 1;
                while (bBreak && header.Fetch())
                {

                    while (bBreak && details.Fetch())
                    {
                        //New Results
                        Results rCurrent = new Results();
                        for (int i = 0; i < this.Input.Fields.Length; i++)
                        {
                            string strFieldName = this.Input.Fields[i].Trim();
                            string strFieldValue;
                            object objFieldValue = ((IAccpacViewField)details.Fields.get_FieldByName(strFieldName)).Value;
                            if (objFieldValue != null)
                            {
                                strFieldValue = objFieldValue.ToString();
                            }
                            else
                            {
                                strFieldValue = String.Empty;
                            }
                            rCurrent.AddResult(strFieldName, strFieldValue);
                        }

                        output.AddResults(rCurrent);
                        // Counts after each row from a start of 1, so EntriesPerPage 3 stops right
                        // after the third row, when iResults reaches 4.
                        iResults++;
                        if (iResults > this.Input.EntriesPerPage)
                        {
                            bBreak = false;
                            break;
                        }
                    }
                }

                // Still 1 only when no detail row was copied; the filter, skip and fetch sequence
                // then runs once more with the same inputs.
                if (iResults == 1)
                {
                    FilterAccpacView(header, this.Input.Filter, this.Input.Key, bAscending);

                    GoToPage(header, details, this.Input.Page, this.Input.EntriesPerPage);

                    bBreak = true;
                    while (bBreak && header.Fetch())
                    {

                        while (bBreak && details.Fetch())
                        {
                            //New Results
                            Results rCurrent = new Results();
                            for (int i = 0; i < this.Input.Fields.Length; i++)
                            {
                                string strFieldName = this.Input.Fields[i].Trim();
                                string strFieldValue;
                                object objFieldValue = ((IAccpacViewField)details.Fields.get_FieldByName(strFieldName)).Value;
                                if (objFieldValue != null)
                                {
                                    strFieldValue = objFieldValue.ToString();
                                }
                                else
                                {
                                    strFieldValue = String.Empty;
                                }
                                rCurrent.AddResult(strFieldName, strFieldValue);
                            }

                            output.AddResults(rCurrent);

                            iResults++;
                            if (iResults > this.Input.EntriesPerPage)
                            {
                                bBreak = false;
                                break;
                            }
                        }
                    }
                }

                return output;
            }
            catch (Exception e)
            {
                throw HandleError("Detail Fetch Error", header, e);
            }
        }

        /// <summary>
        /// Skips (iStartPage-1)*iEntriesPerPage detail rows across header records, moving to the
        /// next header when the current one's details run out. Page 3 with 5 per page stops right
        /// after the 10th detail Fetch; page 1 gives 0 and fetches nothing, not even a header.
        /// </summary>
        private void GoToPage(AccpacView viewHeader, AccpacView viewDetail, int iStartPage, int iEntriesPerPage)
        {
            bool bBreak;
            int iStartResults = ((iStartPage - 1) * iEntriesPerPage);
            bBreak = iStartResults > 0;
            int i = 0;
            while (bBreak && viewHeader.Fetch())
            {

                while (bBreak && viewDetail.Fetch())
                {
                    i++;

                    // i is raised before the test, so the loop stops on exactly the
                    // iStartResults-th detail row.
                    if (i >= iStartResults)
                    {
                        bBreak = false;
                        break;
                    }


                }
            }
        }

    }
}
