/*
 * Declares its own generic event type over CompositePresentationEvent, adding nothing.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionInformationChangedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
