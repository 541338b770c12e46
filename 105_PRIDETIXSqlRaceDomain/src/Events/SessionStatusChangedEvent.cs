/*
 * Declares a separate generic event type with no members beyond CompositePresentationEvent.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionStatusChangedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
