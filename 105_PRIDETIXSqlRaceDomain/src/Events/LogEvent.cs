/*
 * Declares a separate generic CompositePresentationEvent subtype that adds no members.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class LogEvent<T> : CompositePresentationEvent<T>
    {
    }
}
