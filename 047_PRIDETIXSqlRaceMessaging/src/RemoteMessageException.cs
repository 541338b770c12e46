/*
 * A serializable exception, thrown by ClientChannel2.SendAndReceiveMessage when a reply is flagged
 * received but holds no data; it can also wrap an inner exception.
 */
using System;

namespace PRIDETIX.SqlRace.Messaging
{
    [Serializable]
    internal class RemoteMessageException : Exception
    {
        public RemoteMessageException(string message)
            : base(message)
        {
        }

        public RemoteMessageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
