/*
 * Carries TCP traffic over IPv4 for IPortCommunicator, either by connecting out to an endpoint or
 * by listening on a port and accepting clients. Sends are synchronous; receives are asynchronous
 * and collect chunks in a SocketPacket until the socket has no more bytes waiting, then raise
 * OnReceiveData with the joined bytes and start a new receive. workSocket is replaced by Connect
 * and by every accepted client, so Send and BeginReceive use the most recent socket. Failures are
 * reported through OnError rather than thrown, and ObjectDisposedException in the async callbacks
 * is ignored so that Close can end pending operations quietly.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace OblaLor.PortCommunication
{
   public class SocketCommunicator : IPortCommunicator
   {
      #region Public Event Declarations --------------------
      public event EventHandler<OnReceiveDataEventArgs> OnReceiveData;
      public event EventHandler<OnErrorEventArgs> OnError;
      #endregion  ------------------------------------------

      #region Private Members --------------------
      /// <summary>
      /// Per-receive state passed as AsyncState: the socket, the buffer BeginReceive fills, and
      /// copies of each chunk received so far.
      /// </summary>
      private class SocketPacket
      {
         #region Public Members --------------------
         public System.Net.Sockets.Socket Socket;
         public byte[] ReceiveBuffer;
         #endregion --------------------

         #region Private Members --------------------
         /// <summary>
         /// _Packet caches the joined blocks and is valid only while _IsBuilt is true; Append
         /// resets that flag.
         /// </summary>
         private List<byte[]> _Blocks;
         private byte[] _Packet;
         private bool _IsBuilt;
         #endregion --------------------

         #region Constructor --------------------
         public SocketPacket(System.Net.Sockets.Socket s, 
            System.Int32 iBufferSize)
         {
            Socket = s;

            ReceiveBuffer = new byte[iBufferSize];

            _Blocks = new List<byte[]>();
            _IsBuilt = false;
         }
         #endregion --------------------

         #region Public Methods --------------------
         public void Append(byte[] block, int count)
         {
            // Copies exactly count bytes. For example, 100 bytes received into a 4096-byte buffer
            // become a 100-byte block.
            byte[] clone = new byte[count];

            Buffer.BlockCopy(block, 0, clone, 0, count);

            _Blocks.Add(clone);

            _IsBuilt = false;
         }
         //--------------------
         public void AppendAndClear(byte[] block, int count)
         {
            Append(block, count);
            // The whole buffer is zeroed after copying, ready for the next BeginReceive, which
            // writes from offset 0.
            Array.Clear(block, 0, block.Length);
         }
         //--------------------
         public byte[] GetData()
         {
            // The cached array is returned until another Append changes the blocks.
            if (_IsBuilt)
               return _Packet;

            int position = 0;
            // The packet holds the bytes received into every block, one after another.
            _Packet = new byte[GetLength()];

            foreach (var block in _Blocks)
            {
               Buffer.BlockCopy(block, 0, _Packet, position, block.Length);

               position += block.Length;
            }

            _IsBuilt = true;

            return _Packet;
         }
         //---------------------
         public int GetLength()
         {
            // Sum of the block lengths; for blocks of 4096 and 100 bytes this gives 4196.
            int iLength = 0;
            foreach (var block in _Blocks)
            {
               iLength += block.Length;
            }

            return iLength;
         }
         #endregion --------------------
      }

      private Socket listenSocket;

      /// <summary>
      /// Replaced by Connect and by each accepted client; Send and BeginReceive act only on this
      /// socket.
      /// </summary>
      public Socket workSocket;

      private AsyncCallback receiveCallBack;
      #endregion --------------------

      #region Public Methods --------------------
      public Boolean Connect(string strIPAddress, int iPort)
      {
         try
         {
            if (workSocket != null)
            {
               // An existing connected socket is disconnected without reuse before a new one
               // replaces it.
               if (workSocket.Connected)
               {
                  workSocket.Disconnect(false);
               }
            }

            workSocket = new Socket(AddressFamily.InterNetwork, 
               SocketType.Stream, 
               ProtocolType.Tcp);
            // This size also sets each SocketPacket buffer, since WaitForData reads
            // ReceiveBufferSize. Connect does not start receiving; BeginReceive has to be called
            // afterwards.
            workSocket.ReceiveBufferSize = 4096;

            // IPAddress.Parse accepts only address text, not host names; a FormatException is
            // reported through OnError and Connect returns false.
            IPAddress ipAdd = IPAddress.Parse(strIPAddress);
            IPEndPoint remoteEP = new IPEndPoint(ipAdd, iPort);

            workSocket.Connect(remoteEP);

            return true;
         }
         catch (Exception ex)
         {
            CallOnError(ex);
         }

         return false;
      }
      #endregion --------------------

      #region Listen Socket --------------------
      public void Listen(int iPort)
      {
         try
         {
            IPEndPoint localEP = new IPEndPoint(IPAddress.Any, iPort);
            listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listenSocket.ReceiveBufferSize = 8192;
            listenSocket.SendBufferSize = 8192;
            listenSocket.ReceiveTimeout = 5000;
            listenSocket.SendTimeout = 5000;
            listenSocket.Ttl = 96;
            listenSocket.NoDelay = true;
            listenSocket.LingerState = new LingerOption(true, 10);
            listenSocket.Bind(localEP);
            // Up to 100 pending connections can queue, with one BeginAccept outstanding at a time.
            listenSocket.Listen(100);
            listenSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
         }
         catch (Exception ex)
         {
            CallOnError(ex);
         }
      }

      public void Close()
      {
         // listenSocket is still null if Listen was never called.
         if (listenSocket != null)
            listenSocket.Close();
         if (workSocket != null)
            workSocket.Close();
      }

      private void OnClientConnect(IAsyncResult asyn)
      {
         try
         {
            // Each accepted client replaces workSocket. Earlier clients keep their own receive
            // loops, but Send reaches only the newest one.
            workSocket = listenSocket.EndAccept(asyn);

            WaitForData(workSocket);

            // WaitForData catches its own exceptions, so the next accept is always re-armed after
            // a successful EndAccept.
            listenSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
         }
         catch (ObjectDisposedException) { }
         catch (Exception ex)
         {
            // Listen never calls BeginAccept again after a failure here, so accepting stops.
            CallOnError(ex);
         }
      }
      #endregion  ------------------------------------------ 
      #region Public Methods --------------------
      /// <summary>
      /// Needed after Connect to start receiving; accepted clients start receiving automatically in
      /// OnClientConnect.
      /// </summary>
      public void BeginReceive()
      {
         if (workSocket != null && workSocket.Connected)
         {
            WaitForData(workSocket);
         }
      }
      #endregion --------------------
      #region Communication Method --------------------
      public void Send(byte[] data)
      {
         if (workSocket != null && workSocket.Connected)
         {
            try
            {
               // Socket.Send blocks until the data is handed to the system; failures go to
               // OnError.
               workSocket.Send(data);
            }
            catch (Exception ex)
            {
               CallOnError(ex);
            }
         }
      }

      private void WaitForData(Socket socket)
      {
         // The callback delegate is created once and reused for every receive.
         if (this.receiveCallBack == null)
         {
            this.receiveCallBack = new AsyncCallback(ReceiveData);
         }

         // A socket that is not connected gets no receive, and nothing is reported.
         if (socket.Connected)
         {
            SocketPacket theSocketPacket = new SocketPacket(socket, socket.ReceiveBufferSize);

            try
            {
               socket.BeginReceive(theSocketPacket.ReceiveBuffer, 0,
                                     socket.ReceiveBufferSize, SocketFlags.None,
                                     receiveCallBack, theSocketPacket);
            }
            catch (Exception ex)
            {
               CallOnError(ex);
            }
         }
      }

      private void ReceiveData(IAsyncResult ar)
      {
         try
         {
            SocketPacket theSocketPacket = (SocketPacket)ar.AsyncState;
            // Only the bytes received are appended, so delivered data is the message as sent.
            int bytesReceived = theSocketPacket.Socket.EndReceive(ar);

            // Zero bytes means the peer closed its side, so the loop ends without raising an event
            // or starting another receive.
            if (bytesReceived == 0 || !theSocketPacket.Socket.Connected)
               return;

            /* if there is something in the stream begin another wait for data async. */
            if (theSocketPacket.Socket.Available > 0)
            {
               // More bytes are already queued, so this chunk is kept and the next receive
               // continues the same packet. Data that arrives more slowly than it is read can
               // therefore be delivered as several events, and messages sent back to back can be
               // joined into one.
               theSocketPacket.AppendAndClear(theSocketPacket.ReceiveBuffer, bytesReceived);

               theSocketPacket.Socket.BeginReceive(theSocketPacket.ReceiveBuffer, 0,
                              theSocketPacket.Socket.ReceiveBufferSize, SocketFlags.None,
                              receiveCallBack, theSocketPacket);
            }
            else
            {
               // For example, with 6000 bytes queued, the first read gets 4096 bytes and leaves
               // 1904 available; the second read gets those 1904 and finds none left, so one event
               // carries all 6000 bytes.
               theSocketPacket.AppendAndClear(theSocketPacket.ReceiveBuffer, bytesReceived);

               /* done receiving, call event */
               CallOnReceiveData(theSocketPacket.Socket, theSocketPacket.GetData());

               // start again
               WaitForData(theSocketPacket.Socket);
            }
         }
         catch (ObjectDisposedException) { }
         catch (Exception ex)
         {
            CallOnError(ex);
         }
      }
      #endregion --------------------

      #region Event Threads --------------------
      /// <summary>
      /// Runs on the thread that completed the asynchronous receive, not on the thread that started
      /// it.
      /// </summary>
      private void CallOnReceiveData(Socket socket, byte[] data)
      {
         // With no handler attached, the received bytes are dropped.
         if (OnReceiveData != null)
         {
            OnReceiveData(this, new OnReceiveDataEventArgs(socket, data));
         }
      }
      //---------------------
      private void CallOnError(Exception ex)
      {
         // With no handler attached, the exception is dropped without any other report.
         if (OnError != null)
         {
            OnError(this, new OnErrorEventArgs(ex));
         }
      }
      #endregion ------------------------------------------
   }
}
