using System;
using System.Net.Sockets;

namespace OblaLor.PortCommunication
{
	/// <summary>
	/// Event Arguments when an Error Occurs
	/// </summary>
	public class OnErrorEventArgs : EventArgs
	{
        public Exception Error;
		/// <summary>
		/// Wraps the exception raised during communication; null is accepted.
		/// </summary>
		public OnErrorEventArgs(Exception ex)
		{
            this.Error = ex;
		}
	}
}
