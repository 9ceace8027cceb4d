/*
 * Numbered database or accounting connection types, starting at 1 with no zero member.
 */
namespace Altezo_Connect_V2
{
    public enum SupportedConnectionType
    {
        Sage = 1,
        ODBC = 2,
        Adagio = 3,
        MSSQL = 4
    }
}
