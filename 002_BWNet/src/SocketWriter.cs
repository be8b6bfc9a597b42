using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace BWNet
{
    internal class SocketWriter
    {
        private StreamWriter streamWriter;
        private IntPtr sslPtr;
        private bool isSSL = false;


        public SocketWriter(IntPtr sslPointer)
        {
            sslPtr = sslPointer;
            isSSL = true;
        }

        public SocketWriter(NetworkStream networkStream)
        {
            streamWriter = new StreamWriter(networkStream);
            streamWriter.AutoFlush = true;
        }

        /// <summary>
        /// Appends a newline, which the plain reader uses as the message boundary. Plain writes are
        /// serialized on the writer. For TLS, the result of SSL_write is not checked, so true is
        /// returned even if it fails.
        /// </summary>
        public bool Write(string xmlString)
        {
            try
            {
                if (!isSSL)
                {
                    Monitor.Enter(streamWriter);
                }

                xmlString += Environment.NewLine;

                if (isSSL)
                {
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xmlString);
                    OpenSSL.Core.Native.SSL_write(sslPtr, bytes, bytes.Length);
                }
                else
                {
                    streamWriter.Write(xmlString);
                    streamWriter.Flush();
                }

                return true;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (!isSSL)
                {
                    Monitor.Exit(streamWriter);
                }
            }
        }
    }
}
