using System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Api.Core.Sessions
{
    public interface ISessionLoadRequestFactory
    {
        ISessionLoadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier, ISessionSummary sessionSummary, ISessionLoadRequestContext context,
            SessionLoadStrategy loadStrategy, Guid requestGroupIdentifier = default);
    }
}
