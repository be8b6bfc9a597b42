/*
 * Opens and tears down one TCP connection to a server that exchanges XML messages, optionally
 * wrapped in TLS through native OpenSSL calls. Connect resolves the host and tries each address in
 * turn. It then hands either the plain network stream or the OpenSSL session to a SocketWriter for
 * sends and to a SocketReader that runs on its own thread. The reader also goes to the shared
 * OciMessageRouter, which turns received documents into commands. m_LockObject guards the
 * connection state, and the reader thread calls Disconnect(true) when its loop ends.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using OpenSSL;
using OpenSSL.Crypto;
using OpenSSL.Core;
using BWOci;
using System.Security.Authentication;
using System.Net.NetworkInformation;

namespace BWNet
{
    public class OCSConnection
    {
        /// <summary>
        /// Registry locations read by GetCipherSuiteValues: the native key first, then its 32-bit
        /// mirror under Wow6432Node.
        /// </summary>
        public const string registryAppPath = @"SOFTWARE\DorlaVex\DalsaDex Conferencing Outlook Plugin\Application Settings";
        public const string registryAppAlterPath = @"SOFTWARE\Wow6432Node\DorlaVex\DalsaDex Conferencing Outlook Plugin\Application Settings";

        private SocketReader socketReader;
        private SocketWriter socketWriter;
        private Thread socketReaderThread;

        private NetworkStream netStream;

        private OciMessageRouter ociMessageRouter;
     
        private IPAddress[] ocsAddresses;
        private IPHostEntry IPHost;

        private IPEndPoint endPoint;

        private TcpClient tcpClient;
        /// <summary>
        /// Set only after the reader thread has started, and cleared at the start of Disconnect.
        /// SendMessage and the Connected property read it without taking the lock.
        /// </summary>
        internal bool IsConnected = false;

        /// <summary>
        /// Defaults to 2208, and Connect overwrites it with the caller's port. The secure path runs
        /// an extra SslStream handshake only when the port equals 2208.
        /// </summary>
        private int port = 2208;
        private string host = "";

        /// <summary>
        /// OpenSSL session handle created in Connect; the SSL SocketReader shuts it down and frees
        /// it when its loop ends.
        /// </summary>
        public IntPtr sslSocket;

        /// <summary>
        /// ConnectCallback releases _autoReset. _autoSslReset is created in Connect and released by
        /// SslAuthenticateCallback.
        /// </summary>
        private AutoResetEvent _autoReset;
        private AutoResetEvent _autoSslReset;
        /// <summary>
        /// SslAuthenticateCallback sets this after a successful .NET handshake; Connect fails the
        /// secure connection when it is still false after the wait.
        /// </summary>
        private bool isSslPortOpen = false;

        private BWNetLogger m_Logger = BWNetLogger.GetInstance();

        private Object m_LockObject = new Object();
        /// <summary>
        /// Guards against re-entering Disconnect, for example when the reader thread calls
        /// Disconnect(true) while another Disconnect is already running.
        /// </summary>
        private Boolean m_bIsDisconnecting = false;

        public OCSConnection()
        {
            _autoReset = new AutoResetEvent(false);
        }

        /// <summary>
        /// Completes the asynchronous connect started in Connect. Connect reads success from
        /// tcpClient.Connected afterwards, so this callback only has to release the waiting thread.
        /// </summary>
        public void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                tcpClient.EndConnect(ar);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
            }
            catch (Exception)
            {
                _autoReset.Set();
            }
            _autoReset.Set();
        }

        public void SslAuthenticateCallback(IAsyncResult ar)
        {
            SslStream stream = null;
            try
            {
                // AsyncState carries the SslStream that was passed to BeginAuthenticateAsClient.
                stream = (SslStream)ar.AsyncState;
                stream.EndAuthenticateAsClient(ar);
                isSslPortOpen = true;
            }
            catch (Exception e)
            {
                if (null != stream)
                {
                    stream.Dispose();
                    stream = null;
                }
            }
            _autoSslReset.Set();
        }

        /// <summary>
        /// Sends a 65500-byte echo with a 500 ms timeout. On failure it pauses 500 ms and retries
        /// until tryCount reaches 5. Starting from 1, as IsServerReachable does, that is at most
        /// five sends: tries 1 to 4 retry, and try 5 returns its reply whatever the status.
        /// </summary>
        private PingReply Ping(string ip, int tryCount = 0)
        {
            Ping p = new Ping();
            byte[] data = new byte[65500];
            PingOptions o = new PingOptions(600, false);
            PingReply r = p.Send(ip, 500, data, o);

            if (r.Status == IPStatus.Success)
            {
                return r;
            }

            if (tryCount < 5)
            {
                System.Threading.Thread.Sleep(500);
                return Ping(ip, tryCount + 1);
            }
            else
            {
                return r;
            }
        }

        /// <summary>
        /// True only if one of the pings made by Ping succeeds.
        /// </summary>
        bool IsServerReachable(string hostAddress)
        {
            PingReply pr = Ping(hostAddress, 1);
            if (pr.Status != IPStatus.Success)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Tries the resolved addresses in order, allowing 10 seconds for each connect. With a
        /// secure port, it then performs a TLS 1.2 handshake through OpenSSL on the raw socket
        /// handle. Returns false when no address accepts the connection or a SocketException
        /// escapes this block.
        /// </summary>
        public bool Connect(string hostAddress, int ocsPort, bool useSecurePort)
        {
            m_Logger.LogEvent("OCSConnection::Connect()", "Start", "", LogType.log_information);
            // Held for the whole connect, so another Connect or a Disconnect from another thread
            // waits until this one returns. Monitor locks are reentrant, so the Disconnect call
            // just below can take the same lock.
            lock (m_LockObject)
            {
                try
                {
                    if (IsConnected)
                    {
                        Disconnect();
                    }

                    host = hostAddress;
                    port = ocsPort;

                    HostEntryTimeout hostLookup = new HostEntryTimeout(host);

                    // False here means no DNS result arrived within 10 seconds, and Connect
                    // returns false without trying any address.
                    if (hostLookup.GetHostEntry() == true)
                    {
                        IPHost = hostLookup.HostEntry;
                        // The AddressList property holds a list of IP addresses that the host of the hostname can
                        // attach to. 
                        ocsAddresses = IPHost.AddressList;

                        if (ocsAddresses == null)
                            return false;

                        if (ocsAddresses.Length == 0)
                            return false;

                        for (int i = 0; i < ocsAddresses.Length; i++)
                        {
                            // An endpoint combines information about a machines address with a port 
                            // on that machine. Since we have already selected the IP address from the list,
                            // we just attach the connection to the address we selected (ocsAddress) and the port
                            // and call it an endpoint.
                            endPoint = new IPEndPoint(ocsAddresses[i], port);

                            try
                            {
                                // A new TcpClient is made for each address, because the client
                                // whose connect failed is closed before the next try.
                                tcpClient = new TcpClient();
                                m_Logger.LogEvent("OCSConnection::Before Connection", "", "", LogType.log_information);

                                // Reset before BeginConnect so that a signal left over from an
                                // earlier attempt does not end the wait at once.
                                _autoReset.Reset();

                                tcpClient.BeginConnect(ocsAddresses[i], port,
                                          new AsyncCallback(ConnectCallback), tcpClient);
                                m_Logger.LogEvent("OCSConnection::Connection pending", "", "", LogType.log_information);
                                // Waits at most 10 seconds, and a connect still pending then
                                // counts as a failure because tcpClient.Connected is false. Three
                                // unreachable addresses add up to about 30 seconds before Connect
                                // returns false.
                                _autoReset.WaitOne(TimeSpan.FromSeconds(10));

                                if (!tcpClient.Connected)
                                {
                                    Console.WriteLine("Before cleanup");
                                    if (tcpClient != null)
                                    {
                                        tcpClient.Close();
                                    }
                                    Console.WriteLine("After cleanup");
                                    m_Logger.LogEvent("OCSConnection::Connect", "Exception", "",
                                                      LogType.log_information);
                                    // A SocketException, so the address loop catches it and moves
                                    // to the next address.
                                    throw new SocketException((int)SocketError.NotConnected);
                                }
                                // Turning off Nagle's algorithm sends small XML messages at once,
                                // and sends block for at most 10 seconds.
                                tcpClient.NoDelay = true;
                                tcpClient.SendTimeout = 10000;
                                break;
                            }
                            catch (System.Net.Sockets.SocketException ex)
                            {
                                // A failed try on the last address ends Connect with false; a
                                // failure on an earlier address falls through to the next
                                // iteration.
                                if (i >= ocsAddresses.Length - 1)
                                    return false;
                            }


                        }

                        if (tcpClient == null)
                            return false;

                        // The stream is kept for the plain path and for Disconnect, which closes
                        // it.
                        netStream = tcpClient.GetStream();

                        if (useSecurePort)
                        {
                            Microsoft.Win32.RegistryKey regKey;
                            regKey = (Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\DorlaVex\\DalsaDex Conferencing Outlook Plugin"));
                            if (regKey == null)
                                regKey = (Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\DorlaVex\\DalsaDex Conferencing Outlook Plugin"));
                            // Same lookup as in BWNetLogger: the native key, then Wow6432Node,
                            // then a fixed default path.
                            string installPath = (string)(regKey != null ? regKey.GetValue("installPath", @"C:\Program Files\DorlaVex\DalsaDex Conferencing Outlook Plugin") : @"C:\Program Files\DorlaVex\DalsaDex Conferencing Outlook Plugin");

                            String CAFolder = installPath + @"bin\";

                            try
                            {
                                // SSL_library_init returns 1 on success; any other value ends the
                                // secure connect with false before a context is made.
                                if (OpenSSL.Core.Native.SSL_library_init() != 1)
                                {
                                    return false;
                                }
					    
                                OpenSSL.Core.Native.SSL_load_error_strings();
                                OpenSSL.Core.Native.OPENSSL_add_all_algorithms_conf();
                                
                                // The context accepts only TLS 1.2. It loads CA certificates from
                                // TSTORE.pem, a path relative to the working directory, and from
                                // CAFolder, and it limits ciphers to the list from
                                // GetCipherSuiteValues.
                                IntPtr method = OpenSSL.Core.Native.TLSv1_2_client_method();
                                IntPtr ctx = OpenSSL.Core.Native.SSL_CTX_new(method);
                                OpenSSL.Core.Native.SSL_CTX_load_verify_locations(ctx, "TSTORE.pem", CAFolder);
                                const int SSL_VERIFY_PEER = 0x01;
                                // With SSL_VERIFY_PEER and no callback, SSL_connect fails when the
                                // server certificate does not chain to a loaded CA.
                                OpenSSL.Core.Native.SSL_CTX_set_verify(ctx, SSL_VERIFY_PEER, null);
                                OpenSSL.Core.Native.SSL_CTX_set_cipher_list(ctx, GetCipherSuiteValues());
                                sslSocket = OpenSSL.Core.Native.SSL_new(ctx);
                                // The server's certificate must name the host connected to (a DNS
                                // name or an IP address); otherwise peer verification fails.
                                if (OpenSSL.Core.Native.SSL_set1_host(sslSocket, hostAddress) != 1)
                                {
                                    return false;
                                }

                                Socket socket = tcpClient.Client;
                                IntPtr rbio = OpenSSL.Core.Native.BIO_new_socket((int)socket.Handle, 0);
                                IntPtr wbio = OpenSSL.Core.Native.BIO_new_socket((int)socket.Handle, 0);
                                OpenSSL.Core.Native.SSL_set_bio(sslSocket, rbio, wbio);
                              
                                // SSL_set_fd ties the session to the socket handle. A result other
                                // than 1 fails the connect only when both SSL_get_error and
                                // ERR_get_error report an error.
                                int response = OpenSSL.Core.Native.SSL_set_fd(sslSocket, (int)socket.Handle);

                                if (response != 1)
                                {
                                    int fdError = OpenSSL.Core.Native.SSL_get_error(sslSocket, response);
                                    if (fdError != 0)
                                    {
                                        uint fdNativeError = OpenSSL.Core.Native.ERR_get_error();
                                        if (fdNativeError != 0)
                                        {
                                            return false;
                                        }
                                    }
                                }
                                // Marks the session as the client side, so SSL_connect below runs
                                // the client handshake.
                                OpenSSL.Core.Native.SSL_set_connect_state(sslSocket);
                                OpenSSL.Core.Native.SSL_CTX_set_mode(ctx, 3);

                                m_Logger.LogEvent("OCSConnection::Before ssl Connection", "", "", LogType.log_information);

                                // On port 2208, a .NET SslStream handshake on the same stream runs
                                // first as a probe with a 2-second wait. isSslPortOpen stays false
                                // unless that handshake completes. The exception thrown then is
                                // caught below, which closes the client and returns false.
                                if (ocsPort == 2208)
                                {
                                    _autoSslReset = new AutoResetEvent(false);
                                    _autoSslReset.Reset();
                                    using (NetworkStream stream = tcpClient.GetStream())
                                    {
                                        using (SslStream sslStream = new SslStream(stream))
                                        {
                                            sslStream.BeginAuthenticateAsClient(hostAddress, SslAuthenticateCallback, sslStream);
                                            _autoSslReset.WaitOne(TimeSpan.FromSeconds(2));
                                        }
                                    }

                                    if (!isSslPortOpen)
                                    {
                                        throw new Exception("Failed to connect.");
                                    }
                                }

                                // Runs the OpenSSL handshake. Any result of 0 or less returns
                                // false whatever OpenSSL reports; the error lookups below only
                                // decide which return statement is taken.
                                response = OpenSSL.Core.Native.SSL_connect(sslSocket);

                                if (response <= 0)
                                {
                                    m_Logger.LogEvent("OCSConnection::ssl Connection", response.ToString(), "Error", LogType.log_information);

                                    int error = OpenSSL.Core.Native.SSL_get_error(sslSocket, response);

                                    if (error != 0)
                                    {
                                        uint nativeError = OpenSSL.Core.Native.ERR_get_error();
                                        if (nativeError != 0)
                                        {
                                            return false;
                                        }
                                    }
                                    return false;

                                }
                                m_Logger.LogEvent("OCSConnection::After ssl Connection", "", "", LogType.log_information);
                                // From here, sends and receives both go through the OpenSSL
                                // session instead of netStream.
                                socketWriter = new SocketWriter(sslSocket);
                                socketReader = new SocketReader(sslSocket, this);
                                // Registers this class's handler, which does nothing; received
                                // documents reach their consumers through the router that
                                // InitializeMessageRouter subscribes.
                                socketReader.OnReceiveOciMessage(OnReceiveOciMessage);

                                // InitializeMessageRouter returns true in every case, so Connect
                                // always goes on to start the reader.
                                if (InitializeMessageRouter(socketReader) == false)
                                    return false;

                                // The reader loop runs on its own thread until Stop, a read error
                                // or the peer's close; IsConnected is set only after the thread
                                // starts.
                                socketReaderThread = new Thread(socketReader.Run);
                                socketReaderThread.Start();

                                IsConnected = true;
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("*** {0}\n*** {1}!", ex.GetType().Name, ex.Message);
                                if (ex.InnerException != null)
                                {
                                    Console.WriteLine("Inner exception: {0}", ex.InnerException.Message);
                                }
                                Console.WriteLine(
                                    "Authentication failed - closing the connection.");
                                // Any exception during secure setup, including a failed probe, is
                                // written to the console, then the TCP client is closed and
                                // Connect returns false.
                                tcpClient.Close();
                                return false;
                            }
                        }
                        else
                        {
                            // The plain path reads and writes the network stream directly, and the
                            // reader decodes it as ISO-8859-1 lines.
                            socketWriter = new SocketWriter(netStream);
                            socketReader = new SocketReader(netStream, this);
                            socketReader.OnReceiveOciMessage(OnReceiveOciMessage);

                            if (InitializeMessageRouter(socketReader) == false)
                                return false;

                            socketReaderThread = new Thread(socketReader.Run);
                            socketReaderThread.Start();

                            IsConnected = true;
                        }
                    }
                    else
                        return false;
                }
                catch (SocketException ex)
                {
                    // A SocketException that escapes the lookup or the address loop returns false;
                    // other exceptions from this block propagate to the caller.
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// bCalledFromReadThread is true when SocketReader.Run calls in as its loop ends. That path
        /// skips aborting the reader thread, which would abort the caller itself.
        /// </summary>
        public void Disconnect(bool bCalledFromReadThread)
        {
            // Checked before taking the lock, so a Disconnect that arrives while another is
            // running returns at once instead of waiting. The finally below clears the flag on
            // every exit, including the early return when not connected.
            if (m_bIsDisconnecting)
                return;

            try
            {
                lock (m_LockObject)
                {
                    m_bIsDisconnecting = true;

                    if (!IsConnected)
                        return;

                    IsConnected = false;

                    // The static router is released first so that the next Connect builds a router
                    // bound to the new reader. The field ociMessageRouter still refers to the old
                    // router for the OnConnectionError call at the end.
                    OciMessageRouter.ReleaseMessageRouterInstance();

                    if (socketReader != null)
                    {
                        // Stop clears the run flag and sleeps 500 ms, then this loop waits up to
                        // four more 500 ms rounds, about 2 seconds, for the reader thread to end.
                        // When Disconnect is called from that thread it is still alive, so the
                        // wait runs all four rounds.
                        socketReader.Stop();

                        int timeout;
                        for (timeout = 0; (socketReaderThread.IsAlive) && timeout < 4; timeout++)
                        {
                            System.Threading.Thread.Sleep(500);
                        }

                        socketReader = null;
                    }

                    if (socketReaderThread != null)
                    {
                        // Only a caller on another thread aborts the reader, and it then gives the
                        // thread 500 ms to finish.
                        if (bCalledFromReadThread == false)
                        {
                            try
                            {
                                if (socketReaderThread.IsAlive)
                                {
                                    socketReaderThread.Abort();
                                    socketReaderThread.Join(500);
                                }
                            }
                            catch (ThreadAbortException) { }
                            catch (System.Exception) { }
                        }
                    }

                    if (netStream != null)
                    {
                        netStream.Close();
                        netStream = null;
                    }

                    if (tcpClient != null)
                    {
                        tcpClient.Close();
                        tcpClient = null;
                    }

                    // Notifies the shared delegate table of the lost connection, also when the
                    // connection ended from the reader thread.
                    if (ociMessageRouter != null)
                    {
                        ociMessageRouter.OnConnectionError();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                m_bIsDisconnecting = false;
            }
        }

        public void Disconnect()
        {
            Disconnect(false);
        }

        public void OnReceiveOciMessage(String ociMessage)
        {
        }

        /// <summary>
        /// Returns false without sending when not connected. When no network is available, the
        /// connection is torn down before the write is attempted. A write that reports failure also
        /// disconnects, and the write's result is what the caller gets.
        /// </summary>
        public bool SendMessage(string xmlString)
        {
            if (!IsConnected || socketWriter == null)
            {
                return false;
            }

            if (!IsNetworkAvailable())
            {
                Disconnect();
            }

            bool ret = socketWriter.Write(xmlString);
            if (ret == false)
            {
                Disconnect();
            }
            return ret;
        }

        private bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public bool Connected
        {
            get
            {
                return IsConnected;
            }
        }

        /// <summary>
        /// Passes the reader to the shared router, which subscribes itself to the reader's messages
        /// only when no router exists yet.
        /// </summary>
        private Boolean InitializeMessageRouter(SocketReader sockReader)
        {
            ociMessageRouter = OciMessageRouter.GetMessageRouterInstance(sockReader);

            return true;
        }

        /// <summary>
        /// Reads a custom OpenSSL cipher list from the registry. When neither key exists, regKey is
        /// null and the GetValue call throws. The catch then leaves the string empty, so the
        /// built-in default list is used, the same as for an empty or missing value.
        /// </summary>
        private String GetCipherSuiteValues()
        {

            String cipherSuites = String.Empty;

            try
            {
                Microsoft.Win32.RegistryKey regKey;
                regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(OCSConnection.registryAppPath, false);
                if (regKey == null)
                {
                    regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(OCSConnection.registryAppAlterPath, false);
                }
                cipherSuites = (String)(regKey.GetValue("customizedciphersuite", ""));
            }
            catch (Exception ex)
            {
                m_Logger.LogEvent("OCICommandHandler::Initialize", "Error reading cipher suite regKey ", ex.Message, LogType.log_debug);
                cipherSuites = String.Empty;
            }

            if (String.IsNullOrEmpty(cipherSuites))
            {
                cipherSuites = "ECDHE-ECDSA-AES128-GCM-SHA256:ECDHE-ECDSA-AES128-SHA256: ECDHE-RSA-AES128-GCM-SHA256:ECDHE-RSA-AES128-SHA256:ECDH-ECDSA-AES128-GCM-SHA256:ECDH-ECDSA-AES128-SHA256:ECDH-RSA-AES128-GCM-SHA256:ECDH-RSA-AES128-SHA256:DHE-DSS-AES128-GCM-SHA256:DHE-DSS-AES128-SHA256:DHE-RSA-AES128-GCM-SHA256:DHE-RSA-AES128-SHA256:AES256-SHA256:AES256-SHA:AES128-SHA256:AES128-SHA";
            }
            // The list is returned with a "-a " prefix, so a registry value of AES128-SHA gives
            // "-a AES128-SHA".
            return "-a " + cipherSuites;
        }
    }
}
