/*
 * Applies an UPDATE to an ODBC data source from an AltezoCommand input. GetOutput rejects the
 * request if editing is off or if the view or any field is not approved. It then builds the SQL
 * through GetQueryString, runs it on a new connection and returns the base class's success XML
 * with the affected row count.
 */
using OblaLor.Tools;
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Xml;
using LorraTo.Input;
using LorraTo.Security;
using Encryptor = LorraTo.Security.Encryptor;
using LorraTo.Settings;
using LorraTo.Settings.ODBC;

namespace LorraTo.Bridges.Database {
	class OdbcUpdater : ADatabasePortalBridge {

		/// <summary>
		/// The cast throws InvalidCastException if Options holds another settings type.
		/// </summary>
		private ODBCSettings Settings { get { return (ODBCSettings)Options; } }

		public OdbcUpdater(WebConnectSettings opts, AltezoInput input)
			: base(opts, input) {
		}

		public override XmlDocument GetOutput() {
            AltezoCommand update = (AltezoCommand)Input;

			if (!Options.AllowEditing)
				throw new Exception("Editing is not allowed in this Altezo Connect set up.");

			// An empty list means the view and every requested field were approved.
			List<string> unallowedViewFields = VerifyValidViewAndFields(update);

			if (unallowedViewFields.Count > 0)
				throw new Exception("Update command contains a view and/or fields that have not been approved for updating. (" + string.Join(",", unallowedViewFields.ToArray()) + ")");

			try {

				string sql = GetQueryString();

				int resultsCount = 0;

				using (OdbcConnection con = new OdbcConnection(Settings.GetConnectionString())) {
					using (OdbcCommand cmd = new OdbcCommand(sql, con)) {

						con.Open();

						// ExecuteNonQuery returns the number of rows affected, which becomes the
						// success count.
						resultsCount = cmd.ExecuteNonQuery();
					}
				}

				return GetSuccessXml(resultsCount);

			} catch (Exception ex) {
				throw ex;
			}
		}

		protected override string GetQueryString() {
			try {
				XmlDocument doc = this.Input.GetDocument();

			AltezoCommand update = (AltezoCommand)Input;
				
			StringBuilder sb = new StringBuilder();

				sb.Append("UPDATE ");
				sb.Append(Input.View);
				sb.Append(" SET ");

				// Fields and FieldValues are read by the same index, so FieldValues needs at least
				// as many entries as Fields; for example, {A,B} and {1,2} give "A=…1…,B=…2…".
				for (int i = 0; i < update.Fields.Length; i++) {
					if (i > 0)
						sb.Append(",");

					sb.Append(update.Fields[i]);
					sb.Append("=");

					sb.Append(MakeValueSafe(update.FieldValues[i]));
				}

				XmlNode output = doc.SelectSingleNode("//XML/OUTPUT");

				if (output != null) {
                    sb.Append(" OUTPUT ");
                    var outputs = output.InnerText.Split(',');

				    bool firstOutput = true;

				    // OUTPUT text "x,y" yields " INSERTED.x, INSERTED.y", with each column passed
				    // through CheckOutputColumn.
				    foreach (string outp in outputs) {
                        string column = CheckOutputColumn(outp);
                        if (!firstOutput)
                            sb.Append(",");
                        firstOutput = false;

                        sb.Append(" INSERTED.");
					    sb.Append(column);
				    }
				}

				sb.Append(" WHERE ");
                sb.Append(CheckSqlSafe(update.Filter));

				return sb.ToString();

			} catch (Exception ex) {
				throw ex;
			}
		}

		private List<string> VerifyValidViewAndFields(AltezoCommand command) {
			List<string> failedViewing = new List<string>();
			bool viewFound = false;

			foreach (UpdateableView uv in Options.UpdateableViews) {
				// Configured view IDs are stored encrypted and are decrypted before comparison; a
				// view matching several entries is checked against each.
				if (Encryptor.Decrypt(uv.ViewID).Equals(command.View)) {
					viewFound = true;

					foreach (string reqField in command.Fields) {

						ViewField vf = new ViewField(reqField);

						if (!uv.Fields.Contains(vf))
							failedViewing.Add(reqField);		
					}
				}
			}

			// When no view matches, only the view name is reported and no field is checked.
			if (!viewFound)
				failedViewing.Add(command.View);

			return failedViewing;
		}
	}
}
