/*
 * Opens a serial or TCP link to the device, then runs discovery on a background thread. That
 * thread sends the processor's discovery command every 500 ms until EstablishConnection reports an
 * answer, time runs out or a newer discovery supersedes it. Received bytes from the serial event
 * or the TCP read thread all pass through HandOn to the processor. The Connected event is raised
 * only after the data that established the connection has been processed. syncLock guards the
 * port, client and stream fields, which CloseLink clears before closing the objects.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using CalnoRix.Languages;

namespace CalnoRix
{
    /// <summary>
    /// ZALBEFEN 장비와의 연결(시리얼 포트 또는 TCP)을 담당합니다.
    /// 포트를 연 뒤 장비가 응답할 때까지 discovery 명령을 보내고, 받은 데이터는 모두 IProtocolProcessor로 넘깁니다.
    /// </summary>
    public class Communications : IDisposable
    {
        public delegate void ConnectionStatusChangedEventHandler(Communications sender, ConnectionStatus connectionStatus);
        public event ConnectionStatusChangedEventHandler ConnectionStatusChanged;

        // baudrate 0 (Auto): the rates of the connection panel, tried in turn
        static readonly int[] baudrates = { 600, 1200, 2400, 4800, 9600, 14400, 19200, 28800, 38400, 57600, 115200, 128000, 256000 };

        const int DiscoveryInterval = 500;      // ms; the discovery command is sent again when nothing came back
        const int DiscoveryTimeout = 5000;      // ms; for a given baudrate and for TCP
        const int DiscoveryTimeoutAuto = 1000;  // ms; for each baudrate when trying each
        const int TcpConnectTimeout = 3000;     // ms

        IProtocolProcessor processor;
        SerialPort serialPort;
        TcpClient tcpClient;
        NetworkStream networkStream;
        /// <summary>
        /// This handle is reset at each discovery start and set by EstablishConnection, Disconnect
        /// and Dispose. WaitForAnswer therefore wakes early on either success or close.
        /// </summary>
        ManualResetEvent waitConnection = new ManualResetEvent(false);
        object syncLock = new object();

        ConnectionStatus connectionStatus = ConnectionStatus.Disconnected;
        ConnectionType connectionType = ConnectionType.Serial;
        int baudrate;
        /// <summary>
        /// Set by every received chunk and cleared after each discovery round, so a reply still
        /// coming in holds back the next discovery command.
        /// </summary>
        bool isDataReceived;
        /// <summary>
        /// Set by EstablishConnection and consumed by HandOn after the processor returns. The
        /// Connected event is therefore raised once per discovery, after that data has been
        /// handled.
        /// </summary>
        bool isConnectionEstablished;
        int discovery;      // the discovery running now; an older one stops

        public Communications(IProtocolProcessor processor)
        {
            this.processor = processor;
        }

        public ConnectionStatus ConnectionStatus
        {
            get { return connectionStatus; }
        }

        public ConnectionType ConnectionType
        {
            get { return connectionType; }
        }

        public int Baudrate
        {
            get { return baudrate; }
            // The stored value changes even while closed or when set to 0. The open port is
            // reconfigured only for a positive value, since 0 means trying each rate.
            set
            {
                baudrate = value;
                lock (syncLock)
                {
                    if (serialPort != null && serialPort.IsOpen && value > 0)
                    {
                        serialPort.BaudRate = value;
                    }
                }
            }
        }

        /// <summary>
        /// 시리얼 포트를 열고 장비 찾기를 시작합니다. baudrate가 0이면 모든 baudrate를 차례로 시도합니다.
        /// </summary>
        /// <returns>포트를 열었으면 true (연결 결과는 ConnectionStatusChanged로 알립니다)</returns>
        public bool Connect(string portName, int baudrate, bool showNoResponseBox)
        {
            // Only a disconnected instance opens a port. While Connecting or Connected, this
            // returns false without touching the link.
            if (connectionStatus != ConnectionStatus.Disconnected)
            {
                return false;
            }

            // 0 selects the whole list, so discovery starts at 600 and moves up to 256000. Any
            // other value becomes a one-entry array, so the same loop handles both cases.
            int[] rates = (baudrate == 0) ? baudrates : new int[] { baudrate };

            SerialPort port = null;
            try
            {
                port = new SerialPort(portName, rates[0], Parity.None, 8, StopBits.One);
                port.Handshake = Handshake.None;
                port.DataReceived += serialPort_DataReceived;
                port.Open();

                // The port is published under the lock only once it is open, so SendData and
                // Discover see either no port or an open one.
                lock (syncLock)
                {
                    serialPort = port;
                }
            }
            catch (UnauthorizedAccessException)
            {
                port.Dispose();
                MainWindow.ShowMessageBox(Texts.Error, Texts.PortInUse, MessageBoxImage.Error, MessageBoxButton.OK);
                return false;
            }
            catch (Exception)
            {
                if (port != null)
                    port.Dispose();
                MainWindow.ShowMessageBox(Texts.Error, Texts.PortCantUse, MessageBoxImage.Error, MessageBoxButton.OK);
                return false;
            }

            this.connectionType = ConnectionType.Serial;
            // baudrate reports the first rate until Discover moves on.
            this.baudrate = rates[0];
            StartDiscovery(rates, showNoResponseBox);

            return true;
        }

        /// <summary>
        /// TCP로 장비에 접속하고 장비 찾기를 시작합니다.
        /// </summary>
        /// <returns>접속했으면 true (연결 결과는 ConnectionStatusChanged로 알립니다)</returns>
        public bool Connect(string hostname, ushort port)
        {
            if (connectionStatus != ConnectionStatus.Disconnected)
            {
                return false;
            }

            var client = new TcpClient();
            try
            {
                // ConnectAsync is waited for at most 3000 ms. A timeout becomes an exception so it
                // takes the same path as a refused connection: the client is closed and the error
                // is shown.
                if (!client.ConnectAsync(hostname, port).Wait(TcpConnectTimeout))
                {
                    throw new TimeoutException();
                }
                client.NoDelay = true;

                lock (syncLock)
                {
                    tcpClient = client;
                    networkStream = client.GetStream();
                }
            }
            catch (Exception)
            {
                client.Close();
                MainWindow.ShowMessageBox(Texts.Error, Texts.UnableToConnect, MessageBoxImage.Error, MessageBoxButton.OK);
                return false;
            }

            this.connectionType = ConnectionType.Ethernet;

            // The read thread is given the stream captured here. ReceiveLoop can then tell whether
            // this particular stream is still the current one when it ends.
            var receiveThread = new Thread(ReceiveLoop);
            receiveThread.IsBackground = true;
            receiveThread.Start(networkStream);

            // TCP passes null rates, so Discover waits once with the 5000 ms timeout, and the
            // no-response box is shown on failure.
            StartDiscovery(null, true);

            return true;
        }

        /// <summary>
        /// 장비가 응답했을 때 프로토콜이 호출합니다: Connecting → Connected
        /// (ConnectionStatusChanged는 받은 데이터의 처리(모델 확인)가 끝난 뒤에 발생합니다)
        /// </summary>
        public void EstablishConnection()
        {
            // Outside Connecting, for example a late answer after a timeout or after Disconnect,
            // the call changes nothing. The status changes here without an event.
            if (connectionStatus == ConnectionStatus.Connecting)
            {
                connectionStatus = ConnectionStatus.Connected;
                isConnectionEstablished = true;
                waitConnection.Set();
            }
        }

        /// <summary>
        /// 포트(소켓)를 닫습니다. quiet이면 ConnectionStatusChanged를 발생시키지 않습니다.
        /// </summary>
        public void Disconnect(bool quiet)
        {
            // The link closes first so no more data is handed on. The status then changes, and
            // waitConnection wakes a waiting discovery, which sees Disconnected and stops.
            CloseLink();
            SetConnectionStatus(ConnectionStatus.Disconnected, !quiet);
            waitConnection.Set();
        }

        /// <summary>
        /// 데이터를 보냅니다. 실패하면 예외를 던집니다.
        /// </summary>
        public void SendData(byte[] data, int offset, int count)
        {
            // The lock orders sends with CloseLink and with discovery's rate changes. With no link
            // this throws InvalidOperationException, and write errors from the port or stream
            // reach the caller.
            lock (syncLock)
            {
                if (connectionType == ConnectionType.Serial && serialPort != null)
                {
                    serialPort.Write(data, offset, count);
                }
                else if (connectionType == ConnectionType.Ethernet && networkStream != null)
                {
                    networkStream.Write(data, offset, count);
                }
                else
                {
                    throw new InvalidOperationException("Not connected");
                }
            }
        }

        public void WaitForWriteComplete(int millisecondsTimeout)
        {
            // Polls every 10 ms until the serial output buffer is empty or the timeout passes. The
            // TickCount subtraction still works across its wrap-around. It returns at once when no
            // serial port is open, as on a TCP link.
            int start = Environment.TickCount;
            while (Environment.TickCount - start < millisecondsTimeout)
            {
                lock (syncLock)
                {
                    if (serialPort == null || !serialPort.IsOpen || serialPort.BytesToWrite == 0)
                        return;
                }
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Closes like Disconnect(true) and likewise raises no ConnectionStatusChanged.
        /// </summary>
        public void Dispose()
        {
            CloseLink();
            connectionStatus = ConnectionStatus.Disconnected;
            waitConnection.Set();
        }

        #region Discovery
        void StartDiscovery(int[] rates, bool showNoResponseBox)
        {
            // The wait handle is reset and the processor's leftover data cleared before Connecting
            // is announced. The discovery number is raised before the new thread starts.
            waitConnection.Reset();
            isConnectionEstablished = false;
            processor.ClearPendingData();
            SetConnectionStatus(ConnectionStatus.Connecting, true);

            // The thread keeps its own id. For example, after a second StartDiscovery the counter
            // is 2, so a thread holding id 1 sees IsDiscovering false and leaves.
            int id = ++discovery;
            var thread = new Thread(() => Discover(id, rates, showNoResponseBox));
            thread.IsBackground = true;
            thread.Start();
        }

        void Discover(int id, int[] rates, bool showNoResponseBox)
        {
            bool answered = false;

            if (rates == null)
            {
                answered = WaitForAnswer(id, DiscoveryTimeout);
            }
            else
            {
                // Trying every rate allows 1000 ms each, so the 13 rates take about 13 s in all. A
                // single given rate gets 5000 ms.
                int timeout = (rates.Length > 1) ? DiscoveryTimeoutAuto : DiscoveryTimeout;
                foreach (int rate in rates)
                {
                    lock (syncLock)
                    {
                        // The port check and the rate change happen under the lock, so they cannot
                        // interleave with SendData or CloseLink. A closed port or a newer
                        // discovery ends this thread.
                        if (serialPort == null || id != discovery)
                            return;
                        try
                        {
                            if (serialPort.BaudRate != rate)
                            {
                                serialPort.BaudRate = rate;
                                // Bytes already received at the old rate are dropped before
                                // listening at the new one.
                                serialPort.DiscardInBuffer();
                            }
                        }
                        catch (Exception)
                        {
                            continue;   // a rate the port does not take
                        }
                    }
                    // Set to the rate now being tried, so after success baudrate holds the rate
                    // that answered.
                    baudrate = rate;
                    processor.ClearPendingData();

                    answered = WaitForAnswer(id, timeout);
                    if (answered || !IsDiscovering(id))
                        break;
                }
            }

            // A timeout disconnects only if this discovery is still current and still Connecting.
            // A superseded or already closed one leaves the status alone.
            if (!answered && IsDiscovering(id))
            {
                Disconnect(false);
                if (showNoResponseBox)
                {
                    MainWindow.ShowMessageBox(Texts.Error, Texts.NoResponse, MessageBoxImage.Error, MessageBoxButton.OK);
                }
            }
        }

        bool WaitForAnswer(int id, int timeout)
        {
            // The loop runs timeout/500 rounds, for example 10 for 5000 ms and 2 for 1000 ms, each
            // waiting up to 500 ms on waitConnection.
            isDataReceived = false;
            for (int elapsed = 0; elapsed < timeout; elapsed += DiscoveryInterval)
            {
                if (!IsDiscovering(id))
                    break;

                // 응답이 오는 중이면 다시 보내지 않습니다 (STATUS → GET_VERSION → VERSION)
                if (!isDataReceived)
                {
                    processor.SendDiscoveryCommand();
                }
                // Cleared after each round, so the next round resends unless data arrives during
                // this wait.
                isDataReceived = false;

                if (waitConnection.WaitOne(DiscoveryInterval))
                    break;
            }
            // Success is judged by the status, not by the wait result, so a wake-up caused by
            // Disconnect returns false.
            return id == discovery && connectionStatus == ConnectionStatus.Connected;
        }

        bool IsDiscovering(int id)
        {
            return id == discovery && connectionStatus == ConnectionStatus.Connecting;
        }
        #endregion

        #region Receiving
        /// <summary>
        /// Reads what is buffered right now and trims the array if Read returns fewer bytes.
        /// Exceptions from the read or the processor are dropped so they do not leave the event
        /// thread.
        /// </summary>
        void serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                var port = (SerialPort)sender;
                int count = port.BytesToRead;
                if (count <= 0)
                    return;

                byte[] data = new byte[count];
                count = port.Read(data, 0, count);
                if (count < data.Length)
                    Array.Resize(ref data, count);

                HandOn(data);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reading stops when Read returns 0 or throws, and both count as the end of the link.
        /// </summary>
        void ReceiveLoop(object state)
        {
            var stream = (NetworkStream)state;
            byte[] buffer = new byte[1024];

            while (true)
            {
                int count;
                try
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception)
                {
                    count = 0;
                }

                if (count <= 0)
                    break;

                // Each chunk is copied out because the buffer is reused for the next read.
                byte[] data = new byte[count];
                Array.Copy(buffer, data, count);

                try
                {
                    HandOn(data);
                }
                catch (Exception)
                {
                }
            }

            // 장비가 연결을 끊은 경우 (Disconnect로 닫은 경우는 networkStream이 이미 null)
            bool lost;
            // Comparing with the captured stream also keeps a loop from an earlier link from
            // closing a newer one.
            lock (syncLock)
            {
                lost = (networkStream == stream);
            }
            if (lost)
            {
                Disconnect(false);
            }
        }

        /// <summary>
        /// Serial and TCP data both pass here. The flag set first tells WaitForAnswer that a reply
        /// is arriving.
        /// </summary>
        void HandOn(byte[] data)
        {
            isDataReceived = true;
            try
            {
                processor.ProcessReceivedData(data);
            }
            finally
            {
                // The finally block raises Connected even if the processor throws on the same
                // data, but only while the status is still Connected.
                if (isConnectionEstablished)
                {
                    isConnectionEstablished = false;
                    if (connectionStatus == ConnectionStatus.Connected && ConnectionStatusChanged != null)
                    {
                        ConnectionStatusChanged(this, ConnectionStatus.Connected);
                    }
                }
            }
        }
        #endregion

        void CloseLink()
        {
            SerialPort port;
            TcpClient client;

            // The fields are cleared under the lock so senders and discovery at once see no link.
            // The objects themselves are closed afterwards.
            lock (syncLock)
            {
                port = serialPort;
                client = tcpClient;
                serialPort = null;
                tcpClient = null;
                networkStream = null;
            }

            // 수신 중인 스레드가 syncLock을 기다릴 수 있으므로 lock 밖에서 닫습니다.
            if (port != null)
            {
                // Detached before closing so the closed port starts no new calls into HandOn.
                port.DataReceived -= serialPort_DataReceived;
                try
                {
                    port.Close();
                }
                catch (Exception)
                {
                }
                port.Dispose();
            }

            if (client != null)
            {
                client.Close();
            }
        }

        void SetConnectionStatus(ConnectionStatus status, bool notify)
        {
            // A repeated status is ignored, so for example Disconnect on an already disconnected
            // link raises no event.
            if (connectionStatus == status)
                return;

            connectionStatus = status;

            if (notify && ConnectionStatusChanged != null)
            {
                ConnectionStatusChanged(this, status);
            }
        }
    }
}
