using System;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Client.Platform.Sessions
{
    public sealed class SessionLoadRequestFactory : ISessionLoadRequestFactory
    {
        public ISessionLoadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            ISessionSummary sessionSummary, ISessionLoadRequestContext context, SessionLoadStrategy loadStrategy, Guid requestGroupIdentifier = default,
            IRecorderMappingInfo recorderMappingInfo = null)
        {
            // requestGroupIdentifier becomes the request's AppendBatchIdentifier; when it is left
            // out, that is Guid.Empty.
            return new SessionLoadRequest(compositeSessionContainerIdentifier, compositeSessionIdentifier, sessionSummary, context, loadStrategy, requestGroupIdentifier,
                recorderMappingInfo);
        }
    }
}
