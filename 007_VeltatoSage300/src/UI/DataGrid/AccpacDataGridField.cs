namespace Veltato.Sage300.UI.DataGrid
{
    /// <summary>
    /// One column of an AccpacDataGrid. A field with no Source is read from the bridge's own
    /// table; any other is read through the join that the bridge builds for its source.
    /// </summary>
    public class AccpacDataGridField
    {
        /// <summary>
        /// The tables a column can come from, in the order the bridge adds their joins: a join
        /// that refers to the alias of another comes after it.
        /// </summary>
        public enum FieldSource
        {
            DetailsHeader,
            DetailsCustomer,
            DetailsHeaderOptionalFields,
            DetailsItemHeader,
            DetailsItemOptionalFields,
            LocationDetails,
            DetailsBOM,
            DetailsBOMHeader,
            DetailsBOMLocationDetails,
            DetailsKit,
            DetailsKitHeader,
            DetailsKitLocationDetails,
            OptionalField,
            Comments,
            DetailsInstructions
        }

        public string FieldName { get; set; }
        /// <summary>
        /// When set, this expression is selected under the name FieldName.
        /// </summary>
        public string CalculatedField { get; set; }
        public FieldSource? Source { get; set; }

        public AccpacDataGridField(string fieldName, FieldSource? source = null, string calculatedField = null)
        {
            FieldName = fieldName;
            Source = source;
            CalculatedField = calculatedField;
        }
    }
}
