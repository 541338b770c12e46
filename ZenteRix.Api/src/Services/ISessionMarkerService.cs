using SELNEVO.Core;

namespace ZenteRix.Api.Services
{
    /// <summary>
    /// Adds markers to loaded sessions.
    /// </summary>
    public interface ISessionMarkerService
    {
        /// <summary>
        /// Adds a marker at the time (ns) to the session with the key, shown while the session is loaded and not stored
        /// with it.
        /// </summary>
        void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description);
    }
}
