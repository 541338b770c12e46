namespace PRIDETIX.SqlRace.LiveDataFeedDecoder.Example
{
    using System;
    using PRIDETIX_OCS_GENERIC_DATA_INTERFACE;
    using PRIDETIX_OCS_GENERIC_DECODE_INTERFACE;

    /// <summary>
    /// The data server's part for one decoder: what the decoder sends goes to the other decoder as
    /// a message from the server; the other records the stream from its first message on.
    /// </summary>
    internal class ServerLink : IDataCallbackInterface
    {
        private readonly string name;
        private readonly bool isServer;
        /// <summary>
        /// The other decoder's recording is started on the first passed message, only once. It is
        /// never stopped here.
        /// </summary>
        private bool otherRecording;

        public ServerLink(string name, bool isServer)
        {
            this.name = name;
            this.isServer = isServer;
        }

        public IDecodeInterface Other { get; set; }

        public bool IsServer()
        {
            return isServer;
        }

        /// <summary>
        /// The stream id is ignored. Messages for every stream go to the same Other.
        /// </summary>
        public void SetStreamID(ushort streamId)
        {
        }

        public void SendMsgToServer(byte[] data)
        {
            PassOn(data, "to the server");
        }

        public void SendStreamMsgToClients(byte[] data, ushort streamId)
        {
            PassOn(data, "on stream " + streamId);
        }

        public void SendStreamPriorityMsgToClients(byte[] data, ushort streamId)
        {
            PassOn(data, "at priority on stream " + streamId);
        }

        public void ConfigComplete(string sessionKey)
        {
            Console.WriteLine($"{name}: configuration of session {sessionKey} complete");
        }

        public void RecordingComplete()
        {
            Console.WriteLine($"{name}: recording complete");
        }

        private void PassOn(byte[] data, string how)
        {
            Console.WriteLine($"{name}: sends {data.Length} bytes {how}");
            if (!otherRecording)
            {
                otherRecording = true;
                // Handle 1 is the same recording handle that Program uses for the server.
                Other.OnRecordStart(new IntPtr(1), 0);
            }

            // Other must be set before the decoder sends anything. Otherwise this call throws
            // NullReferenceException.
            Other.HandleMsg(true, data);
        }
    }
}
