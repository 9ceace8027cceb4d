/*
 * Completes a password reset by passing the TOKEN and PASSWORD texts from XML/LOGIN straight to
 * ResetPasswordChange and returning its document. Absent child nodes are passed as null. Without a
 * document or LOGIN node, the failed LOGIN status document is returned.
 */
using System.Xml;
using LorraTo.Bridges;
using LorraTo.Settings;

namespace LorraTo.Authentication
{
	public class N49LoginResetPasswordChangeBridge : APortalBridge
	{
		private WebConnectSettings opts;
		private AltezoInput input;

		public N49LoginResetPasswordChangeBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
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
				string token = document.SelectSingleNode("XML/LOGIN/TOKEN")?.InnerText;
				string password = document.SelectSingleNode("XML/LOGIN/PASSWORD")?.InnerText;

				return n49Login.ResetPasswordChange(token, password);
			}

			return n49Login.GetN49LoginStatusXML(false, "LOGIN");
		}
	}
}
