/*
 * Declares an empty internal bridge class with no members.
 */
namespace LorraTo.Bridges.DataPortSync
{
    internal class DataPortSyncBridge
    {
    }
}
