/*
 * The reader thread reads either ISO-8859-1 text lines from a network stream or decrypted chunks
 * from an OpenSSL session. Each non-empty piece goes through ProcessXmlMessage, which joins pieces
 * until one ends with the closing document tag and then invokes every subscribed handler.
 * OCSConnection starts Run on a thread and ends it with Stop. When the loop exits, Run calls
 * OCSConnection.Disconnect(true) and releases the stream reader or, except in the portal-client
 * case, the OpenSSL session.
 */
using System;
using System.IO;
using System.Net.Sockets;

using BWOci;

namespace BWNet
{
    /// <summary>
    /// Reads from either a plain stream or an OpenSSL handle on its own thread and reassembles
    /// messages that end with "&lt;/DorlavexDocument&gt;" before passing them to subscribers.
    /// </summary>
    internal class SocketReader
    {
        public delegate void ReceiveOciMessage(String ociMessage);

        /// <summary>
        /// Sizes one read buffer for the largest TLS record: 5 + (1024 + (1024 + 16384)) = 18437
        /// bytes.
        /// </summary>
        private const int SSL3_RT_HEADER_LENGTH = 5;

        private const int SSL3_RT_MAX_PLAIN_LENGTH = 16384;
        private const int SSL3_RT_MAX_COMPRESSED_LENGTH = (1024 + SSL3_RT_MAX_PLAIN_LENGTH);
        private const int SSL3_RT_MAX_ENCRYPTED_LENGTH = (1024 + SSL3_RT_MAX_COMPRESSED_LENGTH);
        private const int SSL3_RT_MAX_PACKET_SIZE = (SSL3_RT_MAX_ENCRYPTED_LENGTH + SSL3_RT_HEADER_LENGTH);

        private StreamReader streamReader = null;
        private IntPtr sslPtr;
        /// <summary>
        /// Set true at the start of Run and cleared by Stop or by a read failure; the loop checks
        /// it once per read.
        /// </summary>
        private bool bRun = false;
        private bool isSSL = false;

        private OCSConnection m_Parent;
        /// <summary>
        /// Recreated for every SSL read, so it holds only the bytes of that read.
        /// </summary>
        private MemoryStream decrypted_data_stream = null;

        private ReceiveOciMessage receiveOciMessage = null;
        /// <summary>
        /// Collects the pieces of a document that arrived split across reads until its closing tag
        /// appears.
        /// </summary>
        private string incompleteMessage = String.Empty;
        private BWNetLogger m_Logger = BWNetLogger.GetInstance();

        public SocketReader(NetworkStream networkStream, OCSConnection parent)
        {
            m_Parent = parent;
            streamReader = new StreamReader(networkStream, System.Text.Encoding.GetEncoding("iso-8859-1"));
        }

        public SocketReader(IntPtr sslPointer, OCSConnection parent)
        {
            sslPtr = sslPointer;
            m_Parent = parent;
            isSSL = true;
        }

        /// <summary>
        /// Clears the run flag and, on the plain path, disposes the stream reader, which closes the
        /// network stream beneath it. It then pauses 500 ms.
        /// </summary>
        public void Stop()
        {
            bRun = false;
            if (!isSSL)
            {
                streamReader.Dispose();
            }

            System.Threading.Thread.Sleep(500);
        }

        public void Run()
        {
            bool isExceptionForPortalClient = false;

            bRun = true;

            while (bRun)
            {
                try
                {
                    string xmlMessage = "";
                    if (isSSL)
                    {
                        byte[] readBuffer = new byte[SSL3_RT_MAX_PACKET_SIZE];

                        // One SSL_read can return only part of a document, so a document may span
                        // several iterations.
                        Int32 len = OpenSSL.Core.Native.SSL_read(sslPtr, readBuffer, readBuffer.Length);
                        if (len > 0)
                        {
                            // The seeks leave the stream at position 0 holding exactly len bytes,
                            // so the StreamReader below reads just this chunk. For example, a
                            // 300-byte read yields a 300-byte stream that is read from the start.
                            decrypted_data_stream = new MemoryStream();

                            long originalPos = decrypted_data_stream.Position;
                            decrypted_data_stream.Seek(0, SeekOrigin.End);                          
                            decrypted_data_stream.Write(readBuffer, 0, len);
                            decrypted_data_stream.Seek(originalPos, SeekOrigin.Begin);
                        }
                        else
                        {
                            // SSL_ERROR_WANT_READ (2) and SSL_ERROR_WANT_WRITE (3) retry the read;
                            // any other error, or the peer's close, ends the loop.
                            int error = OpenSSL.Core.Native.SSL_get_error(sslPtr, len);
                            if (error == 2 || error == 3)
                                continue;
                            break;
                        }

                        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("ISO-8859-1");
                        // Disposing the reader also disposes the MemoryStream; the decoded text is
                        // trimmed before it is checked.
                        using (StreamReader sr = new StreamReader(decrypted_data_stream, enc, false, 4096))
                        {
                            xmlMessage = sr.ReadToEnd().Trim();
                        }
                    }
                    else
                    {
                        // ReadLine returns null at end of stream, and the check below turns that
                        // into a normal loop exit.
                        xmlMessage = streamReader.ReadLine();
                    }

                    if (null == xmlMessage)
                        break;

                    // Empty lines, and chunks that trim to nothing, are skipped.
                    if (xmlMessage.Length > 0)
                        ProcessXmlMessage(xmlMessage);

                }
                catch (IOException ioe)
                {
                    // Socket errors by native code: a time-out and a would-block retry the read, an
                    // interrupted call stops the loop, and any other code ends it. If Stop already
                    // cleared bRun, the loop exits at once.
                    if (null != ioe.InnerException as SocketException)
                    {
                        // outlook exit, then terminate thread immediatedly
                        if (bRun == false)
                            break;

                        if (((SocketException)ioe.InnerException).NativeErrorCode == (int)SocketError.TimedOut)
                        {
                            continue;
                        }
                        else if (((SocketException)ioe.InnerException).NativeErrorCode == (int)SocketError.WouldBlock)
                        {
                            continue;
                        }
                        else if (((SocketException)ioe.InnerException).NativeErrorCode == (int)SocketError.Interrupted)
                        {
                            bRun = false;
                            break;
                        }
                        else
                        {
                            bRun = false;
                        }
                    }
                    else
                    {
                        bRun = false;
                    }
                    break;
                }
                catch (InvalidOperationException ex)
                {
                    // Only this exact message text sets the portal-client flag, which makes the
                    // SSL exit below skip Disconnect and the session release. Any
                    // InvalidOperationException still stops the loop and logs the partial
                    // document.
                    if (ex.Message == "There is an error in XML document (2, 2882).") // no xml documenet found
                    {
                        isExceptionForPortalClient = true;
                    }
                    bRun = false;
                    m_Logger.LogEvent("Socket Reading exception", ex.Message, "Error", LogType.log_information);
                    m_Logger.LogEvent("Response on exception", incompleteMessage, "", LogType.log_information);
                }
                catch (Exception e)
                {
                    bRun = false;
                    m_Logger.LogEvent("Socket Reading exception", e.Message, "Error", LogType.log_information);
                }
            }

            // Runs for every way out of the loop. Disconnect(true) comes first, so the connection
            // state is cleared without aborting this thread. SSL_shutdown is called a second time
            // when the first call does not return 1, which completes OpenSSL's two-step close.
            if (isSSL)
            {
                if (!isExceptionForPortalClient)
                {
                    m_Parent.Disconnect(true);
                    Int32 shutResponse = OpenSSL.Core.Native.SSL_shutdown(sslPtr);
                    if (shutResponse != 1)
                    {
                        OpenSSL.Core.Native.SSL_shutdown(sslPtr);
                    }

                    OpenSSL.Core.Native.SSL_free(sslPtr);
                    sslPtr = IntPtr.Zero;
                }
            }
            else
            {
                m_Parent.Disconnect(true);
                streamReader.Close();
            }
        }

        /// <summary>
        /// A piece that starts with the XML declaration begins a new document and drops any
        /// unfinished one, and any other piece is appended. The joined text is delivered once a
        /// piece ends with the closing tag. For example, a declaration-and-opening piece followed
        /// by a piece ending in the closing tag produces one handler call with both joined.
        /// </summary>
        private void ProcessXmlMessage(string xmlMessage)
        {
            xmlMessage = xmlMessage.Trim('\r', '\n', '\t');

            m_Logger.LogEvent("Response of xml", xmlMessage, "", LogType.log_information);

            // Puts back the missing angle bracket on a leading "?xml". Replace changes every
            // "?xml" in the text, not only the first.
            if (xmlMessage.StartsWith("?xml"))
                xmlMessage = xmlMessage.Replace("?xml", "<?xml");

            if (xmlMessage.StartsWith("<?xml"))
            {
                if (xmlMessage.EndsWith("</DorlavexDocument>"))
                {
                    // Invokes the subscribed handlers on this thread; a document that arrives
                    // whole in one piece leaves incompleteMessage untouched.
                    receiveOciMessage(xmlMessage);
                }
                else
                {
                    incompleteMessage = xmlMessage;
                }
            }
            else
            {
                incompleteMessage += xmlMessage;

                m_Logger.LogEvent("Response of another temp", incompleteMessage, "", LogType.log_information);

                // The closing tag is checked on the newest piece, not on the joined text.
                if (xmlMessage.EndsWith("</DorlavexDocument>"))
                {
                    receiveOciMessage(incompleteMessage);
                    m_Logger.LogEvent("Response-No Exception", incompleteMessage, "", LogType.log_information);
                    incompleteMessage = "";
                }
            }
        }

        /// <summary>
        /// Adds to the invocation list instead of replacing it, so each document goes to every
        /// registered handler in registration order, such as OCSConnection's handler and then the
        /// router's OnOciMessage.
        /// </summary>
        public void OnReceiveOciMessage(ReceiveOciMessage recvOciMsg)
        {
            receiveOciMessage += recvOciMsg;
        }
    }
}
