using System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Api.Core.Sessions
{
    public interface ISessionLoadRequestFactory
    {
        /// <summary>
        /// A load request; the request group is the batch the load belongs to (the request's AppendBatchIdentifier).
        /// </summary>
        ISessionLoadRequest Create(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier, ISessionSummary sessionSummary, ISessionLoadRequestContext context,
            SessionLoadStrategy loadStrategy, Guid requestGroupIdentifier = default, IRecorderMappingInfo recorderMappingInfo = null);
    }
}
