using AccpacCOMAPI;

namespace Veltato.Sage300.Core.SuperViews
{
    /// <summary>
    /// Numbers identify data sources. Header and detail tabs use two digits, the first for the
    /// screen and the second for the row; batch levels start at 100.
    /// </summary>
    public enum DataSourceType
    {
        //Batch
        Batch               = 100,

        //Transaction
        Detail1             = 101,
        Detail2             = 102,
        Detail3             = 103,
        Detail4             = 104,
        Detail5             = 105,
        Detail6             = 106,

        //Document First Screen
        Header              = 00,
        HeaderOpt           = 01,
        HeaderComment       = 02,

        //Second Screen
        Detail              = 10,
        DetailOpt           = 11,
        DetailComment       = 12,

        //Third Screen
        TaxAuthorities      = 22,
        AppliedReceipts     = 31,

        //Sage 300 Special
        OptionalField       = 300,

        //Serializer view types and other names of the data sources above
        STANDARD            = Header,
        BATCH               = Batch,
        BIN                 = Detail,
        OPTIONAL_FIELD      = OptionalField,
        CreateOpenDocumentList = Detail4
    }
}
