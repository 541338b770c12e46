/*
 * Declares a separate generic event type over CompositePresentationEvent with no members of its
 * own.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SessionConfigurationAddedEvent<T> : CompositePresentationEvent<T>
    {
    }
}
