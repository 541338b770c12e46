/*
 * Exposes read-only metrics counters for client messaging: invalid messages, message exceptions,
 * and the counts and sizes of messages received and sent.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IClientMessagingCounters
    {
        IMetricsCounter2 ClientInvalidMessages { get; }
        IMetricsCounter2 ClientMessageExceptions { get; }
        IMetricsCounter2 ClientMessagesReceived { get; }
        /// <summary>
        /// Each direction keeps a size counter and a separate total size counter.
        /// </summary>
        IMetricsCounter2 ClientMessageReceivedSize { get; }
        IMetricsCounter2 ClientMessageReceivedTotalSize { get; }
        IMetricsCounter2 ClientMessagesSent { get; }
        IMetricsCounter2 ClientMessageSentSize { get; }
        IMetricsCounter2 ClientMessageSentTotalSize { get; }
    }
}
