/*
 * A serializable exception type that carries only a message text, with no inner exception.
 */
using System;

namespace PRIDETIX.SqlRace.Messaging
{
    [Serializable]
    internal class RemoteConnectionException : Exception
    {
        public RemoteConnectionException(string message)
            : base(message)
        {
        }
    }
}
