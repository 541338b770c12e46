/*
 * Event type carrying a PgvInfo as its payload. It adds no members.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal sealed class PgvResolutionRequestEvent : CompositePresentationEvent<PgvInfo>
    {
    }
}
