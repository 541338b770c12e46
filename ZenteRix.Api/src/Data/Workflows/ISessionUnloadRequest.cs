using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;

namespace ZenteRix.Api.Data.Workflows
{
    /// <summary>
    /// A request to unload a composite session from a set, queued on the session service.
    /// </summary>
    public interface ISessionUnloadRequest
    {
        CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        CompositeSessionContainerKey CompositeSessionContainerKey { get; }

        CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        CompositeSessionKey CompositeSessionKey { get; }
    }
}
