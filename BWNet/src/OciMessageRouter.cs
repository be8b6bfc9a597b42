/*
 * Keeps one shared router that turns each complete XML document read by a SocketReader into
 * commands. The router subscribes to the reader when it is first created. It deserializes each
 * document with a single global serializer and passes the commands, in document order, to the
 * shared OciMessageDelegateTable. Releasing the router drops the instance, so the next request
 * makes a new one.
 */
using System;
using System.Collections;

using BWOci;

namespace BWNet
{
    internal class OciMessageRouter
    {
        private static OciMessageRouter ociMessageRouter;

        private SocketReader socketReaderRef;
        private Hashtable messageDelegateTable = new Hashtable();
        private OCISerializer[] ociSerializers;

        private OCISerializerFactory serializerFactory = OCISerializerFactory.GetInstance();

        private OciMessageRouter()
        {
            // A single-entry array; OnOciMessage uses element 0.
            this.ociSerializers = new OCISerializer[1];
            this.ociSerializers[0] = this.serializerFactory.GetSerializer("OCIGLOBALSERIALIZER");
        }

        /// <summary>
        /// The reader is captured only on first creation. After ReleaseMessageRouterInstance, a
        /// new call builds a router bound to the new reader.
        /// </summary>
        public static OciMessageRouter GetMessageRouterInstance(SocketReader socketReader)
        {
            if (null == ociMessageRouter)
            {
                ociMessageRouter = new OciMessageRouter();
                ociMessageRouter.socketReaderRef = socketReader;
                ociMessageRouter.socketReaderRef.OnReceiveOciMessage(ociMessageRouter.OnOciMessage);
            }

            return ociMessageRouter;
        }

        /// <summary>
        /// Clears the serializer array and the static reference. A caller still holding the old
        /// router can call OnConnectionError, which uses only the static delegate table.
        /// </summary>
        public static void ReleaseMessageRouterInstance()
        {
            if (ociMessageRouter != null)
            {
                for (int idx = 0; idx < ociMessageRouter.ociSerializers.Length; idx++)
                {
                    ociMessageRouter.ociSerializers[idx] = null;
                }

                ociMessageRouter.ociSerializers = null;
                ociMessageRouter = null;
            }
        }

        public void OnConnectionError()
        {
            OciMessageDelegateTable.GetMessageDelegateTable().ProcessConnectionError();
        }

        /// <summary>
        /// Runs on the reader thread. A document holding three commands results in three
        /// ProcessMessage calls on the delegate table, in order.
        /// </summary>
        public void OnOciMessage(String ociMessage)
        {
            OCIMessage ocMsg = this.ociSerializers[0].Deserialize(ociMessage, false);

            for (int i = 0; i < ocMsg.command.Length; i++)
            {
                OciMessageDelegateTable.GetMessageDelegateTable().ProcessMessage(ocMsg.command[i]);
            }
        }

        private void ProcessMessage(OCICommand command)
        {
            Type t = command.GetType();

            Console.WriteLine(t.ToString());
        }
    }
}
