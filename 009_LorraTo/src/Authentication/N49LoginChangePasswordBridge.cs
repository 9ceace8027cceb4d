/*
 * Changes a password by authenticating the OLDPASSWORD, the optional ID and the LOGINn values from
 * XML/LOGIN with no instruction. Only when that does not return Failed is the new password applied
 * through ChangePassword. A successful change returns a result document with the authenticated ID.
 * A missing node, failed authentication or failed change all return the failed LOGIN status
 * document.
 */
using System.Collections.Generic;
using System.Xml;
using LorraTo.Bridges;
using LorraTo.Settings;

namespace LorraTo.Authentication
{
	public class N49LoginChangePasswordBridge : APortalBridge
	{
		private WebConnectSettings opts;
		private AltezoInput input;

		public N49LoginChangePasswordBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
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
				N49Login credentials = new N49Login();
				credentials.Password = document.SelectSingleNode("XML/LOGIN/OLDPASSWORD")?.InnerText;

				// A missing or non-numeric ID leaves credentials.ID at its default value.
				if (int.TryParse(document.SelectSingleNode("XML/LOGIN/ID")?.InnerText, out int id))
				{
					credentials.ID = id;
				}

				for (int i = 0; i < credentials.Logins.Length; i++)
				{
					credentials.Logins[i] = document.SelectSingleNode($"XML/LOGIN/LOGIN{i + 1}")?.InnerText ?? string.Empty;
				}

				int result = n49Login.Authenticate(credentials, null);

				if (result != (int)N49LoginStatus.Failed)
				{
					// The password is overwritten only after authentication, so Authenticate sees
					// the old password and ChangePassword receives the new one.
					credentials.Password = document.SelectSingleNode("XML/LOGIN/NEWPASSWORD")?.InnerText;

					if (n49Login.ChangePassword(credentials))
					{
						return n49Login.GetN49LoginResultXML(new List<KeyValuePair<string, string>>
						{
							new KeyValuePair<string, string>("ID", result.ToString())
						});
					}
				}
			}

			return n49Login.GetN49LoginStatusXML(false, "LOGIN");
		}
	}
}
