/*
 * Adds a labelled, described marker at a start time to the session given by key.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain
{
    public interface ISessionTransientMarkerService
    {
        void AddTransientMarker(SessionKey sessionKey, long markerStartTime, string label, string description);
    }
}
