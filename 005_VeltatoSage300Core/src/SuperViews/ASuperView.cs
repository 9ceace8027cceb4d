/*
 * Opens a parent Sage 300 view together with every view it is composed of, through one company
 * database link, and keeps each open view in a dictionary keyed by view ID. A constructor stores
 * the session and link, then calls LoadSuperView, which walks the composite names depth first,
 * opens each view once and composes each parent with its children. Subclasses map DataSourceType
 * values to view IDs by overriding GetViewID, and Dispose releases the view COM objects.
 */
using AccpacCOMAPI;

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace Veltato.Sage300.Core.SuperViews
{
    /// <summary>
	/// Represents a superview record 
	/// </summary>
    public abstract class ASuperView
    {
        #region members

        /// <summary>
        /// Root of the view tree opened by LoadSuperView; set only by the constructors.
        /// </summary>
        private string parentViewId;

        /// <summary>
        /// Opened by the two-argument constructor or supplied by the caller in the three-argument
        /// one; every view is opened through it.
        /// </summary>
        private AccpacDBLink dbLink;

        #endregion members

        #region properties

        public AccpacSession Session { get; set; }

        #region view properties

        public string ParentViewId
        {
            get { return parentViewId; }
        }

        /// <summary>
        /// Filled by AddDataSource and AddView; each view ID appears once, and lookups for absent
        /// IDs throw KeyNotFoundException.
        /// </summary>
        protected Dictionary<string, AccpacView> DataSources { get; set; }

        public AccpacDBLink DBLink
        {
            get { return dbLink; }
        }

        #endregion view properties

        #endregion properties

        #region constructors

        /// <summary>
        /// Takes the shared session from Sage300Session.GetSession, which throws when no session
        /// can be obtained.
        /// </summary>
        public ASuperView(string parentViewId)
            : this(parentViewId, Sage300Session.GetSession())
        { }

        public ASuperView(string parentViewId, AccpacSession session)
        {
            this.parentViewId = parentViewId;
            this.Session = session;

            WritePerformanceLog("Opening DBLink.");

            this.dbLink = this.Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_READWRITE);

            WritePerformanceLog("Opened DBLink.");

            // Created before LoadSuperView fills it. LoadSuperView is virtual, so an override runs
            // here before the derived class's constructor body.
            this.DataSources = new Dictionary<string, AccpacView>();

            WritePerformanceLog("Loading Superview");

            this.LoadSuperView();

            WritePerformanceLog("Superview Loaded.");
        }

        /// <summary>
        /// Uses the given link instead of opening one, so several superviews can share it.
        /// </summary>
        public ASuperView(string parentViewId, AccpacSession session, AccpacDBLink dbLink)
        {
            this.parentViewId = parentViewId;
            this.Session = session;
            this.dbLink = dbLink;

            DataSources = new Dictionary<string, AccpacView>();

            WritePerformanceLog("Loading Superview");

            this.LoadSuperView();

            WritePerformanceLog("Superview Loaded.");
        }

        #endregion constructors

        ~ASuperView()
        {
        }

        #region methods
        public virtual void LoadSuperView()
        {
            AddDataSource(this.parentViewId);
        }

        public AccpacView GetDataSource(DataSourceType dsType)
        {
            // Resolves the type through GetViewID, so it throws when the subclass has no mapping
            // or the view was never opened.
            return this.DataSources[GetViewID(dsType)];
        }

        public AccpacView GetDataSource(string viewID)
        {
            return this.DataSources[viewID];
        }

        public virtual string GetViewID(DataSourceType dsType)
        {
            // Overrides return their own IDs and fall back to this for unmapped types.
            throw new Exception("No data source of type :" + dsType.ToString());
        }

        protected virtual AccpacView GetComposeView(string originalView, string viewId)
        {
            // An empty composite name yields null, which keeps its slot in the compose array.
            if (string.IsNullOrEmpty(viewId))
                return null;
            return this.DataSources[viewId];
        }

        protected void AddView(AccpacView view)
        {
            this.DataSources.Add(view.ViewID, view);
        }

        protected AccpacView GetView(string viewId)
        {
            return this.DataSources[viewId];
        }

        /// <summary>
        /// Opens the data source. If there are any composite views in the data source, the composite
        /// views will also be opened and composed
        /// </summary>
        /// <param name="viewId"></param>
        /// <returns></returns>
        private void AddDataSource(string viewId)
        {
            WritePerformanceLog(string.Format("Adding {0}", viewId));

            // A view already held is skipped, so a view shared by several parents is opened once.
            if (!DataSources.ContainsKey(viewId))
            {
                WritePerformanceLog(string.Format("Opening {0}", viewId));

                AccpacView view;
                this.dbLink.OpenView(viewId, out view);

                WritePerformanceLog(string.Format("Opened {0}", viewId));

                // Added before its composites are visited, so a name that leads back to this view
                // stops at the check above.
                DataSources.Add(viewId, view);

                if (view.CompositeNames.Count == 0)
                    return;

                // open composite views
                List<string> compositeNames = this.GetViewCompositeNames(view);
                foreach (string compositeName in compositeNames)
                {
                    if (!string.IsNullOrEmpty(compositeName))
                    {
                        WritePerformanceLog(string.Format("Getting composite view {0}", compositeName));
                        // Children are opened and composed first, so composition runs bottom up.
                        AddDataSource(compositeName);
                    }
                }

                if (compositeNames.Count > 0)
                {
                    // create a composite array
                    List<object> compViews = new List<object>();
                    WritePerformanceLog("Create composite array.");

                    // Slots follow the composite name order, empty names included: names B, empty,
                    // C give the array B, null, C.
                    foreach (string compositeViewID in compositeNames)
                    {
                        compViews.Add(GetComposeView(viewId,compositeViewID));
                    }

                    object compArray = compViews.ToArray();
                    WritePerformanceLog(string.Format("Composing {0}.",viewId));
                    // Compose takes the array by reference as a single object, hence the boxing
                    // into compArray.
                    view.Compose(ref compArray);
                    WritePerformanceLog("View composed.");
                }
            }
        }

        /// <summary>
        /// Gets the view's composite names as a List
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        public List<string> GetViewCompositeNames(AccpacView view)
        {
            AccpacViewCompositeNames composites = view.CompositeNames;
            List<string> names = new List<string>(); 
            for (int i = 0; i < composites.Count; i++)
            {
                names.Add(composites.Item(i));
            }
            return names;
        }

        /// <summary>
        /// Indicates if the specified data source field contains the
        /// specified attribute.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="fieldName">The field name.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public bool TestFieldAttributes(DataSourceType dataSource, string fieldName, tagFieldAttributeEnum attribute)
        {
            try
            {
                AccpacView view = GetDataSource(dataSource);
                // True when any bit of the given attribute mask is set on the field.
                return (view.Fields[fieldName].Attributes & attribute) != 0;
            }
            catch
            {
                // Any failure, including an unmapped type or unknown field, gives false instead of
                // an exception.
                return false;
            }
        }

        /// <summary>
        /// Indicates if the specified data source field contains the
        /// specified attribute.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="fieldName">The field name.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public bool TestFieldAttributes(AccpacView dataSource, string fieldName, tagFieldAttributeEnum attribute)
        {
            try
            {
                return (dataSource.Fields[fieldName].Attributes & attribute) != 0;
            }
            catch
            {
                return false;
            }
        }
        #endregion methods
        /// <summary>
        /// The body is empty, so every log call in this class has no effect.
        /// </summary>
        protected void WritePerformanceLog(string log, string filename = "c:\\veltato\\Superviewlog.txt")
        {
        }
        public void Dispose()
		{
			// Each held view's COM object is released; afterwards DataSources is null, so any
			// later lookup throws NullReferenceException.
			foreach (KeyValuePair<string, AccpacView> view in this.DataSources)
			{
				Marshal.ReleaseComObject(view.Value);
			}
			this.DataSources.Clear();
			this.DataSources = null;
			GC.SuppressFinalize(this);
		}
    }

    /// <summary>
    /// Adds no GetViewID mapping, so only lookups by view ID string work; lookups by DataSourceType
    /// throw.
    /// </summary>
    public class ConcreteSuperView : ASuperView
    {
        public ConcreteSuperView(string viewId) : base(viewId)
        {
            
        }

        public ConcreteSuperView(AccpacSession ses, string viewId) : base(viewId, ses)
        {

        }

        public ConcreteSuperView(AccpacSession ses, string viewId, AccpacDBLink dbLink) : base(viewId, ses, dbLink)
        {

        }
    }


}
