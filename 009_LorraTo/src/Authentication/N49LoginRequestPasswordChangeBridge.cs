/*
 * Starts a password reset by reading EMAIL and each LOGINn value from XML/LOGIN. It returns
 * whatever document RequestPasswordChange builds from them, with no authentication beforehand.
 * Without a document or LOGIN node it returns the failed LOGIN status document.
 */
using System.Xml;
using LorraTo.Bridges;
using LorraTo.Settings;

namespace LorraTo.Authentication
{
	public class N49LoginRequestPasswordChangeBridge : APortalBridge
	{
		private WebConnectSettings opts;
		private AltezoInput input;

		public N49LoginRequestPasswordChangeBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
		{
			this.opts = opts;
			this.input = input;
		}

		public override void Close()
		{
		}

		public override XmlDocument GetOutput()
		{
			N49Login n49Login = new N49Login(this.opts.DatabaseSettings);

			XmlDocument document = this.input.GetDocument();

			if (document != null && document.SelectSingleNode("XML/LOGIN") != null)
			{
				// The credentials object here only carries the email and a Logins array of the
				// size N49Login defines.
				N49Login credentials = new N49Login();
				credentials.Email = document.SelectSingleNode("XML/LOGIN/EMAIL")?.InnerText;

				for (int i = 0; i < credentials.Logins.Length; i++)
				{
					credentials.Logins[i] = document.SelectSingleNode($"XML/LOGIN/LOGIN{i + 1}")?.InnerText ?? string.Empty;
				}

				return n49Login.RequestPasswordChange(credentials.Email, credentials.Logins);
			}

			return n49Login.GetN49LoginStatusXML(false, "LOGIN");
		}
	}
}
