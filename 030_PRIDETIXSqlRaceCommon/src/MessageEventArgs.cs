using System;

namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// Raised for each message a channel sends or receives: its entity type number and its size on
    /// the wire.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(ushort messageType, int sizeInBytes)
        {
            MessageType = messageType;
            SizeInBytes = sizeInBytes;
        }

        public ushort MessageType { get; }

        public int SizeInBytes { get; }
    }
}
