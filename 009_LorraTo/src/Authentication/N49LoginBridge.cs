/*
 * Handles a login request by reading the password and each LOGINn value from XML/LOGIN into an
 * N49Login credentials object. It first tries Authenticate with no instruction, then with each
 * instruction from GetN49LoginInstructions. The first attempt not returning Failed yields a result
 * document with the ID, plus an empty NEW entry when an instruction matched. A missing document or
 * LOGIN node, or no match, returns the failed LOGIN status document.
 */
using System.Collections.Generic;
using System.Xml;
using LorraTo.Bridges;
using LorraTo.Settings;

namespace LorraTo.Authentication
{
	public class N49LoginBridge : APortalBridge
	{
		private WebConnectSettings opts;
		private AltezoInput input;

		public N49LoginBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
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
				credentials.Password = document.SelectSingleNode("XML/LOGIN/PASSWORD")?.InnerText;

				// The Logins array length comes from N49Login: LOGIN1 fills index 0, and a missing
				// node is stored as an empty string rather than null.
				for (int i = 0; i < credentials.Logins.Length; i++)
				{
					credentials.Logins[i] = document.SelectSingleNode($"XML/LOGIN/LOGIN{i + 1}")?.InnerText ?? string.Empty;
				}

				int result = n49Login.Authenticate(credentials, null);

				if (result != (int)N49LoginStatus.Failed)
				{
					return n49Login.GetN49LoginResultXML(new List<KeyValuePair<string, string>>
					{
						new KeyValuePair<string, string>("ID", result.ToString())
					});
				}

				List<N49LoginInstruction> instructions = n49Login.GetN49LoginInstructions();

				foreach (N49LoginInstruction instruction in instructions)
				{
					// Instructions of type "Default" are not retried here.
					if (instruction.Type == "Default")
					{
						continue;
					}

					result = n49Login.Authenticate(credentials, instruction);

					if (result != (int)N49LoginStatus.Failed)
					{
						return n49Login.GetN49LoginResultXML(new List<KeyValuePair<string, string>>
						{
							new KeyValuePair<string, string>("ID", result.ToString()),
							new KeyValuePair<string, string>("NEW", "")
						});
					}
				}
			}

			return n49Login.GetN49LoginStatusXML(false, "LOGIN");
		}
	}
}
