/*
 * Adds zero-length transient markers to sessions that are currently active. The service looks up
 * the session through the injected IActiveSessionManager, and the static provider returns whatever
 * ISessionTransientMarkerService the ServiceLocator resolves.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SessionTransientMarkerService : ISessionTransientMarkerService
    {
        private readonly IActiveSessionManager activeSessionManager;

        public SessionTransientMarkerService(IActiveSessionManager activeSessionManager)
        {
            this.activeSessionManager = activeSessionManager;
        }

        public void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description)
        {
            var session = this.activeSessionManager.GetSession(sessionKey);
            // An unknown or inactive key is only traced, and the call returns without error, so
            // callers get no signal that nothing was added.
            if (session == null)
            {
                Log.Trace($"SessionTransientMarkerService.AddTransientMarker failed, returned Session is null.");
                return;
            }

            // Start and end are both markerStartTime, which gives a marker with no duration; the
            // type string is fixed to MARKER.
            Marker marker = Marker.CreateTransientMarker(markerStartTime, markerStartTime, label, "MARKER", description);
            session.Markers.Add(marker);
        }
    }

    public static class SessionTransientMarkerServiceProvider
    {
        /// <summary>
        /// Returns an instance of ISessionTransientMarkerService which is used to control access to functionality that handles operations for transient markers against active sessions.
        /// </summary>
        /// <returns>Instance of ISessionTransientMarkerService.</returns>
        public static ISessionTransientMarkerService SessionTransientMarkerService()
        {
            return ServiceLocator.GetInstance<ISessionTransientMarkerService>();
        }
    }
}
