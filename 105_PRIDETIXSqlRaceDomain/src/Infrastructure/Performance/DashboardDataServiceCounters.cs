/*
 * Creates twelve global counters for the dashboard data service, all under the same context given
 * to the base. Nine are plain counts of monitored sessions, connected clients, data sources by
 * kind and messages sent or received. Three hold message sizes in bytes. The constructor does not
 * zero them. Reset sets all twelve to zero when a caller invokes it.
 */
using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class DashboardDataServiceCounters : CountersBase, IDashboardDataServiceCounters
    {
        /// <summary>
        /// No counter is given an explicit maximum here; only the three size counters receive a
        /// unit.
        /// </summary>
        public DashboardDataServiceCounters()
            : base("SQL Race Global Counters")
        {
            MonitoredSessionsCount = CreateMetricsCounter("%DBDSMSC%", "SQL Race Global Counters");
            ConnectedClientsCount = CreateMetricsCounter("%DBDSCCC%", "SQL Race Global Counters");
            PdaDataSourceCreatedCount = CreateMetricsCounter("%DBDSPDAC%", "SQL Race Global Counters");
            SessionDataItemDataSourceCount = CreateMetricsCounter("%DBDSSDIC%", "SQL Race Global Counters");
            SessionPropertyDataSourceCount = CreateMetricsCounter("%DBDSSDPC%", "SQL Race Global Counters");
            UnknownDataSourceCount = CreateMetricsCounter("%DBDSUDSC%", "SQL Race Global Counters");
            DataMessagesSentCount = CreateMetricsCounter("%DBDSDMSC%", "SQL Race Global Counters");
            MetaDataMessagesSentCount = CreateMetricsCounter("%DBDSMDMSC%", "SQL Race Global Counters");
            // The sent-size counters for data and metadata, and the received-size counter below,
            // are the only ones marked "bytes".
            DataMessagesSentSize = CreateMetricsCounter("%DBDSDMSS%", "SQL Race Global Counters", "bytes");
            MetaDataMessagesSentSize = CreateMetricsCounter("%DBDSMDMSS%", "SQL Race Global Counters", "bytes");
            MessagesReceivedCount = CreateMetricsCounter("%DBDSMRC%", "SQL Race Global Counters");
            MessagesReceivedSize = CreateMetricsCounter("%DBDSMRS%", "SQL Race Global Counters", "bytes");
            // Set after all twelve properties are assigned. Reset is not called here, so initial
            // values are whatever CreateMetricsCounter produced.
            IsInitialized = true;
        }

        public IMetricsCounter2 MonitoredSessionsCount { get; private set; }

        public IMetricsCounter2 ConnectedClientsCount { get; private set; }

        public IMetricsCounter2 PdaDataSourceCreatedCount { get; private set; }

        public IMetricsCounter2 SessionDataItemDataSourceCount { get; private set; }

        public IMetricsCounter2 SessionPropertyDataSourceCount { get; private set; }

        public IMetricsCounter2 UnknownDataSourceCount { get; private set; }

        public IMetricsCounter2 DataMessagesSentCount { get; private set; }

        public IMetricsCounter2 MetaDataMessagesSentCount { get; private set; }

        public IMetricsCounter2 DataMessagesSentSize { get; private set; }

        public IMetricsCounter2 MetaDataMessagesSentSize { get; private set; }

        public IMetricsCounter2 MessagesReceivedCount { get; private set; }

        public IMetricsCounter2 MessagesReceivedSize { get; private set; }

        /// <summary>
        /// Zeroes all twelve counters in declaration order and leaves IsInitialized unchanged.
        /// Calling it before construction finishes is impossible, so no property is null here.
        /// </summary>
        public void Reset()
        {
            MonitoredSessionsCount.SetValue(0);
            ConnectedClientsCount.SetValue(0);
            PdaDataSourceCreatedCount.SetValue(0);
            SessionDataItemDataSourceCount.SetValue(0);
            SessionPropertyDataSourceCount.SetValue(0);
            UnknownDataSourceCount.SetValue(0);
            DataMessagesSentCount.SetValue(0);
            MetaDataMessagesSentCount.SetValue(0);
            DataMessagesSentSize.SetValue(0);
            MetaDataMessagesSentSize.SetValue(0);
            MessagesReceivedCount.SetValue(0);
            MessagesReceivedSize.SetValue(0);
        }
    }
}
