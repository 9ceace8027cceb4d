/*
 * Sets a named field of an Accpac view to a value, trimming the field name first.
 */
using System;
using AccpacCOMAPI;

namespace LorraTo.Bridges.Accpac
{
    partial class AccpacUpdaterPortalBridge
    {
        private void UpdateViewField(AccpacView view, string field, string value)
        {
            ((IAccpacViewField)view.Fields.get_FieldByName(field.Trim())).Value = value;
        }
    }
}
