/*
 * Database bridge for Pervasive access. Construction succeeds, but GetOutput and GetQueryString
 * both throw, so every request sent through it ends in an exception.
 */
using System;
using System.Xml;
using LorraTo.Input;
using LorraTo.Settings.Accpac;

namespace LorraTo.Bridges.Database {
	class PervasivePortalBridge : ADatabasePortalBridge {
		public PervasivePortalBridge(AccpacServerOptions opts, AltezoInput input)
			: base(opts, input) {
		}

		public override XmlDocument GetOutput() {
			throw new Exception("The Altezo Portal is not yet implemented for Pervasive Database Access.");
		}

		protected override string GetQueryString() {
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
