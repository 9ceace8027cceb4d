/*
 * Contract for sending collected exception details through a log bridge.
 */
namespace OblaLor
{
    internal interface IBridgeSender
    {
        void SendLog(N49Logger.ExceptionInformation exception);
    }
}
