// Stand-in for the conferencing server: the program's entry point.
// Usage: OciServer.exe [--port 2208] [--secure-port 2209] [--http-port 8080] [--data serverdata.xml]
//                      [--version 20.0] [--cert-pem TSTORE.pem]
using System;
using System.Threading;

namespace OciServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Server server = new Server();
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (value == null ? "" : args[i])
                {
                    case "--port":
                        server.Port = int.Parse(value);
                        break;
                    case "--secure-port":
                        server.SecurePort = int.Parse(value);
                        break;
                    case "--http-port":
                        server.HttpPort = int.Parse(value);
                        break;
                    case "--data":
                        server.DataFile = value;
                        break;
                    case "--version":
                        server.Version = value;
                        break;
                    case "--cert-pem":
                        server.CertPemPath = value;
                        break;
                    default:
                        Console.Error.WriteLine("Unknown or incomplete option: " + args[i]);
                        return 2;
                }
            }
            server.Start();
            Console.WriteLine("OciServer listening on 127.0.0.1:" + server.Port + " (plain), :" + server.SecurePort
                + " (TLS), http :" + server.HttpPort);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
