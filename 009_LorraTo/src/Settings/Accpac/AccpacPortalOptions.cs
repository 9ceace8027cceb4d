/*
 * Settings type whose Save, Start and Stop overrides are all empty, so none of them touches the
 * settings file.
 */
using LorraTo.Security;

namespace LorraTo.Settings.Accpac
{
	internal class AccpacPortalOptions : WebConnectSettings
	{
		public AccpacPortalOptions(WebConnectSettingsType type) : base(type)
		{
		}

		public override void Save()
		{
		}

		public override void Start()
		{
		}

		public override void Stop()
		{
		}
	}
}
