namespace PRIDETIX.SqlRace.DataFeed
{
    using System;

    /// <summary>
    /// A message received on a communication link, laid out as LiveSession.ProcessData takes it.
    /// </summary>
    public class MessageDataEventArgs : EventArgs
    {
        public MessageDataEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
