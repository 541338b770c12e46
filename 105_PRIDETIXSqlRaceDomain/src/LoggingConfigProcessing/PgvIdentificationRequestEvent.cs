/*
 * Event type whose payload is PgvIdentificationRequestArgs. It adds no members.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal sealed class PgvIdentificationRequestEvent : CompositePresentationEvent<PgvIdentificationRequestArgs>
    {
    }
}
