/*
 * Sends exception reports as mail through MAPIBridge. The subject is the fixed prefix followed by
 * the exception's Source, and the body is the full ExceptionInformation text. If SendMail throws,
 * the failure is shown in an error box instead of propagating.
 */
using System;
using System.Resources;
using OblaLor.N49Logger;
using System.Reflection;
using OblaLor.Tools;

namespace OblaLor
{
	internal class SenderMAPI : IBridgeSender
	{
		private const string SUBJECT_PREFIX = "Exception Information ";
		private const string USE_EMAIL_RESOURCE_ID = "USE_EMAIL";
		private const string RESOURCE_PATH = "OblaLor.N49Logger.LoggerResource";

		private readonly string EMAIL_ADDRESS = "support@vendor.example";
		private string m_use_email = "";
	
		public SenderMAPI()
		{
			// Reads USE_EMAIL from the embedded LoggerResource. The resource must exist in this
			// assembly, or GetString throws.
			ResourceManager rm = new ResourceManager(RESOURCE_PATH,this.GetType().Assembly);
			m_use_email = rm.GetString(USE_EMAIL_RESOURCE_ID);
		}

		public void SendLog(ExceptionInformation exception)
		{
			string subject;
			string body = exception.ToString();
			// With Source "OblaLor" the subject reads "Exception Information OblaLor".
			subject = SUBJECT_PREFIX + exception.Exception.Source;

			MAPIBridge MAPI = new MAPIBridge();
			try
			{
				MAPI.SendMail(EMAIL_ADDRESS, subject, body);
			}
			catch
			{
				N49Tools.ErrorBox("Error could not be sent", string.Empty);
			}
		}
	}
}
