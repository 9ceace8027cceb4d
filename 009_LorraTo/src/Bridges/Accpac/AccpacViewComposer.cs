/*
 * Opens and composes an Accpac view together with the related views it needs, driven by
 * ViewCompositions.xml. That file holds one section per version number reported by N49Session.
 * Each view id's node lists the ids to compose with, separated by semicolons, with NULL marking an
 * empty slot. ComposeView first loads every view reachable from the starting one, depth first,
 * caching them by id in loadedViews, and then calls Compose on each loaded view with its list.
 * HasHeader and GetHeader read an optional header attribute on a view's node and return the
 * matching view, reusing a cached one when present.
 */
using System;
using System.Collections;
using System.Linq;
using AccpacCOMAPI;
using System.Data.SqlClient;
using System.Xml;

namespace LorraTo.Bridges.Accpac
{
    public class AccpacViewComposer
    {

        private const string FILE_VIEWCOMPOSITIONS = "ViewCompositions.xml";
        private const string NODE_VIEWIDS = "VIEWS";
        private const string NODE_COMPOSEVIEWS = "REQUIREDVIEWS";
        private const char VIEWCOMPOSITION_SEPARATOR = ';';

        private const string ATTRIBUTE_HEADER = "header";

        /// <summary>
        /// Maps each view id to its opened AccpacView. loadViews, getViewComposition and GetHeader
        /// all share it, so each id is opened once per composer.
        /// </summary>
        private Hashtable loadedViews;
        /// <summary>
        /// Views in the order they were loaded; ComposeView composes them in this same order.
        /// </summary>
        private ArrayList viewsToCompose;

        public AccpacViewComposer()
        {
            loadedViews = new Hashtable();
            viewsToCompose = new ArrayList();
        }

        public void ComposeView(AccpacDBLink dbLink, AccpacView viewToCompose)
        {
            var viewId = viewToCompose.ViewID;
            // Hashtable.Add throws on a duplicate key, so ComposeView can run only once per view
            // id on a given composer.
            loadedViews.Add(viewId, viewToCompose);

            viewsToCompose.Add(viewToCompose);

            //now load all the other views using the viewsToCompose as the init list
            loadViews(dbLink, viewToCompose.Session, viewToCompose.ViewID);

            //now go back through and compose the views
            foreach (AccpacView view in viewsToCompose)
            {
                object[] composeViews;
                // The list is rebuilt from the file, with views taken from the cache filled by
                // loadViews; NULL entries become null elements so positions match the list.
                composeViews = getViewComposition(dbLink, view.Session, view.ViewID);
                if (composeViews.Length > 0)
                {
                    object composingViews = composeViews;
                    try
                    {
                        // Compose receives the array by reference as an object; an exception from
                        // it is swallowed and the loop moves on to the next view.
                        view.Compose(ref composingViews);
                    }
                    catch
                    {

                    }
                }
            }
        }

        public bool HasHeader(AccpacView view)
        {
            var viewIdNode = GetViewIdNode(view.ViewID);
            if (viewIdNode == null)
            {
                return false;
            }
            // True only when the view has a node under the current version and that node carries a
            // header attribute.
            return viewIdNode.Attributes[ATTRIBUTE_HEADER] != null;
        }

        public AccpacView GetHeader(AccpacDBLink dbLink, AccpacView view)
        {
            if (HasHeader(view))
            {
                var viewIdNode = GetViewIdNode(view.ViewID);
                var headerViewId = viewIdNode.Attributes[ATTRIBUTE_HEADER].InnerText;
                AccpacView headerView;
                // A header view already loaded by ComposeView is reused; otherwise it is opened
                // fresh and is not added to the cache.
                if (loadedViews.Contains(headerViewId))
                {
                    headerView = (AccpacView)loadedViews[headerViewId];
                }
                else
                {
                    headerView = getView(dbLink, view.Session, headerViewId);
                }

                return headerView;
            }
            return null;
        }

        //will recursively go down a branch
        private void loadViews(AccpacDBLink dbLink, AccpacSession accpacSession, string viewToCompose)
        {
            string[] viewIds = getViewIdsForViewComposition(viewToCompose);
            foreach (string viewId in viewIds)
            {
                AccpacView view;

                if (viewId.Equals("NULL"))
                {
                    view = null; //no header, so we will add null to the array still
                }
                else
                {
                    // Hashtable's indexer returns null for a missing key instead of throwing,
                    // which the null check below relies on.
                    view = (AccpacView)loadedViews[viewId];
                    if (view == null)
                    {
                        //if the view is null, we haven't added it
                        view = getView(dbLink, accpacSession, viewId);
                        //clear it out before adding it to the hashtable
                        view.RecordClear();
                        loadedViews.Add(viewId, view);
                        viewsToCompose.Add(view);

                        //now get it's subcomposed views
                        loadViews(dbLink, accpacSession, viewId);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the array passed to Compose: one entry per listed id in file order, null for
        /// NULL, and a freshly opened view for any id not in the cache.
        /// </summary>
        private object[] getViewComposition(AccpacDBLink dbLink, AccpacSession ses, string viewToCompose)
        {
            var viewsToCompose = new ArrayList();
            string[] viewIds = getViewIdsForViewComposition(viewToCompose);
            foreach (string viewId in viewIds)
            {
                AccpacView view;
                if (viewId.Equals("NULL"))
                {
                    view = null; //no header, so we will add null to the array still
                }
                else
                {
                    view = (AccpacView)loadedViews[viewId];
                    if (view == null)
                    {
                        view = getView(dbLink, ses, viewId);
                    }
                }

                viewsToCompose.Add(view);
            }
            return viewsToCompose.ToArray();
        }

        private AccpacView getView(AccpacDBLink dbLink, AccpacSession ses, string viewId)
        {
            AccpacView accpacView;
            try
            {
                // If OpenView throws, the session errors, or the exception text when there are
                // none, are rethrown as a plain Exception.
                dbLink.OpenView(viewId, out accpacView);
            }
            catch (System.Exception ex)
            {
                string errors = HandleErrors(ex, ses);
                accpacView = null;
                throw new System.Exception(errors);
            }

            return accpacView;
        }

        private string HandleErrors(Exception ex, AccpacSession ses)
        {
            var retVal = string.Empty;
            AccpacErrors errors = ses.Errors;

            // Session errors replace the exception text when present, and the collection is
            // cleared afterwards.
            if (errors != null && errors.Count > 0)
            {
                OblaLor.ErrorHandler.N49Error[] ces = OblaLor.ErrorHandler.N49Error.GetErrors(errors);
                foreach (OblaLor.ErrorHandler.N49Error ourEx in ces)
                {
                    retVal += ourEx.Error;
                    retVal += "\r\n";
                }
                errors.Clear();
            }
            else
            {
                retVal += ex.ToString();
            }
            return retVal;
        }

        /// <summary>
        /// A missing node or empty text gives an empty array, so nothing is composed; text A;NULL;B
        /// splits into three ids.
        /// </summary>
        private string[] getViewIdsForViewComposition(string viewToCompose)
        {
            XmlNode viewIdNode = GetViewIdNode(viewToCompose);

            var viewIds = new string[0];
            if (viewIdNode != null)
            {
                if (!String.IsNullOrEmpty(viewIdNode.InnerText))
                {
                    viewIds = viewIdNode.InnerText.Split(VIEWCOMPOSITION_SEPARATOR);
                }
            }
            return viewIds;
        }

        private XmlNode GetViewIdNode(string viewId)
        {
            // The file is loaded by relative name on every call, so it resolves against the
            // current directory, and HasHeader followed by GetHeader reads it twice.
            var doc = new XmlDocument();
            doc.Load(FILE_VIEWCOMPOSITIONS);
            System.Xml.XmlNode root = doc.DocumentElement;

            // Nodes live under a child named VERSION followed by the session version number; when
            // that child is absent the next line throws.
            System.Xml.XmlNode versionView = root.SelectSingleNode("VERSION" + OblaLor.N49Session.GetVersionNumber());
            System.Xml.XmlNode viewIdNode = versionView.SelectSingleNode(viewId);
            return viewIdNode;
        }
    }
}
