/*
 * Declares its own generic event type; it adds nothing to CompositePresentationEvent.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class LapStatisticsPersistedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
