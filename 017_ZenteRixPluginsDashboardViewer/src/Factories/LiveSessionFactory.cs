using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Creates a live session reported by a dashboard server.
    /// </summary>
    internal sealed class LiveSessionFactory : ILiveSessionFactory
    {
        private readonly ITimeProvider timeProvider;

        public LiveSessionFactory(
            ITimeProvider timeProvider)
        {
            this.timeProvider = timeProvider;
        }

        /// <summary>
        /// sessionStaleTimeMs defaults to 0 and is passed on unchanged. Every session created
        /// shares the same time provider.
        /// </summary>
        public IDashboardLiveSession Create(string sessionKey, IEnumerable<IDashboardParameterData> parameterData, int sessionStaleTimeMs = 0)
        {
            return new LiveSession(timeProvider, sessionKey, parameterData, sessionStaleTimeMs);
        }
    }
}
