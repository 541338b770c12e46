using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Client.Platform.Sessions
{
    public sealed class SessionUnloadRequestFactory : ISessionUnloadRequestFactory
    {
        public ISessionUnloadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionContainerKey compositeSessionContainerKey,
            CompositeSessionIdentifier compositeSessionIdentifier, CompositeSessionKey compositeSessionKey, SessionIdentifier sessionInstanceIdentifier = default)
        {
            // Every value is passed on unchanged; a left-out instance identifier stays
            // default(SessionIdentifier).
            return new SessionUnloadRequest(compositeSessionContainerIdentifier, compositeSessionContainerKey, compositeSessionIdentifier, compositeSessionKey,
                sessionInstanceIdentifier);
        }
    }
}
