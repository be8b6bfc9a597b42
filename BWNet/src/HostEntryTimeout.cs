/*
 * Resolves a host name with a 10-second bound on the wait. GetHostEntry starts an asynchronous DNS
 * lookup and blocks on an event that the callback sets. It reports success only if the callback
 * has stored a result in HostEntry by then.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace BWNet
{
    public sealed class HostEntryTimeout
    {
        public IPHostEntry HostEntry { get; private set; }

        string _hostName;
        /// <summary>
        /// The callback signals this on every path. It is reset before each lookup so that a signal
        /// from an earlier lookup cannot release the wait early.
        /// </summary>
        AutoResetEvent _getHostEntryFinished;

        private Object m_LockObject = new Object();

        private BWNetLogger m_Logger = BWNetLogger.GetInstance();

        public HostEntryTimeout(string alias)
        {
            this._hostName = alias;
            this._getHostEntryFinished = new AutoResetEvent(false);
        }

        public bool GetHostEntry()
        {
            // Serializes lookups on this instance, so a second call waits until the first one has
            // returned.
            lock (m_LockObject)
            {
                try
                {
                    m_Logger.LogEvent("OCSConnection::GetHostEntry()", "", "", LogType.log_information);
                    _getHostEntryFinished.Reset();
                    // Cleared first so that a false return means no result arrived within the
                    // wait. A callback that completes after the 10 seconds can still set it later.
                    HostEntry = null;
                    Dns.BeginGetHostEntry(this._hostName, GetHostEntryCallback, null);
                    m_Logger.LogEvent("OCSConnection::GetHostEntry()", "begin", "", LogType.log_information);
                    // The return value of WaitOne is ignored; success is judged only by whether
                    // HostEntry was set, so a lookup that ended in an error also yields false.
                    _getHostEntryFinished.WaitOne(TimeSpan.FromSeconds(10));

                    m_Logger.LogEvent("OCSConnection::GetHostEntryCallback pending", "", "", LogType.log_information);
                    if (HostEntry == null)
                    {
                        m_Logger.LogEvent("OCSConnection::GetHostEntry pending", "return", "false",
                                          LogType.log_information);
                        return false;
                    }
                    return true;
                }
                catch (SocketException e)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Stores the result of the asynchronous lookup; a SocketException with any other error
        /// code leaves HostEntry null.
        /// </summary>
        private void GetHostEntryCallback(IAsyncResult asyncResult)
        {
            try
            {
                HostEntry = Dns.EndGetHostEntry(asyncResult);
            }
            catch (SocketException ex)
            {
                m_Logger.LogEvent("OCSConnection::GetHostEntryCallback pending", ex.Message, "",
                                  LogType.log_information);
                // For these two errors (no data, no such host), a synchronous lookup is tried as a
                // fallback. The event is set on every path, so the waiter is always released.
                if ((ex.SocketErrorCode == SocketError.NoData)
                    || (ex.SocketErrorCode == SocketError.HostNotFound))
                {
                    try
                    {
                        HostEntry = System.Net.Dns.GetHostByName(_hostName);
                        _getHostEntryFinished.Set();
                    }
                    catch (SocketException e)
                    {
                        m_Logger.LogEvent("OCSConnection::GetHostEntryCallback exception", e.Message, "",
                                          LogType.log_information);
                    }
                }

            }
            _getHostEntryFinished.Set();
        }
    }
}
