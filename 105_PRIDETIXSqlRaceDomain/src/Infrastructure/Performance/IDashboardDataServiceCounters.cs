/*
 * Exposes metrics counters for a dashboard data service: monitored sessions, connected clients,
 * data sources created by kind, and the counts and sizes of data, metadata and received messages.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal interface IDashboardDataServiceCounters
    {
        IMetricsCounter2 MonitoredSessionsCount { get; }

        IMetricsCounter2 ConnectedClientsCount { get; }

        IMetricsCounter2 PdaDataSourceCreatedCount { get; }

        IMetricsCounter2 SessionDataItemDataSourceCount { get; }

        IMetricsCounter2 SessionPropertyDataSourceCount { get; }

        IMetricsCounter2 DataMessagesSentCount { get; }

        IMetricsCounter2 MetaDataMessagesSentCount { get; }

        IMetricsCounter2 DataMessagesSentSize { get; }

        IMetricsCounter2 MetaDataMessagesSentSize { get; }

        IMetricsCounter2 MessagesReceivedCount { get; }

        IMetricsCounter2 MessagesReceivedSize { get; }

        IMetricsCounter2 UnknownDataSourceCount { get; }

        /// <summary>
        /// Reset is the only member that changes state here; every counter property is get-only.
        /// </summary>
        void Reset();
    }
}
