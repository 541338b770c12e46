using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using ZenteRix.Api.Services;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionMarkerService"/> over SQL Race's transient markers of the sessions it holds open.
    /// </summary>
    public sealed class SessionMarkerService : ISessionMarkerService
    {
        public void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description)
        {
            Core.Initialize();
            SessionTransientMarkerServiceProvider.SessionTransientMarkerService().AddTransientMarker(sessionKey, markerStartTime, label, description);
        }
    }
}
