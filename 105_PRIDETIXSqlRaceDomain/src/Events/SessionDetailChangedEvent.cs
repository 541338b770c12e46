/*
 * Declares its own generic event type, adding nothing to CompositePresentationEvent.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionDetailChangedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
