/*
 * Lists ODBC drivers by name; SQL Server is the only entry.
 */
using System.Data.Odbc;
using OblaLor;

namespace ODBCMngr
{
    public enum ODBC_DRIVERS
    {
        SQL_SERVER
    };
}
