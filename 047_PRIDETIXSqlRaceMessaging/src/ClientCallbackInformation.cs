/*
 * Immutable record pairing a client's callback with its identifier, protocol version and IP
 * address; the constructor sets each value once and the setters are private.
 */
using System;

namespace PRIDETIX.SqlRace.Messaging
{
    internal class ClientCallbackInformation
    {
        public ClientCallbackInformation(IClientCallback clientCallback, Guid clientIdentifier, ushort clientVersion, string ipAddress)
        {
            ClientCallback = clientCallback;
            ClientIdentifier = clientIdentifier;
            IpAddress = ipAddress;
            ClientVersion = clientVersion;
        }

        public IClientCallback ClientCallback { get; private set; }

        public Guid ClientIdentifier { get; private set; }

        public ushort ClientVersion { get; private set; }

        public string IpAddress { get; private set; }
    }
}
