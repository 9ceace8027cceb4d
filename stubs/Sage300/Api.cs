// Stand-in for the Sage 300 COM API (AccpacCOMAPI, session/sign-on managers, container, finder, Raltaza
// types), written from this project's callers. The interfaces are [ComImport] so that `new AccpacSession()`
// and `Compose(new object[]{...})` compile as they do against the real interop assemblies; the coclasses
// are plain managed classes (Session.cs, View.cs) working on SQLite databases (Sage300Stub.StubData).
using System;
using System.Runtime.InteropServices;

namespace System.Runtime.InteropServices
{
    // tagFieldAttributeEnum (linked from 006) carries [TypeIdentifier], which would make it an embedded interop
    // type whose canonical type nothing holds (callers get CS1748). In this assembly that attribute binds to this
    // look-alike instead, so the enum compiles as the ordinary type that the callers use.
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute(params string[] scopeAndIdentifier) { }
    }
}

namespace AccpacCOMAPI
{
    public enum tagDBLinkTypeEnum { DBLINK_COMPANY = 1, DBLINK_SYSTEM = 2, DBLINK_SYS = 3 }
    public enum tagDBLinkFlagsEnum { DBLINK_FLG_NOFLAG = 0, DBLINK_FLG_READONLY = 1, DBLINK_FLG_READWRITE = 2 }
    public enum tagDatabaseSeries { aoDatabasePERVASIVE, aoDatabaseSQL, aoDatabaseORACLE, aoDatabaseDB2, aoDatabaseINGRES }
    public enum tagDistFileType { DF_DYNAMIC }
    public enum tagErrorPriority { SEVERE_ERROR, DBMS_ERROR, SECURITY_ERROR, WARNING, INFO_MESSAGE, ERRPRI_MESSAGE, ERRPRI_WARNING, tagEWARNING }
    public enum tagPrintDestinationEnum { aoPrintDestinationPrinter, aoPrintDestinationPreview }
    public enum tagPrintFormatEnum { }
    public enum tagViewRecordCreateEnum { VIEW_RECORD_CREATE_NOINSERT, VIEW_RECORD_CREATE_INSERT, VIEW_RECORD_CREATE_DELAYKEY }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000001")]
    public interface IAccpacSession
    {
        void Close();
        string CompanyID { get; }
        void CreateObjectHandle(string rotoID, string parameters, out string objPathID, out string clsid, out string progID);
        tagDatabaseSeries DatabaseSeries { get; }
        AccpacErrors Errors { get; }
        bool GetObjectCLSID(string rotoID, tagDistFileType fileType, out string clsid, out string progID);
        AccpacPrintSetup GetPrintSetup(string p1, string p2);
        string GetVersion2();
        void Init(string objectHandle, string appID, string programName, string appVersion);
        bool IsOpened { get; }
        void Open(string userID, string password, string companyID, DateTime sessionDate, int flags, string reserved);
        AccpacDBLink OpenDBLink(tagDBLinkTypeEnum linkType, tagDBLinkFlagsEnum flags);
        AccpacReport ReportSelect(string reportName, string p2, string p3);
        DateTime SessionDate { get; }
        string UserID { get; }
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000002"), CoClass(typeof(AccpacSessionClass))]
    public interface AccpacSession : IAccpacSession { }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000003")]
    public interface AccpacDBLink
    {
        void Close();
        void OpenView(string viewID, out AccpacView view);
        void TransactionBegin(out int level);
        void TransactionCommit(out int level);
        void TransactionRollback(out int level);
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000004")]
    public interface AccpacView
    {
        string ViewID { get; }
        AccpacSession Session { get; }
        AccpacViewFields Fields { get; }
        AccpacViewCompositeNames CompositeNames { get; }
        int Order { get; set; }
        bool Exists { get; }
        void Compose(ref object views);
        void Browse(string filter, bool ascending);
        bool Fetch();
        bool GoTop();
        bool GoBottom();
        bool Read();
        void Insert();
        void Update();
        void Delete();
        void Process();
        void RecordClear();
        void RecordCreate(tagViewRecordCreateEnum mode);
        void RecordGenerate(bool insert);
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000005")]
    public interface AccpacViewFields
    {
        int Count { get; }
        AccpacViewField this[string name] { get; }
        AccpacViewField get_FieldByName(string name);
        AccpacViewField get_FieldByIndex(int index);
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000006")]
    public interface IAccpacViewField
    {
        string Name { get; }
        object Value { get; set; }
        object get_Value(int raw);
        tagFieldAttributeEnum Attributes { get; }
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000007")]
    public interface AccpacViewField : IAccpacViewField { }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000008")]
    public interface AccpacViewCompositeNames
    {
        int Count { get; }
        string Item(int index);
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000009")]
    public interface AccpacErrors
    {
        int Count { get; }
        void Clear();
        string Item(int index);
        void Get(int index, ref string description, ref tagErrorPriority priority, ref string source, ref string p4, ref string p5, ref int p6);
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A00000A")]
    public interface AccpacPrintSetup
    {
        tagPrintDestinationEnum Destination { get; set; }
        string DeviceName { get; set; }
        tagPrintFormatEnum Format { get; set; }
        int Orientation { get; set; }
        string OutputName { get; set; }
        string PrintDir { get; set; }
    }

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A00000B")]
    public interface AccpacReport
    {
        tagPrintDestinationEnum Destination { get; set; }
        int NumOfCopies { get; set; }
        void PrintReport();
        void PrinterSetup(AccpacPrintSetup setup);
        void ReInit();
        bool SetParam(string name, string value);
    }
}

namespace AccpacSessionManager
{
    using AccpacCOMAPI;

    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000010"), CoClass(typeof(AccpacSessionMgrClass))]
    public interface AccpacSessionMgr
    {
        string AppID { get; set; }
        string AppVersion { get; set; }
        string ProgramName { get; set; }
        bool ForceNewSignon { get; set; }
        void CreateSession(string objectHandle, ref int signonID, ref AccpacSession session);
        void Signoff(int signonID);
    }
}

namespace AccpacSignonManager
{
    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000011"), CoClass(typeof(AccpacSignonMgrClass))]
    public interface AccpacSignonMgr
    {
        int RegisterSignon(string userID, string password, string companyID, string companyName, DateTime sessionDate);
    }
}

namespace AccpacContainer
{
    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000012")]
    public interface IAccpacContainerObject
    {
        void Init(string clsid, string progID, string objPathID, string p4, string p5);
        void Show(int hwnd);
        void Close();
    }

    /// <summary>
    /// Init, Show and Close do nothing in this stub, so no Sage 300 screen opens, unlike the real
    /// container object, which shows one.
    /// </summary>
    public class AccpacContainerObjectClass : IAccpacContainerObject
    {
        public void Init(string clsid, string progID, string objPathID, string p4, string p5) { }
        public void Show(int hwnd) { }
        public void Close() { }
    }
}

namespace AccpacFinder
{
    public enum tagInitKeyType { KEY_VALUE_AS_INIT_KEY }
}

namespace RaltazaCOMAPI
{
    // Only named by 001_QuaveTia as bases, parameter and return types; it calls no member of them.
    public enum tagFieldAttributeEnum { }
    public enum tagFieldTypeEnum { }
    public enum tagFieldPresentationTypeEnum { }
    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000020")] public interface RaltazaSession { }
    [ComImport, Guid("6C7C2A01-3B1E-4D2A-9A51-0F5E8A000021")] public interface IRaltazaField { }
}
