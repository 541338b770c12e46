/*
 * Declares an event whose payload is SessionCombinedArgs, adding nothing to
 * CompositePresentationEvent.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionCombinedEvent : CompositePresentationEvent<SessionCombinedArgs>
    {
    }
}
