using System;
using System.Data;
namespace OblaLor.Tools
{
    public class AccpacDataRow : Entity, IDataRow
    {
        #region Variables
        public const string cFIELD_AUDTDATE = "AUDTDATE";
        public const string cFIELD_AUDTTIME = "AUDTTIME";
        public const string cFIELD_AUDTUSER = "AUDTUSER";
        public const string cFIELD_AUDTORG = "AUDTORG";
        internal DataRow m_row;
        #endregion

        public AccpacDataRow(DataRow row)
        {
            m_row = row;
        }

        #region Overrides
        /// <summary>
        /// Stamps the four audit columns. The date comes from the session date of the N49Session
        /// singleton rather than from ses, the time comes from the local clock, and the user and
        /// organization come from ses.
        /// </summary>
        public void AdjustAuditInfo(N49Session ses)
        {
            this[cFIELD_AUDTDATE] = DateFormatter.DateTimeToAccpacDate(N49Session.GetInstance().Session.SessionDate);
            this[cFIELD_AUDTTIME] = DateFormatter.DateTimeToAccpacTime(System.DateTime.Now);
            this[cFIELD_AUDTUSER] = ses.Session.UserID;
            this[cFIELD_AUDTORG] = ses.Session.CompanyID;
        }
        /// <summary>
        /// Without a session, the audit date and time both come from the local clock, and the user
        /// and organization columns are set to empty strings.
        /// </summary>
        public void AdjustAuditInfo()
        {
            this[cFIELD_AUDTDATE] = DateFormatter.DateTimeToAccpacDate(DateTime.Now);
            this[cFIELD_AUDTTIME] = DateFormatter.DateTimeToAccpacTime(System.DateTime.Now);
            this[cFIELD_AUDTUSER] = string.Empty;
            this[cFIELD_AUDTORG] = string.Empty;
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Gives eight digits: four for the year, then two each for the month and day.
        /// </summary>
        public static string DataToAccpacDate(DateTime date)
        {
            date.GetDateTimeFormats();
            return date.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Gives nine digits: the 24-hour hour, minutes and seconds as two digits each, then three
        /// digits of milliseconds, so 14:07:09.250 becomes "140709250".
        /// </summary>
        public static string TimeToAccpacTime(DateTime time)
        {
            return time.ToString("HHmmssfff");
        }
        #endregion

        #region Implementation of IDataRow
        /// <summary>
        /// Reads and writes go straight to the wrapped DataRow by column position.
        /// </summary>
        public object this[int index]
        {
            get
            {
                return m_row[index]; ;
            }
            set
            {
                m_row[index] = value;
            }
        }

        /// <summary>
        /// Column lookup by name is passed to the DataRow indexer, which throws if no column has
        /// that name.
        /// </summary>
        public object this[string index]
        {
            get
            {
                return m_row[index]; ;
            }
            set
            {
                m_row[index] = value;
            }
        }

        public bool Update()
        {
            return true;
        }

        public System.Data.DataRow Row()
        {
            return m_row;
        }
        /// <summary>
        /// Counts the columns of the table that owns the wrapped row.
        /// </summary>
        public int FieldCount() { return m_row.Table.Columns.Count; }
        #endregion

        #region Overriden Methods of Object
        /// <summary>
        /// Two wrappers are equal when they wrap the same DataRow. Any argument whose exact type is
        /// not AccpacDataRow, including a subclass, raises an exception, and a null argument fails
        /// at GetType.
        /// </summary>
        public override bool Equals(Object obj)
        {
            if (obj.GetType().Equals(typeof(AccpacDataRow)))
                return this.Row().Equals((obj as AccpacDataRow).Row());
            else
                throw new Exception("Cannot perform Equals comparison with this type.");
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
        /// <summary>
        /// Reports the wrapped row's RowState, which changes as values are written through the
        /// indexers.
        /// </summary>
        public DataRowState State { get { return m_row.RowState; } }
    }
}
