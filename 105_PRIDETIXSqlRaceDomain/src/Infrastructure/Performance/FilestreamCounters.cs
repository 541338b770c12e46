using PRIDETIX.SqlRace.Common.Performance;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    /// <summary>
    /// Counts the filestreams written for one session, keyed by the session identifier: event data
    /// and row data, each as a pair of new filestreams and update filestreams. Row data is stored
    /// as channel data filestreams, so its counters carry the channel data codes.
    /// </summary>
    internal class FilestreamCounters : PRIDETIX.SqlRace.Common.Performance.CountersBase
    {
        public FilestreamCounters(string sessionIdentifier)
            : base(sessionIdentifier)
        {
            FilestreamEventDataAdded = CreateMetricsCounter(CountersMetaData.FilestreamEventDataAdded, sessionIdentifier, int.MaxValue);
            FilestreamEventDataUpdatesAdded = CreateMetricsCounter(CountersMetaData.FilestreamEventDataUpdatesAdded, sessionIdentifier, int.MaxValue);
            FilestreamRowDataAdded = CreateMetricsCounter(CountersMetaData.FilestreamChannelDataAdded, sessionIdentifier, int.MaxValue);
            FilestreamRowDataUpdatesAdded = CreateMetricsCounter(CountersMetaData.FilestreamChannelDataUpdatesAdded, sessionIdentifier, int.MaxValue);
            IsInitialized = true;
        }

        public IMetricsCounter2 FilestreamEventDataAdded { get; private set; }

        public IMetricsCounter2 FilestreamEventDataUpdatesAdded { get; private set; }

        public IMetricsCounter2 FilestreamRowDataAdded { get; private set; }

        public IMetricsCounter2 FilestreamRowDataUpdatesAdded { get; private set; }
    }
}
