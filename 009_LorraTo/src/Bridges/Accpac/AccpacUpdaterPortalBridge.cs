/*
 * Updates fields of one Accpac view record for a portal command. GetOutput first checks that the
 * options allow editing. It then checks that the requested view and every requested field appear
 * in the configured updateable views. Next it opens a company DB link, positions the view on the
 * first record that matches the input filter, writes each field value and calls Update. Any
 * failure, the checks included, goes through the base HandleError, which closes the DB link and
 * builds the exception that is thrown.
 */
using System;
using System.Linq;
using LorraTo.Settings.Accpac;
using LorraTo.Input;
using System.Xml;
using LorraTo.Settings;
using AccpacCOMAPI;
using LorraTo.Security;
using OblaLor;

namespace LorraTo.Bridges.Accpac
{
    partial class AccpacUpdaterPortalBridge : AccpacViewBridge
    {

        public AccpacUpdaterPortalBridge(WebConnectSettings opts, AltezoInput input) : base(opts, input)
        {
        }

        public override XmlDocument GetOutput()
        {
            AccpacView view = null;
            try
            {
                AltezoCommand command = (AltezoCommand)Input;
                if (!AccpacOptions.AllowEditing)
                {
                    throw new Exception("Editing is not allowed in this Altezo Connect set up.");
                }

                if (!VerifyValidViewAndFields(command))
                {
                    throw new Exception("Update command contains a view and/or fields that have not been approved for updating.");
                }

                if (LoadDBLink())
                {
                    DBLink.OpenView(Input.View, out view);

                    int key;
                    // A numeric Input.Key sets the key order the view browses by; a non-numeric
                    // key leaves the view's order as it is.
                    if (Int32.TryParse(Input.Key, out key))
                    {
                        view.Order = key;
                    }

                    view.Browse(Input.Filter, true);
                    var found = view.GoTop();
                    // If the first browse finds no record, the order and browse are applied once
                    // more before the lookup fails.
                    if (!found)
                    {
                        if (Int32.TryParse(Input.Key, out key))
                        {
                            view.Order = key;
                        }
                        view.Browse(Input.Filter, true);
                        found = view.GoTop();
                    }

                    if (!found)
                    {
                        throw new Exception("Unable to find results with filter <" + Input.Filter + ">.");
                    }

                    // Fields and command.FieldValues are paired by index, so FieldValues needs at
                    // least as many entries as Fields.
                    for (int i = 0; i < Input.Fields.Length; i++)
                    {
                        UpdateViewField(view, Input.Fields[i], command.FieldValues[i]);
                    }
                    // Update runs once, after every field has been set, so the record is written
                    // with all the new values together.
                    view.Update();
                    return GetSuccessXml();
                }
                throw new Exception("Unable to create dbLink.");
            }
            catch (Exception ex)
            {
                // view is still null when the failure happens before OpenView, and HandleError
                // then reads errors from the options' session.
                throw HandleError(view, ex);
            }
        }

        /// <summary>
        /// Only the first configured view whose decrypted ViewID equals the command's view is
        /// checked. Any requested field missing from its Fields list gives false, and a view
        /// matching no entry also gives false. Each field is wrapped in a new ViewField, so
        /// Contains depends on ViewField equality.
        /// </summary>
        private bool VerifyValidViewAndFields(AltezoCommand command)
        {
            foreach (var updateableView in AccpacOptions.UpdateableViews)
            {
                if (Encryptor.Decrypt(updateableView.ViewID).Equals(command.View))
                {
                    foreach (var reqField in command.Fields)
                    {
                        var vf = new ViewField(reqField);
                        if (!updateableView.Fields.Contains(vf))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
