// Stand-in for the Sage 300 COM API, written from this project's callers: sessions, sign-on and session
// managers, errors, DB links, print setup and reports, and the finder. Views are in View.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using AccpacCOMAPI;
using Sage300Stub;

namespace AccpacCOMAPI
{
    public class AccpacSessionClass : AccpacSession
    {
        private readonly ErrorList errors = new ErrorList();
        private string appID, programName, appVersion;

        public string UserID { get; private set; }
        public string CompanyID { get; private set; }
        public DateTime SessionDate { get; private set; }
        public bool IsOpened { get; private set; }
        public AccpacErrors Errors { get { return errors; } }
        /// <summary>
        /// Always SQL in this stub, whatever database lies behind the session, whereas Sage 300
        /// reports the series of the company's database.
        /// </summary>
        public tagDatabaseSeries DatabaseSeries { get { return tagDatabaseSeries.aoDatabaseSQL; } }

        public void Init(string objectHandle, string appID, string programName, string appVersion)
        {
            this.appID = appID;
            this.programName = programName;
            this.appVersion = appVersion;
        }

        /// <summary>Signs on when the company's database exists and the user and password are in users.txt.</summary>
        public void Open(string userID, string password, string companyID, DateTime sessionDate, int flags, string reserved)
        {
            string problem = Signon.Check(userID, password, companyID);
            if (problem != null)
                throw errors.Fail(problem, tagErrorPriority.SECURITY_ERROR);
            UserID = userID.Trim().ToUpperInvariant();
            CompanyID = companyID.Trim().ToUpperInvariant();
            SessionDate = sessionDate;
            IsOpened = true;
        }

        public void Close() { IsOpened = false; }

        public AccpacDBLink OpenDBLink(tagDBLinkTypeEnum linkType, tagDBLinkFlagsEnum flags)
        {
            if (!IsOpened)
                throw errors.Fail("The session is not open.");
            string db = linkType == tagDBLinkTypeEnum.DBLINK_COMPANY ? CompanyID : ViewMap.SystemDatabase;
            try
            {
                return new DBLink(this, db, flags == tagDBLinkFlagsEnum.DBLINK_FLG_READONLY);
            }
            catch (Exception e)
            {
                throw errors.Fail("Cannot open database " + db + ". " + e.Message, tagErrorPriority.DBMS_ERROR);
            }
        }

        public string GetVersion2() { return appVersion ?? ""; }

        /// <summary>
        /// Ignores both arguments and returns a new empty print setup on each call.
        /// </summary>
        public AccpacPrintSetup GetPrintSetup(string p1, string p2) { return new PrintSetup(); }

        public AccpacReport ReportSelect(string reportName, string p2, string p3) { return new Report(reportName); }

        public void CreateObjectHandle(string rotoID, string parameters, out string objPathID, out string clsid, out string progID)
        {
            GetObjectCLSID(rotoID, tagDistFileType.DF_DYNAMIC, out clsid, out progID);
            objPathID = CompanyID + "/" + rotoID;
        }

        /// <summary>
        /// Always returns true and ignores fileType: the CLSID is a GUID made from the MD5 hash of
        /// "Accpac." plus rotoID, so a given rotoID always gives the same CLSID.
        /// </summary>
        public bool GetObjectCLSID(string rotoID, tagDistFileType fileType, out string clsid, out string progID)
        {
            progID = "Accpac." + rotoID;
            clsid = "{" + new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(progID))) + "}";
            return true;
        }
    }
}

namespace AccpacSessionManager
{
    public class AccpacSessionMgrClass : AccpacSessionMgr
    {
        public string AppID { get; set; }
        public string AppVersion { get; set; }
        public string ProgramName { get; set; }
        public bool ForceNewSignon { get; set; }

        /// <summary>Opens a session for a registered sign-on; signon id 0 takes the latest registered one.</summary>
        public void CreateSession(string objectHandle, ref int signonID, ref AccpacSession session)
        {
            string[] s = Signon.Get(ref signonID);
            if (s == null)
                throw new COMException("No sign-on is registered.", unchecked((int)0x80004005));
            var ses = new AccpacSessionClass();
            ses.Init(objectHandle, AppID, ProgramName, AppVersion);
            ses.Open(s[0], s[1], s[2], DateTime.Today, 0, "");
            session = ses;
        }

        public void Signoff(int signonID) { Signon.Remove(signonID); }
    }
}

namespace AccpacSignonManager
{
    public class AccpacSignonMgrClass : AccpacSignonMgr
    {
        /// <summary>
        /// The company name and session date are not kept, so a session later created from this
        /// sign-on always takes today as its date.
        /// </summary>
        public int RegisterSignon(string userID, string password, string companyID, string companyName, DateTime sessionDate)
        {
            string problem = Signon.Check(userID, password, companyID);
            if (problem != null)
                throw new COMException(problem, unchecked((int)0x80004005));
            return Signon.Add(userID, password, companyID);
        }
    }
}

namespace AccpacFinder
{
    /// <summary>Takes the first record of the view matching InitKeyValue (on the first key field) and Filter.</summary>
    public class ViewFinder
    {
        public AccpacSession Session { get; set; }
        public string ViewID { get; set; }
        public string Filter { get; set; }
        public string InitKeyValue { get; set; }
        public tagInitKeyType InitKeyType { get; set; }
        public int[] DisplayFieldIDs { get; set; }
        public int[] ReturnFieldIDs { get; set; }
        public dynamic ReturnFieldValues { get; private set; }

        /// <summary>
        /// Opens no finder window for the user to choose from, unlike the Sage 300 finder.
        /// DisplayFieldIDs and InitKeyType are never read, and ReturnFieldIDs count from 1.
        /// </summary>
        public bool Finder()
        {
            AccpacDBLink link = Session.OpenDBLink(tagDBLinkTypeEnum.DBLINK_COMPANY, tagDBLinkFlagsEnum.DBLINK_FLG_READONLY);
            try
            {
                AccpacView view;
                link.OpenView(ViewID, out view);
                string filter = Filter ?? "";
                if (!string.IsNullOrEmpty(InitKeyValue))
                {
                    string key = view.Fields.get_FieldByIndex(((View)view).KeyFields(0)[0]).Name;
                    filter = key + " >= \"" + InitKeyValue.Replace("\"", "") + "\"" + (filter.Trim().Length > 0 ? " AND (" + filter + ")" : "");
                }
                view.Browse(filter, true);
                if (!view.Fetch())
                    return false;
                object[] values = (ReturnFieldIDs ?? new int[0]).Select(id => view.Fields.get_FieldByIndex(id - 1).Value).ToArray();
                // One return field gives its value itself, several give them as an array.
                ReturnFieldValues = values.Length == 1 ? values[0] : values;
                return true;
            }
            finally
            {
                link.Close();
            }
        }
    }
}

namespace Sage300Stub
{
    /// <summary>Users (users.txt: "USER PASSWORD" a line) and the sign-ons registered with the sign-on manager.</summary>
    internal static class Signon
    {
        private static readonly Dictionary<int, string[]> signons = new Dictionary<int, string[]>();
        private static int last;

        public static string Check(string user, string password, string company)
        {
            user = (user ?? "").Trim();
            password = (password ?? "").Trim();
            bool known = File.ReadAllLines(StubData.SettingsFile("users.txt"))
                .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Any(p => p.Length == 2 && p[0][0] != '#' && p[0].Equals(user, StringComparison.OrdinalIgnoreCase)
                    && p[1].Equals(password, StringComparison.OrdinalIgnoreCase));
            if (!known)
                return "Invalid sign-on information: user ID or password is incorrect.";
            if (!StubData.Exists(company) || company.Trim().Equals(ViewMap.SystemDatabase, StringComparison.OrdinalIgnoreCase))
                return "Company " + company + " does not exist.";
            return null;
        }

        public static int Add(string user, string password, string company)
        {
            lock (signons)
            {
                signons[++last] = new[] { user, password, company };
                return last;
            }
        }

        public static string[] Get(ref int id)
        {
            lock (signons)
            {
                if (id == 0)
                    id = last;
                string[] s;
                return signons.TryGetValue(id, out s) ? s : null;
            }
        }

        public static void Remove(int id) { lock (signons) signons.Remove(id); }
    }

    internal class ErrorList : AccpacErrors
    {
        private readonly List<Tuple<string, tagErrorPriority, string>> list = new List<Tuple<string, tagErrorPriority, string>>();

        public int Count { get { return list.Count; } }
        public void Clear() { list.Clear(); }
        public string Item(int index) { return At(index).Item1; }
        public tagErrorPriority GetPriority(int index) { return At(index).Item2; }

        public void Get(int index, ref string description, ref tagErrorPriority priority, ref string source, ref string p4, ref string p5, ref int p6)
        {
            var e = At(index);
            description = e.Item1;
            priority = e.Item2;
            source = e.Item3;
            p4 = p5 = "";
            p6 = 0;
        }

        private Tuple<string, tagErrorPriority, string> At(int index)
        {
            if (index < 0 || index >= list.Count)
                throw new ArgumentException();
            return list[index];
        }

        public COMException Fail(string message, tagErrorPriority priority = tagErrorPriority.SEVERE_ERROR, string source = "Sage300Stub")
        {
            list.Add(Tuple.Create(message, priority, source));
            return new COMException(message, unchecked((int)0x80004005));
        }
    }

    internal class DBLink : AccpacDBLink
    {
        internal readonly AccpacSessionClass Session;
        internal readonly ErrorList Errors;
        internal readonly bool ReadOnly;
        internal Mono.Data.Sqlite.SqliteConnection Connection;
        internal Mono.Data.Sqlite.SqliteTransaction Transaction;
        private int level;

        public DBLink(AccpacSessionClass session, string database, bool readOnly)
        {
            Session = session;
            Errors = (ErrorList)session.Errors;
            ReadOnly = readOnly;
            Connection = StubData.Open(database);
        }

        public void OpenView(string viewID, out AccpacView view)
        {
            ViewMap map = ViewMap.Find(viewID);
            if (map == null)
                throw Errors.Fail("View " + viewID + " cannot be opened: the stand-in has no table for it.");
            try
            {
                view = new View(this, map);
            }
            catch (Exception e)
            {
                throw Errors.Fail("View " + viewID + " cannot be opened. " + e.Message, tagErrorPriority.DBMS_ERROR);
            }
        }

        public void TransactionBegin(out int level)
        {
            if (this.level++ == 0)
                Transaction = Connection.BeginTransaction();
            level = this.level;
        }

        public void TransactionCommit(out int level)
        {
            if (this.level > 0 && --this.level == 0)
            {
                Transaction.Commit();
                Transaction = null;
            }
            level = this.level;
        }

        public void TransactionRollback(out int level)
        {
            if (Transaction != null)
                Transaction.Rollback();
            Transaction = null;
            level = this.level = 0;
        }

        public void Close()
        {
            if (Connection != null)
                Connection.Dispose();
            Connection = null;
        }
    }

    internal class PrintSetup : AccpacPrintSetup
    {
        public tagPrintDestinationEnum Destination { get; set; }
        public string DeviceName { get; set; }
        public tagPrintFormatEnum Format { get; set; }
        public int Orientation { get; set; }
        public string OutputName { get; set; }
        public string PrintDir { get; set; }
    }

    /// <summary>A report "prints" as a text file naming the report and its parameters, in PrintDir (or the data folder).</summary>
    internal class Report : AccpacReport
    {
        private readonly string name;
        private readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        private AccpacPrintSetup setup = new PrintSetup();

        public Report(string name) { this.name = name; NumOfCopies = 1; }
        public tagPrintDestinationEnum Destination { get; set; }
        public int NumOfCopies { get; set; }
        public void PrinterSetup(AccpacPrintSetup setup) { this.setup = setup; }
        public void ReInit() { parameters.Clear(); }
        public bool SetParam(string name, string value) { parameters[name] = value; return true; }

        public void PrintReport()
        {
            string dir = string.IsNullOrEmpty(setup.PrintDir) ? StubData.Folder : setup.PrintDir;
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, (string.IsNullOrEmpty(setup.OutputName) ? name : setup.OutputName) + ".txt");
            File.WriteAllLines(file, new[] { "Report " + name + " x" + NumOfCopies + " to " + setup.Destination + " " + setup.DeviceName }
                .Concat(parameters.Select(p => p.Key + " = " + p.Value)));
        }
    }
}
