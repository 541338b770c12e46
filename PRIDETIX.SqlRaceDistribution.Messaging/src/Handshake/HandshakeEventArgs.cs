using System;

namespace PRIDETIX.SqlRaceDistribution.Messaging.Handshake
{
    /// <summary>
    /// One progress, success or error message of a handshake step.
    /// </summary>
    public class HandshakeEventArgs : EventArgs
    {
        public HandshakeEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
