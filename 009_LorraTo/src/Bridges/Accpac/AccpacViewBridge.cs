/*
 * Base class for portal bridges that work through Accpac views. The constructor builds an SQL
 * Server connection from the options' ConnectDatabaseSettings and keeps it for derived classes.
 * LoadDBLink must be called before DBLink is used; it opens a read-write company link from the
 * options' session. HandleError turns Accpac session errors, or the original exception when the
 * session has none, into a new exception and closes the link, so derived GetOutput methods call it
 * from their catch block and throw the result.
 */
using System;
using LorraTo.Settings.Accpac;
using AccpacCOMAPI;
using LorraTo.Settings;
using LorraTo.Security;
using LorraTo.Bridges.Database;
using System.Data.SqlClient;

namespace LorraTo.Bridges.Accpac
{
    abstract class AccpacViewBridge : APortalBridge
    {
        /// <summary>
        /// Set by LoadDBLink or by derived classes through DBLink; Close closes it only when it is
        /// not null.
        /// </summary>
        private AccpacDBLink mDBLink;
        /// <summary>
        /// Set true by LoadDBLink and exposed read-only through DBLinkOpen.
        /// </summary>
        private bool dbLinkOpen;
        private SqlConnection mCon;

        protected SqlConnection Connection
        {
            get { return mCon; }
        }

        protected AccpacDBLink DBLink
        {
            get { return mDBLink; }
            set { mDBLink = value; }
        }

        protected bool DBLinkOpen
        {
            get { return dbLinkOpen; }
        }

        /// <summary>
        /// Options is cast on every access, so this only works when the bridge was built with
        /// AccpacServerOptions.
        /// </summary>
        protected AccpacServerOptions AccpacOptions
        {
            get
            {
                return (AccpacServerOptions)Options;
            }
        }

        public AccpacViewBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
            BrataVio.ManualConnectionInfo manualConInfo;
            manualConInfo = new BrataVio.ManualConnectionInfo();
            // The same cast in the constructor means a settings object of another type fails here,
            // before any view work starts.
            AccpacServerOptions acOpts = (AccpacServerOptions)opts;
            manualConInfo.DBType = BrataVio.DatabaseType.SQLServer;
            manualConInfo.Location = acOpts.ConnectDatabaseSettings.DatabaseName;
            manualConInfo.Server = acOpts.ConnectDatabaseSettings.ServerName;
            manualConInfo.UserID = acOpts.ConnectDatabaseSettings.DatabaseUsername;
            manualConInfo.Password = acOpts.ConnectDatabaseSettings.DatabasePassword;
            mCon = MSSQLDatabaseHelpers.GetConnection(manualConInfo);
        }

        protected bool LoadDBLink()
        {
            // Returns true whenever OpenDBLink does not throw; a failure surfaces as an exception,
            // never as false.
            mDBLink = AccpacOptions.Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_READWRITE);
            dbLinkOpen = true;
            return true;
        }

        protected Exception HandleError(AccpacView view, Exception ex)
        {
            string s;
            AccpacErrors errors;
            // Errors come from the view's own session once a view has been opened, otherwise from
            // the session in the options.
            if (view != null)
            {
                errors = view.Session.Errors;
            }
            else
            {
                errors = AccpacOptions.Session.Errors;
            }
            // Session errors take precedence over the exception: each is appended with CRLF, and
            // the collection is cleared so later calls do not repeat them.
            if (errors.Count > 0)
            {
                OblaLor.ErrorHandler.N49Error[] ces = OblaLor.ErrorHandler.N49Error.GetErrors(errors);
                string eek = String.Empty;
                foreach (OblaLor.ErrorHandler.N49Error ourEx in ces)
                {
                    eek += ourEx.Error;
                    eek += "\r\n";
                }
                errors.Clear();
                s = eek;
            }
            else
            {
                s = ex.ToString();
            }
            view = null;
            // Closing here means every error path that uses this overload also closes the DB link.
            Close();
            return new Exception(s);
        }

        /// <summary>
        /// Builds the message only from the given errors and clears them; unlike the other overload
        /// it does not close the DB link.
        /// </summary>
        protected Exception HandleError(AccpacErrors errors)
        {
            OblaLor.ErrorHandler.N49Error[] ces = OblaLor.ErrorHandler.N49Error.GetErrors(errors);
            string eek = String.Empty;
            foreach (OblaLor.ErrorHandler.N49Error ourEx in ces)
            {
                eek += ourEx.Error;
                eek += "\r\n";
            }
            errors.Clear();
            return new Exception(eek);
        }

        public override void Close()
        {
            if (mDBLink != null)
            {
                mDBLink.Close();
            }
        }
    }
}
