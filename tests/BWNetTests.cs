using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BWNet;
using BWOci;
using Xunit;

namespace LorraLin.Tests
{
    /// <summary>
    /// BWNet as the add-in uses it: OCSConnection, OCISerializer and the delegate table's
    /// subscriptions, against the server stand-in.
    /// </summary>
    public class BWNetTests : IDisposable
    {
        // The delegate table is process-wide and keeps its handlers, so each kind is subscribed
        // once and routed to the running test.
        private static BWNetTests s_Current;
        /// <summary>
        /// Set only after all four subscriptions are registered, and never reset, so later
        /// instances skip the block and reuse the same lambdas through s_Current.
        /// </summary>
        private static bool s_Subscribed;

        /// <summary>
        /// Filled on the connection's reader thread and read by the test thread, hence the lock
        /// around Add and the last-element read.
        /// </summary>
        private readonly List<OCICommand> m_Received = new List<OCICommand>();
        /// <summary>
        /// AutoResetEvent: one Set releases one WaitOne and then clears itself, so each wait in
        /// Send consumes one arrival.
        /// </summary>
        private readonly AutoResetEvent m_Arrived = new AutoResetEvent(false);
        /// <summary>
        /// Counted with Interlocked because the connection-error subscriber runs off the test
        /// thread.
        /// </summary>
        private int m_ConnectionErrors;
        private readonly OCISerializer m_Serializer = new OCISerializer("MeetMe");
        /// <summary>
        /// Ticks keeps the session id different from one test instance to the next.
        /// </summary>
        private readonly string m_SessionId = "MeetMe-test-" + DateTime.Now.Ticks;
        private OCSConnection m_Connection;
        // When set, the reader thread waits in the subscriber until it is signalled.
        private ManualResetEvent m_Hold;

        public BWNetTests()
        {
            // Assigned before any subscription, so responses from this point on reach this
            // instance.
            s_Current = this;
            if (!s_Subscribed)
            {
                OciMessageDelegateTable table = OciMessageDelegateTable.GetMessageDelegateTable();
                table.AuthenticationResponseSubscription(c => s_Current.OnCommand(c));
                table.LoginResponse14sp4Subscription(c => s_Current.OnCommand(c));
                table.ErrorResponseSubscription(c => s_Current.OnCommand(c));
                // The lambda reads s_Current at call time, so the count goes to the running test,
                // not to the one that subscribed.
                table.ConnectionErrorSubscription(() => Interlocked.Increment(ref s_Current.m_ConnectionErrors));
                s_Subscribed = true;
            }
        }

        public void Dispose()
        {
            // Null when a test never connects, as in the delegate-table test.
            if (m_Connection != null)
            {
                m_Connection.Disconnect();
            }
        }

        private void OnCommand(OCICommand command)
        {
            lock (m_Received)
            {
                m_Received.Add(command);
            }
            // Signalled before the hold so Send's wait returns even while the reader thread stays
            // blocked below.
            m_Arrived.Set();
            if (m_Hold != null)
            {
                m_Hold.WaitOne();
            }
        }

        private string Serialize(OCICommand command)
        {
            OCIMessage message = new OCIMessage();
            message.ItemElementName = ItemChoiceType.SessionId;
            message.Item = m_SessionId;
            message.command = new OCICommand[] { command };
            // The echo carries the request's type name; LoginOverPlainTcp checks that it comes
            // back unchanged on the response.
            command.echo = command.GetType().Name;
            return m_Serializer.SerializeToString(message);
        }

        private OCICommand Send(OCICommand command)
        {
            string message = Serialize(command);
            // Reset first so a signal left from an earlier, unawaited response cannot satisfy this
            // wait.
            m_Arrived.Reset();
            Assert.True(m_Connection.SendMessage(message));
            // Waits at most 10 seconds. The last recorded command is taken as this request's
            // response.
            Assert.True(m_Arrived.WaitOne(10000), "no response");
            lock (m_Received)
            {
                return m_Received[m_Received.Count - 1];
            }
        }

        // The add-in's SecureHash: MD5 of nonce + ":" + SHA1(password), lower-case hex.
        private static string Hex(HashAlgorithm algorithm, string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in algorithm.ComputeHash(Encoding.ASCII.GetBytes(text)))
            {
                // Two lower-case hex digits per byte, e.g. byte 10 gives "0a", so an MD5 digest
                // yields 32 characters.
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();
        }

        private OCICommand Login(string password)
        {
            AuthenticationResponse auth = Assert.IsType<AuthenticationResponse>(Send(new AuthenticationRequest { userId = "alice" }));
            Assert.False(string.IsNullOrEmpty(auth.nonce));
            // signed = MD5(nonce + ":" + SHA1-hex(password)); the server must derive the same
            // value from the stored password for the login to succeed.
            string signed = Hex(MD5.Create(), auth.nonce + ":" + Hex(SHA1.Create(), password));
            // Returns whatever the server answers: a LoginResponse14sp4 on success, or an
            // ErrorResponse, as WrongPasswordReachesTheErrorSubscriber expects.
            return Send(new LoginRequest14sp4 { userId = "alice", signedPassword = signed });
        }

        [Fact]
        public void LoginOverPlainTcp()
        {
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ServerFixture.Server.Port, false));

            LoginResponse14sp4 login = Assert.IsType<LoginResponse14sp4>(Login("alice123"));
            Assert.Equal("example.com", login.userDomain);
            Assert.Equal("LoginRequest14sp4", login.echo);
        }

        [Fact]
        public void UnreachableServerFailsTheConnect()
        {
            // Port 0 lets the system pick a free port; stopping the listener leaves nothing
            // listening there, so Connect must report failure.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            m_Connection = new OCSConnection();
            Assert.False(m_Connection.Connect("127.0.0.1", port, false));
        }

        [Fact]
        public void WrongPasswordReachesTheErrorSubscriber()
        {
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ServerFixture.Server.Port, false));

            ErrorResponse error = Assert.IsType<ErrorResponse>(Login("wrong"));
            Assert.Contains("password", error.summaryEnglish, StringComparison.OrdinalIgnoreCase);
        }

        [Fact]
        public void LoginOverTls()
        {
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ServerFixture.Server.SecurePort, true));

            Assert.IsType<LoginResponse14sp4>(Login("alice123"));
        }

        [Fact]
        public void WritesFromSeveralThreadsOverTlsAllArrive()
        {
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ServerFixture.Server.SecurePort, true));
            string request = Serialize(new AuthenticationRequest { userId = "alice" });
            // Four threads each send 50 messages, so 200 successful writes and 200 responses are
            // expected.
            int sent = 0;
            List<Thread> threads = new List<Thread>();
            for (int t = 0; t < 4; t++)
            {
                threads.Add(new Thread(() =>
                {
                    for (int i = 0; i < 50; i++)
                    {
                        if (m_Connection.SendMessage(request))
                        {
                            Interlocked.Increment(ref sent);
                        }
                    }
                }));
            }
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            // Polls for up to 50 × 100 ms = 5 seconds, stopping early once all 200 responses are
            // in.
            for (int i = 0; i < 50 && m_Received.Count < 200; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(200, sent);
            Assert.Equal(200, m_Received.Count);
        }

        [Fact]
        public void WriteOnALostTlsConnectionFails()
        {
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ServerFixture.Server.SecurePort, true));
            // The reader thread stays in the subscriber, so only the writes meet the loss.
            m_Hold = new ManualResetEvent(false);
            Send(new AuthenticationRequest { userId = "alice" });

            ServerFixture.Server.DropConnections();
            // Gives the drop time to reach the client before writing.
            Thread.Sleep(200);
            string request = Serialize(new AuthenticationRequest { userId = "alice" });
            // True only if both writes report success; the second write is tried only after the
            // first succeeds.
            bool sent = m_Connection.SendMessage(request) && m_Connection.SendMessage(request);
            // Releases the reader thread before the assertion, so it is not left blocked in the
            // subscriber.
            m_Hold.Set();
            Assert.False(sent);
        }

        [Fact]
        public void ServerClosingTheConnectionIsHeard()
        {
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ServerFixture.Server.Port, false));
            Assert.IsType<LoginResponse14sp4>(Login("alice123"));

            ServerFixture.Server.DropConnections();
            // Polls for up to 5 seconds. The assertion below then requires exactly one error
            // report, not one per failed read.
            for (int i = 0; i < 50 && m_ConnectionErrors == 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(1, m_ConnectionErrors);
            Assert.False(m_Connection.Connected);
        }

        [Fact]
        public void ResponseInSeveralPiecesIsDeliveredOnce()
        {
            // A bare listener acts as the peer, so the test controls how the response bytes
            // arrive.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            m_Connection = new OCSConnection();
            Assert.True(m_Connection.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, false));
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                OCIMessage message = new OCIMessage();
                message.ItemElementName = ItemChoiceType.SessionId;
                message.Item = m_SessionId;
                message.command = new OCICommand[] { new AuthenticationResponse { nonce = "12345", echo = "e" } };
                // The trailing newline ends the message on the wire.
                byte[] bytes = Encoding.UTF8.GetBytes(m_Serializer.SerializeToString(message) + "\n");
                NetworkStream stream = peer.GetStream();
                // Splits the message into two writes 300 ms apart, so the reader receives it as
                // separate pieces.
                int half = bytes.Length / 2;
                stream.Write(bytes, 0, half);
                stream.Flush();
                Thread.Sleep(300);
                stream.Write(bytes, half, bytes.Length - half);

                Assert.True(m_Arrived.WaitOne(5000));
                // Extra wait so that a second, duplicate delivery would show up before
                // Assert.Single.
                Thread.Sleep(300);
                Assert.Single(m_Received);
                Assert.Equal("12345", ((AuthenticationResponse)m_Received[0]).nonce);
            }
            listener.Stop();
        }

        [Fact]
        public void SubscriptionsClearedAreNotCalledAfterANewSubscription()
        {
            // A fresh table, not the process-wide one, so clearing it leaves other tests'
            // subscriptions untouched.
            OciMessageDelegateTable table = new OciMessageDelegateTable();
            int cleared = 0, current = 0;
            table.ErrorResponseSubscription(c => cleared++);
            table.ClearAllSubscriptions();
            table.ErrorResponseSubscription(c => current++);

            table.ProcessMessage(new ErrorResponse());
            Assert.Equal(0, cleared);
            Assert.Equal(1, current);
        }
    }
}
