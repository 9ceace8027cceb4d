/*
 * Contract for connecting to or listening on a port, sending bytes and receiving data, with events
 * that report received data and errors.
 */
using System;
using System.Net.Sockets;

namespace OblaLor.PortCommunication
{
    public interface IPortCommunicator
    {
        event EventHandler<OnReceiveDataEventArgs> OnReceiveData;
        event EventHandler<OnErrorEventArgs> OnError;
        bool Connect(string strIPAddress, int iPort);
        void Listen(int iPort);
        void Close();
        void BeginReceive();
        void Send(byte[] data);
    }
}
