using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A session served by a data service, reached at its service and web socket addresses.
    /// </summary>
    public sealed class ServiceSessionLoadRequestContext : ISessionLoadRequestContext
    {
        public ServiceSessionLoadRequestContext(Uri serviceUri, Uri webSocketUri, string sessionIdentity, IList<string> externalSessionIdentifiers)
        {
            ServiceUri = serviceUri;
            WebSocketUri = webSocketUri;
            SessionIdentity = sessionIdentity;
            ExternalSessionIdentifiers = externalSessionIdentifiers;
        }

        public Uri ServiceUri { get; }

        public Uri WebSocketUri { get; }

        public string SessionIdentity { get; }

        public IList<string> ExternalSessionIdentifiers { get; }
    }
}
