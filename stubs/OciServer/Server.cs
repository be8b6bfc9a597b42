// Stand-in for the conferencing server the add-in talks to: OCI-P documents over plain TCP and
// TLS 1.2 (one document per line), and the moderator-client HTTP endpoint. Loopback only.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using BWOci;

namespace OciServer
{
    public partial class Server
    {
        // Ports: 0 picks a free port (the field holds the real one after Start); below 0 turns the
        // listener off.
        public int Port = 2208;
        public int SecurePort = 2209;
        public int HttpPort = 8080;
        // Relative paths are tried in the working directory, then beside this assembly.
        public string DataFile = "serverdata.xml";
        // Read on every SystemSoftwareVersionGetRequest, so it may change while running.
        public string Version = "20.0";
        // When set, Start writes the TLS certificate (PEM) there, e.g. the client's TSTORE.pem.
        public string CertPemPath;

        private readonly List<TcpListener> m_Listeners = new List<TcpListener>();
        private readonly List<TcpClient> m_Clients = new List<TcpClient>();
        private readonly OCISerializer m_Serializer = new OCISerializer("OciServer");
        private X509Certificate2 m_Certificate;

        /// <summary>
        /// The TLS certificate in PEM form; made once per Server, so it stays the same across
        /// Stop and Start.
        /// </summary>
        public string CertificatePem { get; private set; }

        /// <summary>
        /// Loads the data file on the first start only; a restart keeps what clients changed.
        /// </summary>
        public void Start()
        {
            lock (m_Lock)
            {
                if (m_Users == null)
                {
                    Load(ResolveDataFile());
                }
            }
            if (SecurePort >= 0 && m_Certificate == null)
            {
                MakeCertificate();
            }
            if (CertPemPath != null && CertificatePem != null)
            {
                File.WriteAllText(CertPemPath, CertificatePem);
            }
            Port = Listen(Port, client => ServeOci(client, false));
            SecurePort = Listen(SecurePort, client => ServeOci(client, true));
            HttpPort = Listen(HttpPort, ServeHttp);
        }

        /// <summary>
        /// Stops listening and drops every client connection.
        /// </summary>
        public void Stop()
        {
            lock (m_Listeners)
            {
                foreach (TcpListener listener in m_Listeners)
                {
                    listener.Stop();
                }
                m_Listeners.Clear();
            }
            DropConnections();
        }

        /// <summary>
        /// Closes every client connection, the way a server restart or a network loss does.
        /// </summary>
        public void DropConnections()
        {
            lock (m_Clients)
            {
                foreach (TcpClient client in m_Clients)
                {
                    try
                    {
                        client.Client.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception)
                    {
                    }
                    client.Close();
                }
                m_Clients.Clear();
            }
        }

        private string ResolveDataFile()
        {
            if (File.Exists(DataFile))
            {
                return DataFile;
            }
            return Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), DataFile);
        }

        private int Listen(int port, Action<TcpClient> serve)
        {
            if (port < 0)
            {
                return port;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            lock (m_Listeners)
            {
                m_Listeners.Add(listener);
            }
            StartThread(() => Accept(listener, serve));
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static void StartThread(ThreadStart start)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (m_Clients)
                    {
                        m_Clients.Add(client);
                    }
                    StartThread(() =>
                    {
                        try
                        {
                            serve(client);
                        }
                        catch (Exception)
                        {
                            // The client went away or the handshake failed.
                        }
                        finally
                        {
                            client.Close();
                            lock (m_Clients)
                            {
                                m_Clients.Remove(client);
                            }
                        }
                    });
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        /// <summary>
        /// Reads documents line by line (a document split over several lines or TLS records is
        /// joined until it ends with the closing tag) and answers each with one line.
        /// </summary>
        private void ServeOci(TcpClient client, bool secure)
        {
            Stream stream = client.GetStream();
            if (secure)
            {
                SslStream ssl = new SslStream(stream, false);
                ssl.AuthenticateAsServer(m_Certificate, false, SslProtocols.Tls12, false);
                stream = ssl;
            }
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            Session session = new Session();
            string document = "";
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                document = line.StartsWith("<?xml") ? line : document + "\n" + line;
                if (!document.TrimEnd().EndsWith("</DorlavexDocument>"))
                {
                    continue;
                }
                byte[] reply = Encoding.UTF8.GetBytes(HandleDocument(session, document.Trim()) + "\n");
                stream.Write(reply, 0, reply.Length);
                stream.Flush();
                document = "";
            }
        }

        /// <summary>
        /// A self-signed RSA certificate for localhost / 127.0.0.1, made with the openssl command.
        /// The PKCS#12 file uses legacy encryption, which Mono can read.
        /// </summary>
        private void MakeCertificate()
        {
            string dir = Path.Combine(Path.GetTempPath(), "OciServer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                RunOpenSsl(dir, "req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=localhost"
                    + " -addext subjectAltName=DNS:localhost,IP:127.0.0.1 -keyout key.pem -out cert.pem");
                RunOpenSsl(dir, "pkcs12 -export -in cert.pem -inkey key.pem -out cert.p12 -passout pass:ociserver"
                    + " -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
                m_Certificate = new X509Certificate2(Path.Combine(dir, "cert.p12"), "ociserver");
                CertificatePem = File.ReadAllText(Path.Combine(dir, "cert.pem"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void RunOpenSsl(string dir, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("openssl", arguments);
            info.WorkingDirectory = dir;
            info.UseShellExecute = false;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("openssl " + arguments + " failed: " + error);
                }
            }
        }

        /// <summary>
        /// One HTTP/1.0-style exchange per connection. GET .../getAuthenticationToken?bridgeId=&amp;conferenceId=
        /// with Basic credentials of a server user gives 200 and the BW_REDIRECTION_* headers (401
        /// with a challenge without valid credentials, 404 for an unknown conference);
        /// GET /moderator/?token= serves the moderator page for a token handed out before.
        /// </summary>
        private void ServeHttp(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
            string authorization = "";
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (line.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase))
                {
                    authorization = line.Substring(14).Trim();
                }
            }
            string target = requestLine.Length > 1 ? requestLine[1] : "/";
            string path = target.Split('?')[0];
            Dictionary<string, string> query = new Dictionary<string, string>();
            if (target.Contains("?"))
            {
                foreach (string pair in target.Substring(target.IndexOf('?') + 1).Split('&'))
                {
                    string[] parts = pair.Split(new char[] { '=' }, 2);
                    query[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
                }
            }

            string status = "404 Not Found";
            string headers = "";
            string body = "";
            lock (m_Lock)
            {
                if (path.EndsWith("/getAuthenticationToken"))
                {
                    User user = BasicUser(authorization);
                    Conference conference = FindConference(Value(query, "bridgeId"), Value(query, "conferenceId"));
                    if (user == null)
                    {
                        status = "401 Unauthorized";
                        headers = "WWW-Authenticate: Basic realm=\"OciServer\"\r\n";
                    }
                    else if (conference != null && conference.Owner == user.FullId)
                    {
                        string token = Guid.NewGuid().ToString("N");
                        m_Tokens[token] = conference;
                        status = "200 OK";
                        headers = "BW_REDIRECTION_URL: http://127.0.0.1:" + HttpPort + "/moderator\r\n"
                            + "BW_REDIRECTION_TOKEN: " + token + "\r\n";
                    }
                }
                else if (path.StartsWith("/moderator") && m_Tokens.ContainsKey(Value(query, "token")))
                {
                    Conference conference = m_Tokens[Value(query, "token")];
                    status = "200 OK";
                    body = "<html><body><h1>Moderator client</h1><p>Conference " + conference.ConferenceId + ": "
                        + WebUtility.HtmlEncode(conference.Title) + "</p></body></html>";
                }
            }
            byte[] content = Encoding.UTF8.GetBytes(body);
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/html; charset=utf-8\r\n"
                + "Content-Length: " + content.Length + "\r\nConnection: close\r\n" + headers + "\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(content, 0, content.Length);
            stream.Flush();
        }

        private static string Value(Dictionary<string, string> query, string key)
        {
            string value;
            return query.TryGetValue(key, out value) ? value : "";
        }

        private User BasicUser(string authorization)
        {
            if (!authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            string[] credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new char[] { ':' }, 2);
            User user = FindUser(credentials[0]);
            return (user != null && credentials.Length == 2 && user.Password == credentials[1]) ? user : null;
        }
    }
}
