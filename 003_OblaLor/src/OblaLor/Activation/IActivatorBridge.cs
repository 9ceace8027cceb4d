/*
 * Contract for creating a table from a list of fields and dropping a table, each reporting
 * success.
 */
using System.Collections;

namespace OblaLor.Activation
{
    public interface IActivatorBridge
    {
        bool CreateTable(string TableName, ArrayList alFields);
        bool DropTable(string TableName);
    }
}
