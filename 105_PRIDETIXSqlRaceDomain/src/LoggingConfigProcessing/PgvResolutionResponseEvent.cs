/*
 * Event type carrying PgvResolutionDetails as its payload. It adds no members.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class PgvResolutionResponseEvent : CompositePresentationEvent<PgvResolutionDetails>
    {

    }
}
