using System;
using System.Net.Sockets;

namespace OblaLor.PortCommunication
{
	/// <summary>
	/// Event Arguments when Data is Received
	/// </summary>
	public class OnReceiveDataEventArgs : EventArgs
	{
		public byte[] Data;
		public Socket Socket;

		/// <summary>
		/// Keeps the given array and socket by reference; neither is copied or checked for null.
		/// </summary>
		public OnReceiveDataEventArgs(Socket socket, byte[] data)
		{
			this.Data = data;
			this.Socket = socket;
		}
	}
}
