using System;
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// Where a data service answers, as kept in the user's settings.
    /// </summary>
    public sealed class ServiceConnectionConfig : IServiceConnectionConfig
    {
        public ServiceConnectionConfig(Uri uri, Uri webSocketUri)
        {
            Uri = uri;
            WebSocketUri = webSocketUri;
        }

        public Uri Uri { get; }

        /// <summary>
        /// Null when the service streams no live data.
        /// </summary>
        public Uri WebSocketUri { get; }
    }
}
