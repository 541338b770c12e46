using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Data.Workflows
{
    /// <summary>
    /// A request to unload a composite session from a set (or one session of it), queued on the session service.
    /// </summary>
    public interface ISessionUnloadRequest
    {
        CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        CompositeSessionContainerKey CompositeSessionContainerKey { get; }

        CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        CompositeSessionKey CompositeSessionKey { get; }

        /// <summary>
        /// The one session of the composite session to unload; Empty: the whole composite session.
        /// </summary>
        SessionIdentifier SessionInstanceIdentifier { get; }
    }
}
