using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// Holds the values exactly as given; nothing can be changed after construction.
    /// </summary>
    public sealed class SessionUnloadRequest : ISessionUnloadRequest
    {
        public SessionUnloadRequest(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionContainerKey compositeSessionContainerKey,
            CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionKey compositeSessionKey, SessionIdentifier sessionInstanceIdentifier = default)
        {
            // Left out, this is default(SessionIdentifier); the other values are always given by
            // the caller.
            SessionInstanceIdentifier = sessionInstanceIdentifier;
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            CompositeSessionContainerKey = compositeSessionContainerKey;
            CompositeSessionIdentifier = compositeSessionIdentifier;
            CompositeSessionKey = compositeSessionKey;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public CompositeSessionContainerKey CompositeSessionContainerKey { get; }

        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        public CompositeSessionKey CompositeSessionKey { get; }

        public SessionIdentifier SessionInstanceIdentifier { get; }
    }
}
