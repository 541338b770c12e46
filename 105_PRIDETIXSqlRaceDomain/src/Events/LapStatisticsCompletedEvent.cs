/*
 * Declares a distinct generic event type over CompositePresentationEvent with no added members.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class LapStatisticsCompletedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
