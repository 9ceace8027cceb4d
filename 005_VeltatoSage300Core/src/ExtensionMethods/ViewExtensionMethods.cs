/*
 * Adds a GetField extension to AccpacView that returns a field looked up by name in the view's
 * Fields collection.
 */
using AccpacCOMAPI;

namespace Veltato.Sage300.Core.ExtensionMethods
{
    public static class ViewExtensionMethods
    {
        public static AccpacViewField GetField(this AccpacView view, string fieldName)
        {
            return view.Fields[fieldName];
        }
    }
}
