/*
 * Sends one byte payload to a TCP host and delivers the first chunk of the reply. Request stores
 * the payload and starts an asynchronous connect together with a 4-second timer. Once connected,
 * the payload is written and a single read is started. The read's callback raises DataReceived
 * with the bytes it got and closes the connection, while failures along the way raise ErrorOccured
 * with the matching error. The callbacks run on thread-pool threads, so handlers of both events do
 * not run on the UI thread.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace CalnoRix
{
    class TcpRequest
    {
        #region event
        public delegate void DataReceivedEventHandler(TcpRequest sender, byte[] data);
        public event DataReceivedEventHandler DataReceived;

        /// <summary>
        /// CanNotConnect comes from a failed connect start or a fault in the timer, NoResponse from
        /// the timeout, CanNotSend from a failed write, and NoReply from a read that ends with no
        /// bytes.
        /// </summary>
        public enum Error
        {
            CanNotConnect,
            NoResponse,
            CanNotSend,
            NoReply
        }
        public delegate void ErrorOccuredEventHandler(TcpRequest sender, Error error);
        public event ErrorOccuredEventHandler ErrorOccured;
        #endregion

        TcpClient tcpClient = null;

        ConnectionStatus _connectionStatus = ConnectionStatus.Disconnected;

        Timer timer = null;

        /// <summary>
        /// The payload is stored before connecting because the connect callback reads it later. If
        /// a request is still in progress, Connect returns true without opening a new connection,
        /// and the stored payload is simply replaced.
        /// </summary>
        public void Request(string hostname, ushort port, byte[] dataSend)
        {
            this.dataSend = dataSend;
            if (Connect(hostname, port) == false)
            {
                if (ErrorOccured != null)
                {
                    ErrorOccured(this, Error.CanNotConnect);
                }
            }
        }

        private bool Connect(string hostname, ushort port)
        {
            if(_connectionStatus != ConnectionStatus.Disconnected)
                return true;

            try
            {
                tcpClient = new TcpClient(System.Net.Sockets.AddressFamily.InterNetwork);
                _connectionStatus = ConnectionStatus.Connecting;    // before the reply can come back (and Disconnect)
                tcpClient.BeginConnect(hostname, port, new AsyncCallback(tcpClient_ConnectCallback), tcpClient);

                // The single-argument Timer constructor passes the timer itself as the callback
                // state, which TimerCallback_ReplyTimeout uses to dispose it. The timer fires once
                // after 4000 ms.
                timer = new Timer(TimerCallback_ReplyTimeout);
                timer.Change(4000, Timeout.Infinite);
                
            }
            catch
            {
                // Only synchronous failures land here, such as constructing the client or starting
                // the connect; errors found after the connect has started surface in EndConnect
                // instead.
                tcpClient = null;
                _connectionStatus = ConnectionStatus.Disconnected;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the connection and returns false when there is no client or when the write
        /// throws.
        /// </summary>
        private bool SendData(byte[] data)
        {
            bool error = false;
            try
            {
                if (tcpClient != null)
                {
                    NetworkStream ns = tcpClient.GetStream();
                    ns.Write(data, 0, data.Length);
                }
                else
                {
                    error = true;
                }
            }
            catch
            {
                error = true;
            }

            if (error == true)
            {
                Disconnect();
                return false;
            }
            return true;
        }

        private void Disconnect()
        {
            if(_connectionStatus == ConnectionStatus.Disconnected)
                return;

            if (tcpClient != null)
            {
                tcpClient.Close();
                tcpClient = null;
            }

            _connectionStatus = ConnectionStatus.Disconnected;
        }

        private byte[] dataSend;
        private void tcpClient_ConnectCallback(IAsyncResult ar)
        {
            try
            {
                TcpClient client = (TcpClient)ar.AsyncState;
                // EndConnect throws if the connection failed, and the catch below swallows that.
                // Because the status is left at Connecting, the timer then reports NoResponse
                // after 4 s.
                client.EndConnect(ar);

                if (SendData(dataSend) == false)
                {
                    if (ErrorOccured != null)
                    {
                        ErrorOccured(this, Error.CanNotSend);
                    }
                    return;
                }

                NetworkStream ns = client.GetStream();
                ns.ReadTimeout = 2000;
                // A single read of up to 1024 bytes, so a reply longer than that, or one split
                // across packets, is only partly delivered.
                ns.BeginRead(readBuffer, 0, readBuffer.Length, new AsyncCallback(tcpClient_ReadCallback), client);
            }
            catch (System.Exception)
            {
                return;
            }
        }

        private void TimerCallback_ReplyTimeout(object state)
        {
            try
            {
                ((System.Threading.Timer)state).Dispose();
                timer = null;
                // The status stays Connecting until Disconnect runs at the end of the exchange, so
                // this timeout covers connecting, sending and reading. If no reply has been
                // handled within 4 s, the client is closed and NoResponse is raised.
                if (_connectionStatus == ConnectionStatus.Connecting)
                {
                    _connectionStatus = ConnectionStatus.Disconnected;
                    if (tcpClient != null)
                    {
                        tcpClient.Close();
                        tcpClient = null;
                    }
                    if (ErrorOccured != null)
                    {
                        ErrorOccured(this, Error.NoResponse);
                    }
                }
            }
            catch (System.Exception)
            {
                if (ErrorOccured != null)
                {
                    ErrorOccured(this, Error.CanNotConnect);
                }
                return;
            }
        }

        private byte[] readBuffer = new byte[1024];
        private void tcpClient_ReadCallback(IAsyncResult ar)
        {
            TcpClient client = ar.AsyncState as TcpClient;

            if (client == null)
            {
                return;
            }

            int readLength = 0;
            NetworkStream ns = null;
            try
            {
                ns = client.GetStream();
                readLength = ns.EndRead(ar);
            }
            catch
            {
                readLength = 0;
            }

            // Zero means the peer closed the connection or EndRead failed, and both are reported
            // as NoReply.
            if (readLength == 0)
            {
                client.Close();
                // tcpClient is cleared before Disconnect, so Disconnect only resets the status and
                // does not close the client a second time.
                tcpClient = null;
                Disconnect();

                if (ErrorOccured != null)
                {
                    ErrorOccured(this, Error.NoReply);
                }
                return;
            }

            // The bytes are copied out of the shared buffer so that the event receives an array
            // sized exactly to what was read.
            byte[] data = new byte[readLength];
            System.Array.Copy(readBuffer, data, data.Length);
            if (DataReceived != null)
            {
                DataReceived(this, data);
            }

            client.Close();
            tcpClient = null;
            Disconnect();
        }
    }
}
