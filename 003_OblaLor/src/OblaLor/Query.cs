/*
 * Collects a table name, column params and where conditions, then turns them into statement text
 * by handing them to the SimpleSelect, Insert, Update, Delete or CreateTable builder. Each build
 * method stores the text, which QueryString and ToString return later, and returns this for
 * chaining. In Accpac mode, the default for new Query(), Insert, Update, Delete and CreateTable
 * first append four audit columns filled from the singleton session. A query built from a raw
 * string, including through the implicit conversion, starts outside Accpac mode.
 */
using System;

namespace OblaLor
{
    public class Query : Entity
    {
        #region Data Members

        /// <summary>
        /// Column definitions matching AddAuditInfo: AUDTUSER char(8) and AUDTORG char(6) agree
        /// with its sizes 8 and 6, and the two decimal(9, 0) columns agree with size 9 and 0
        /// digits.
        /// </summary>
        public const String cCREATESTRING_AUDITINFO = "\"AUDTDATE\" decimal(9, 0) NULL, \"AUDTTIME\" decimal(9, 0) NULL, \"AUDTUSER\" char (8) NULL, \"AUDTORG\"  char (6) NULL";

        public const String cAUDITSTRING_AUDITDATE = "AUDTDATE";

        public const String cAUDITSTRING_AUDTTIME = "AUDTTIME";

        public const String cAUDITSTRING_AUDTUSER = "AUDTUSER";

        public const String cAUDITSTRING_AUDTORG = "AUDTORG";

        public const String cDEFAULT_TABLENAME = "N49DEFAULT";

        /// <summary>
        /// Builder from the most recent build call; each build replaces it.
        /// </summary>
        private OblaLor.QueryBuilder.N49AbstractQuery m_query;

        private String m_strTableName = String.Empty;

        private String m_strQuery = String.Empty;

        /// <summary>
        /// True for new Query() and false for string queries; it decides whether Insert, Update,
        /// Delete and CreateTable add audit columns.
        /// </summary>
        private bool m_bAccpacQuery;

        private bool m_bDistinct;

        /// <summary>
        /// Defaults to false; like OrderBy, it is read only by SimpleSelect when it builds.
        /// </summary>
        private bool m_bAscending;

        private String m_strOrderByField;

        private OblaLor.QueryBuilder.DataParamList m_DataParams;

        private OblaLor.QueryBuilder.WhereConditionList m_WhereConditions;

        #endregion

        public Query()
        {
            m_bAccpacQuery = true;
            m_WhereConditions = new OblaLor.QueryBuilder.WhereConditionList();
            m_DataParams = new QueryBuilder.DataParamList();
        }

        public Query(bool bAccpacQuery)
            : this()
        {
            m_bAccpacQuery = bAccpacQuery;
        }

        /// <summary>
        /// Doesn't chain to this(), so it creates both lists itself.
        /// </summary>
        public Query(String strQuery)
        {
            m_bAccpacQuery = false;
            m_strQuery = strQuery;
            m_WhereConditions = new OblaLor.QueryBuilder.WhereConditionList();
            m_DataParams = new QueryBuilder.DataParamList();
        }

        #region Public Properties

        public String TableName
        {
            get
            {
                return m_strTableName;
            }
            set
            {
                m_strTableName = value;
            }
        }

        public String QueryString
        {
            get
            {
                return m_strQuery;
            }
            set
            {
                m_strQuery = value;
            }
        }

        public bool IsAccpacQuery
        {
            get
            {
                return m_bAccpacQuery;
            }
            set
            {
                m_bAccpacQuery = value;
            }
        }

        public OblaLor.QueryBuilder.DataParamList DataParams
        {
            get
            {
                return m_DataParams;
            }
        }

        public OblaLor.QueryBuilder.WhereConditionList WhereConditions
        {
            get
            {
                return m_WhereConditions;
            }
        }

        public bool Distinct
        {
            get
            {
                return m_bDistinct;
            }
            set
            {
                m_bDistinct = value;
            }
        }

        public String OrderBy
        {
            get
            {
                return m_strOrderByField;
            }
            set
            {
                m_strOrderByField = value;
            }
        }

        public bool OrderAscending
        {
            get
            {
                return m_bAscending;
            }
            set
            {
                m_bAscending = value;
            }
        }

        #endregion

        #region Query Members

        /// <summary>
        /// Lets a string be used where a Query is expected, as in Query q = "SELECT 1"; the result
        /// is a non-Accpac query whose text is that string.
        /// </summary>
        public static implicit operator Query(String strQuery)
        {
            return new Query(strQuery);
        }

        /// <summary>
        /// Unlike the overload below, this one doesn't pass the returned param through
        /// QueryFormatter.
        /// </summary>
        public DataParam AddDataParam()
        {
            return m_DataParams.Add();
        }

        public DataParam AddDataParam(DataParam param)
        {
            // FormatParam changes the same object and returns it: ColumnData "it's " becomes
            // "it''s" and Formatted becomes true. Later ColumnData changes clear that flag again.
            param = QueryFormatter.FormatParam(param);
            return m_DataParams.Add(param);
        }

        public OblaLor.QueryBuilder.WhereCondition AddWhereCondition()
        {
            return m_WhereConditions.Add();
        }

        /// <summary>
        /// A condition whose DataParameter is null throws NullReferenceException in FormatParam
        /// before it is added.
        /// </summary>
        public OblaLor.QueryBuilder.WhereCondition AddWhereCondition(OblaLor.QueryBuilder.WhereCondition whereCond)
        {
            // We need to format this applicable condition.
            whereCond.DataParameter = QueryFormatter.FormatParam(whereCond.DataParameter);
            return m_WhereConditions.Add(whereCond);
        }

        public Query SimpleSelect()
        {
            return this.SimpleSelect(false);
        }

        public Query SimpleSelect(bool bDistinct)
        {
            // OrderAscending and OrderBy are copied at this moment, so they must be set before the
            // call; no audit columns are added for a select.
            m_query = new OblaLor.QueryBuilder.SimpleSelectQuery(bDistinct);
            ((OblaLor.QueryBuilder.SimpleSelectQuery)m_query).Ascending = m_bAscending;
            ((OblaLor.QueryBuilder.SimpleSelectQuery)m_query).OrderBy = m_strOrderByField;
            m_strQuery = m_query.GetQueryString(m_strTableName, m_DataParams, m_WhereConditions);
            return this;
        }

        public Query Insert()
        {
            // AddAuditInfo appends to the same list, so each build call on one Query adds another
            // four audit params; calling Insert twice gives eight.
            if (m_bAccpacQuery)
            {
                m_DataParams = AddAuditInfo(m_DataParams);
            }
            m_query = new OblaLor.QueryBuilder.InsertQuery();
            m_strQuery = m_query.GetQueryString(m_strTableName, m_DataParams, m_WhereConditions);
            return this;
        }

        public Query Update()
        {
            if (m_bAccpacQuery)
            {
                m_DataParams = AddAuditInfo(m_DataParams);
            }
            m_query = new OblaLor.QueryBuilder.UpdateQuery();
            m_strQuery = m_query.GetQueryString(m_strTableName, m_DataParams, m_WhereConditions);
            return this;
        }

        public Query Delete()
        {
            if (m_bAccpacQuery)
            {
                m_DataParams = AddAuditInfo(m_DataParams);
            }
            m_query = new OblaLor.QueryBuilder.DeleteQuery();
            m_strQuery = m_query.GetQueryString(m_strTableName, m_DataParams, m_WhereConditions);
            return this;
        }

        public Query CreateTable()
        {
            if (m_bAccpacQuery)
            {
                m_DataParams = AddAuditInfo(m_DataParams);
            }
            m_query = new OblaLor.QueryBuilder.CreateTableQuery();
            m_strQuery = m_query.GetQueryString(m_strTableName, m_DataParams, m_WhereConditions);
            return this;
        }

        /// <summary>
        /// Empty until a build runs, unless the Query was made from a string.
        /// </summary>
        public override String ToString()
        {
            return m_strQuery;
        }

        public static String FormatStrParam(String strQuery)
        {
            // Doubles each single quote and trims trailing whitespace, so "a'b  " becomes "a''b";
            // a null string throws NullReferenceException.
            return strQuery.Replace("'", "''").TrimEnd(null);
        }

        //Only to be used to insert audit params
        private OblaLor.QueryBuilder.DataParamList AddAuditInfo(OblaLor.QueryBuilder.DataParamList Params)
        {
            // GetInstance creates and opens the session if none exists, so building an Accpac
            // query can trigger sign-on.
            N49Session session = N49Session.GetInstance();
            // The four params are added in the order user, time, date, company. They are added
            // directly, never go through QueryFormatter, and keep CanBeNull true from the default
            // constructor.
            DataParam newParam;
            // Add User info
            newParam = new DataParam();
            newParam.ColumnName = cAUDITSTRING_AUDTUSER;
            newParam.ColumnData = session.UserID;
            newParam.DataType = TypeCode.Char;
            newParam.Size = 8;
            Params.Add(newParam);
            // Add time info
            newParam = new DataParam();
            newParam.ColumnName = cAUDITSTRING_AUDTTIME;
            newParam.ColumnData = OblaLor.Tools.DateFormatter.DateTimeToAccpacTime(DateTime.Now);
            newParam.DataType = TypeCode.Decimal;
            newParam.Size = 9;
            newParam.Digits = 0;
            Params.Add(newParam);
            // Add Date info
            newParam = new DataParam();
            newParam.ColumnName = cAUDITSTRING_AUDITDATE;
            newParam.ColumnData = OblaLor.Tools.DateFormatter.DateTimeToAccpacDate(DateTime.Now);
            newParam.DataType = TypeCode.Decimal;
            newParam.Size = 9;
            newParam.Digits = 0;
            Params.Add(newParam);
            // Add Company info
            newParam = new DataParam();
            newParam.ColumnName = cAUDITSTRING_AUDTORG;
            newParam.ColumnData = session.CompanyID;
            newParam.DataType = TypeCode.Char;
            newParam.Size = 6;
            Params.Add(newParam);
            return Params;
        }
        #endregion
    }
}
