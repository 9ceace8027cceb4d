/*
 * Builds a multi-line text report of an exception for logging. Both constructors go through ctor,
 * which formats each labelled field once. The fields come from the exception, the application's
 * product name and version, and the current time. When N49Session.IsSessionOpen is true, they also
 * include the session's version, database series, user and company. ToString assembles the fields
 * through CreateExceptionMessage on its first call and caches the result, so later session or
 * clock changes never show.
 */
using System;

namespace OblaLor.N49Logger
{
	/// <summary>
	/// Summary description for ExceptionInformation.
	/// </summary>
	public class ExceptionInformation
	{
		#region Constants
			
		private const string cPRODUCTNAME		= "Product Name: ";
		private const string cPRODUCTVERSION	= "Product Version: ";
		private const string cEXCEPTIONINFO		= "Exception string: ";
		private const string cACCPACVERSION		= "Accpac Version: ";
		private const string cDATETIME			= "Date and Time: ";	
		private const string cDATABASETYPE		= "Database Type: ";
		private const string cOTHERMESSAGE		= "Other: ";
		private const string cUSER				= "User: ";
		private const string cORGID				= "OrgID: ";

		#endregion
		#region Members

		private Exception m_exception;
				
		private string	m_strException			= string.Empty;
		private string	m_strProductName		= string.Empty;
		private string	m_strProductVersion		= string.Empty;
		private string	m_strDatabaseType		= string.Empty;
		private string	m_strDate				= string.Empty;
		private string	m_strMessage			= string.Empty;		
		private string  m_strExceptionInfo		= string.Empty;
		private string	m_strAccpacVersion		= string.Empty;
		private string	m_strUser				= string.Empty;
		private string	m_strOrgID				= string.Empty;

		#endregion
		#region Construct/Destruct
		public ExceptionInformation(Exception exception)
		{
			ctor(exception, "");
		}

		public ExceptionInformation(Exception exception, string strMessage)
		{
			ctor(exception, strMessage);
		}
		#endregion
		#region Properties
		public Exception Exception
		{
			get { return m_exception; }
		}	
		#endregion
		#region Overridden

		public override string ToString()
		{
			// An empty cache means nothing has been built yet. CreateExceptionMessage always
			// returns at least line breaks, so it runs at most once.
			if(m_strExceptionInfo == "")			
			{
				m_strExceptionInfo = CreateExceptionMessage();
			}
			return m_strExceptionInfo;
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Joins the fields with CRLF. Product name, version and date always come first, and
		/// optional lines appear only when set. The exception text comes last, followed by a
		/// trailing CRLF, so with no session and no message the result is four lines.
		/// </summary>
		private string CreateExceptionMessage()
		{
			string strMessage = m_strProductName;
			strMessage += "\r\n";
			strMessage += m_strProductVersion;
			strMessage += "\r\n";
			strMessage += m_strDate;

			if(!m_strAccpacVersion.Equals(string.Empty))
			{
				strMessage += "\r\n";			
				strMessage += m_strAccpacVersion;
			}
			if(!m_strMessage.Equals(string.Empty))
			{
				strMessage += "\r\n";
				strMessage += m_strMessage;
			}
			if(!m_strUser.Equals(string.Empty))
			{
				strMessage += "\r\n";
				strMessage += m_strUser;
			}
			if(!m_strOrgID.Equals(string.Empty))
			{
				strMessage += "\r\n";
				strMessage += m_strOrgID;
			}

			strMessage += "\r\n";
			strMessage += m_strException;
			strMessage += "\r\n";						

			return strMessage;
		}

		private void ctor(Exception exception, string strMessage)
		{		
			// exception must not be null. Its ToString output, which includes the stack trace,
			// becomes the last block of the report.
			m_strException	 = cEXCEPTIONINFO + exception.ToString();
			m_strProductName = cPRODUCTNAME + System.Windows.Forms.Application.ProductName;
			m_strProductVersion = cPRODUCTVERSION + System.Windows.Forms.Application.ProductVersion;
			m_strDate		 = cDATETIME + DateTime.Now;
			
			// Session fields are filled only when a session is open. Otherwise they stay empty and
			// CreateExceptionMessage leaves their lines out.
			if(N49Session.IsSessionOpen )
			{
				m_strAccpacVersion = cACCPACVERSION + N49Session.GetInstance().Session.GetVersion2();
				m_strDatabaseType = cDATABASETYPE + GetDBType(N49Session.GetInstance().Session.DatabaseSeries);
				m_strUser = cUSER + N49Session.GetInstance().UserID;
				m_strOrgID = cORGID + N49Session.GetInstance().Session.CompanyID;
			}
			// A message of only whitespace counts as none, so "  " adds no Other line.
			if(!strMessage.Trim().Equals(string.Empty))
			{
				m_strMessage = cOTHERMESSAGE + strMessage;
			}
			m_exception = exception;

		}

		/// <summary>
		/// DB2, INGRES, ORACLE and PERVASIVE map to BrataVio.DatabaseType members of the same name,
		/// and SQL maps to MSSQL. Any other series falls back to its own enum name.
		/// </summary>
		private string GetDBType(AccpacCOMAPI.tagDatabaseSeries tagDatabaseSeries)
		{
			switch(tagDatabaseSeries)
			{
				case AccpacCOMAPI.tagDatabaseSeries.aoDatabaseDB2:
					return BrataVio.DatabaseType.DB2.ToString();				
				case AccpacCOMAPI.tagDatabaseSeries.aoDatabaseINGRES:
					return BrataVio.DatabaseType.INGRES.ToString();				
				case AccpacCOMAPI.tagDatabaseSeries.aoDatabaseORACLE:
                    return BrataVio.DatabaseType.ORACLE.ToString();				
				case AccpacCOMAPI.tagDatabaseSeries.aoDatabasePERVASIVE:
					return BrataVio.DatabaseType.PERVASIVE.ToString();				
				case AccpacCOMAPI.tagDatabaseSeries.aoDatabaseSQL:
					return BrataVio.DatabaseType.MSSQL.ToString();				
				default:
					return tagDatabaseSeries.ToString();				
			}
			
		}

		#endregion
	}
}
