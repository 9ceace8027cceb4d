/*
 * Holds an ID and a dictionary of named string fields. SetField adds or overwrites one entry, and
 * GetField returns string.Empty for a field never set, so callers compare against empty rather
 * than checking for null.
 */
using System.Collections.Generic;

namespace Veltato.UI.GlobalSettings.Objects
{
    public class GlobalSettingsObject
    {
        public string CompanyID { get; set; }

        public Dictionary<string, string> Fields { get; } = new Dictionary<string, string>();

        public GlobalSettingsObject(string companyID)
        {
            this.CompanyID = companyID;
        }

        public GlobalSettingsObject() { }


        public void SetField(string field, string value)
        {
            if (!Fields.ContainsKey(field))
            {
                Fields.Add(field, value);
            }
            else
            {
                Fields[field] = value;
            }
        }

        public string GetField(string field)
        {
            if (Fields.ContainsKey(field))
            {
                return Fields[field];
            }
            else
            {
                return string.Empty;
            }
        }

    }
}
