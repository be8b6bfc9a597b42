using System;
using System.IO;
using Microsoft.Win32;

namespace LorraLin.Tests
{
    /// <summary>
    /// One conferencing server stand-in for the whole test run, on free loopback ports; its
    /// certificate is written to TSTORE.pem in the working directory, where the client looks for it.
    /// The install path goes into Mono's registry (MONO_REGISTRY_PATH, set by test.sh).
    /// </summary>
    public static class ServerFixture
    {
        private static OciServer.Server m_Server;

        public static OciServer.Server Server
        {
            get
            {
                if (m_Server == null)
                {
                    string installFolder = Path.GetDirectoryName(typeof(ServerFixture).Assembly.Location);
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DorlaVex\DalsaDex Conferencing Outlook Plugin"))
                    {
                        key.SetValue("installPath", installFolder.TrimEnd('/') + "/");
                    }
                    m_Server = new OciServer.Server { Port = 0, SecurePort = 0, HttpPort = 0, CertPemPath = Path.GetFullPath("TSTORE.pem") };
                    m_Server.Start();
                }
                return m_Server;
            }
        }
    }
}
