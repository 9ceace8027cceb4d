/*
 * Opens the system's default mail handler with a new message by building a mailto: URI and passing
 * it to Process.Start.
 */
using System;
using System.Diagnostics;

namespace OblaLor.Web
{	
	public class N49EMailMgr
	{
		private const string cMAILTO = "mailto:";
		private const string cSUBJECT = "?subject=";
		private const string cCOPY = "&cc=";
		private const string cBODY = "&body=";

		public void CreateExternalEmail(string strEmail, string strSubject, string strCopy, string strBody)
		{
			string strCommandLine;

			// Only an empty copy string leaves out the cc part; with an empty copy the URI is
			// mailto:<email>?subject=<subject>&body=<body>.
			if ( strCopy.Equals(string.Empty) )
			{
				strCommandLine = cMAILTO + strEmail + cSUBJECT + strSubject + cBODY + strBody;
			}
			else
			{
				strCommandLine = cMAILTO + strEmail + cSUBJECT + strSubject + cCOPY + strCopy + cBODY + strBody;
			}

			// The text is handed to the shell unchanged; subject and body are not encoded here.
			Process.Start(strCommandLine);
		}
	}
}
