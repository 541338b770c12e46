using System;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Client.Platform.Sessions
{
    public sealed class SessionLoadRequest : ISessionLoadRequest
    {
        public SessionLoadRequest(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, CompositeSessionIdentifier compositeSessionIdentifier,
            ISessionSummary sessionSummary, ISessionLoadRequestContext context, SessionLoadStrategy loadStrategy, Guid requestGroupIdentifier)
        {
            CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            CompositeSessionIdentifier = compositeSessionIdentifier;
            SessionSummary = sessionSummary;
            Context = context;
            LoadStrategy = loadStrategy;
            RequestGroupIdentifier = requestGroupIdentifier;
        }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public CompositeSessionIdentifier CompositeSessionIdentifier { get; }

        public ISessionSummary SessionSummary { get; }

        public ISessionLoadRequestContext Context { get; }

        public SessionLoadStrategy LoadStrategy { get; }

        public Guid RequestGroupIdentifier { get; }

        public bool ClearContainer { get; set; }
    }
}
