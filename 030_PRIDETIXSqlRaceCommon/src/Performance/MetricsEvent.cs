/*
 * Generic pub/sub event type; MetricsLoggerWrapper publishes it with MetricsEventArgs payloads.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class MetricsEvent<T> : CompositePresentationEvent<T>
    {

    }
}
