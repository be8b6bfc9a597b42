/*
 * Sends outgoing messages to the server over either a plain network stream or an OpenSSL handle,
 * depending on which constructor built the writer. The connection creates one writer after
 * connecting and calls Write for each outgoing message, disconnecting when Write returns false.
 * Exceptions raised inside Write are returned as false rather than passed to the caller.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace BWNet
{
    internal class SocketWriter
    {
        private StreamWriter streamWriter;
        /// <summary>
        /// This class does not free the handle; SocketReader.Run frees it when its read loop ends.
        /// </summary>
        private IntPtr sslPtr;
        private bool isSSL = false;
        private Object m_SslLock = new Object();


        public SocketWriter(IntPtr sslPointer)
        {
            sslPtr = sslPointer;
            isSSL = true;
        }

        public SocketWriter(NetworkStream networkStream)
        {
            streamWriter = new StreamWriter(networkStream);
            // AutoFlush sends each Write to the socket without waiting for the buffer to fill.
            streamWriter.AutoFlush = true;
        }

        /// <summary>
        /// Appends a newline, which the plain reader uses as the message boundary. Plain writes are
        /// serialized on the writer, TLS writes on m_SslLock. For TLS, false is returned when
        /// SSL_write fails.
        /// </summary>
        public bool Write(string xmlString)
        {
            try
            {
                if (!isSSL)
                {
                    // The finally block releases this lock on every return path, including each
                    // catch.
                    Monitor.Enter(streamWriter);
                }

                xmlString += Environment.NewLine;

                if (isSSL)
                {
                    // A non-ASCII character becomes several bytes, so bytes.Length, not the string
                    // length, is passed to SSL_write.
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(xmlString);
                    lock (m_SslLock)
                    {
                        // Zero or below counts as a failed write; unlike the read loop, no
                        // SSL_get_error retry is attempted.
                        if (OpenSSL.Core.Native.SSL_write(sslPtr, bytes, bytes.Length) <= 0)
                        {
                            return false;
                        }
                    }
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
