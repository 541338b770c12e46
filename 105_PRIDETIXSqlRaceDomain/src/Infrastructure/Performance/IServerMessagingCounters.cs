/*
 * Exposes read-only metrics counters for server messaging: errors, sessions, subscribed clients,
 * invalid messages, exceptions, the counts and sizes of messages each way, and counts of several
 * kinds of request message.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IServerMessagingCounters
    {
        IMetricsCounter2 ServerErrors { get; }
        IMetricsCounter2 ServerSessions { get; }
        IMetricsCounter2 ServerSubscribedClients { get; }
        IMetricsCounter2 ServerInvalidMessages { get; }
        IMetricsCounter2 ServerMessageExceptions { get; }
        IMetricsCounter2 ServerMessagesReceived { get; }
        IMetricsCounter2 ServerMessageReceivedSize { get; }
        /// <summary>
        /// As on the client side, each direction keeps a size counter and a separate total size
        /// counter.
        /// </summary>
        IMetricsCounter2 ServerMessageReceivedTotalSize { get; }
        IMetricsCounter2 ServerMessagesSent { get; }
        IMetricsCounter2 ServerMessageSentSize { get; }
        IMetricsCounter2 ServerMessageSentTotalSize { get; }
        IMetricsCounter2 ServerSessionTimerangeRequestMessages { get; }
        /// <summary>
        /// Parameter data access requests are counted separately for data, samples, time range and
        /// statistics messages.
        /// </summary>
        IMetricsCounter2 ServerPdaRequestDataMessages { get; }
        IMetricsCounter2 ServerPdaRequestSamplesMessages { get; }
        IMetricsCounter2 ServerPdaRequestTimerangeMessages { get; }
        IMetricsCounter2 ServerPdaRequestStatsMessages { get; }
        IMetricsCounter2 ServerEventDataMessages { get; }
    }
}
