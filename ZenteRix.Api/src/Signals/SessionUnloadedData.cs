using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// What was unloaded: a composite session of a set, or one session of it (SessionInstanceIdentifier Empty: the
    /// whole composite session).
    /// </summary>
    public sealed class SessionUnloadedData
    {
        public SessionUnloadedData(CompositeSessionKey compositeSessionKey, CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier,
            CompositeSessionIdentifier compositeSessionInstanceIdentifier, SessionIdentifier sessionInstanceIdentifier)
        {
            // The four values are stored as given, with no check that they refer to the same
            // composite session.
            CompositeSessionKey = compositeSessionKey;
            CompositeSessionContainerInstanceIdentifier = compositeSessionContainerInstanceIdentifier;
            CompositeSessionInstanceIdentifier = compositeSessionInstanceIdentifier;
            // Empty marks the unload of the whole composite session, so check it before looking up
            // one session.
            SessionInstanceIdentifier = sessionInstanceIdentifier;
        }

        public CompositeSessionKey CompositeSessionKey { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerInstanceIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionInstanceIdentifier { get; }

        public SessionIdentifier SessionInstanceIdentifier { get; }
    }
}
