/*
 * Event type whose payload is ErrorReportingEventDetails.
 */
namespace PRIDETIX.SqlRace.Common.Events
{
    internal class ErrorReportingEvent : CompositePresentationEvent<ErrorReportingEventDetails>
    {
    }
}
