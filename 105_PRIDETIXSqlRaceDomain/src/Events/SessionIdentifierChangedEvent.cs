/*
 * Declares a distinct generic CompositePresentationEvent subtype with no added members.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionIdentifierChangedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
