/*
 * Contract for saving stack information, with or without an exception, and collected exception
 * details.
 */
using System;

namespace OblaLor
{
    internal interface IBridgeLog
    {
        void SaveLog(StackInfo Stack);
        void SaveLog(StackInfo Stack, Exception exception);
        void SaveExceptionInfo(N49Logger.ExceptionInformation exceptionInfo);
    }
}
