/*
 * Adds per-session instrumentation to ChannelDataWriter by overriding its five add methods. Each
 * override increments the matching call counter by one and the matching volume counter by the data
 * array length. It then forwards the unchanged arguments to the base writer. The counters come
 * from the session when the writer is constructed.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class ChannelDataWriterInterceptor : ChannelDataWriter
    {
        /// <summary>
        /// Captured once in the constructor. A counters object that replaces the session's later is
        /// not seen by this writer.
        /// </summary>
        private readonly ChannelAddDataCounters channelAddDataCounters;

        public ChannelDataWriterInterceptor(Session session, IPeriodicDataProvider periodicDataProvider, 
            IRowDataProvider rowDataProvider, ISynchroDataProvider synchroDataProvider, ISubSampledDataProvider subSampledDataProvider, 
            IMemoryManager manager, ISessionMetaDataDal sessionMetaDataDal, IScalarDataProvider scalarDataProvider)
            : base(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, manager, sessionMetaDataDal, scalarDataProvider)
        {
            // The base constructor has already run here, so the counters object is read from the
            // same session the base writer received.
            channelAddDataCounters = session.ChannelAddDataCounters;
        }

        /// <summary>
        /// Counting happens before the base call, so a call that later throws in the base writer
        /// has still been counted.
        /// </summary>
        public override void AddSubSampledData(uint channelId, long sampleTimestamp, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            channelAddDataCounters.DataAddSubSampledCalls.Increment();
            // For sub-sampled data, Length is the number of MinimumMaximumMeanFloat elements. A
            // null data array throws here, before the base writer runs.
            channelAddDataCounters.DataTotalSubSampledAdded.IncrementBy(data.Length);

            base.AddSubSampledData(channelId, sampleTimestamp, sampleCount, data);
        }

        /// <summary>
        /// Example: one call with a 64-element byte array adds 1 to the periodic call counter and
        /// 64 to the periodic total, then writes through the base.
        /// </summary>
        public override void AddPeriodicData(uint channelId, long sampleTimestamp, int sampleCount, byte[] data, bool notifyClient)
        {
            channelAddDataCounters.DataAddPeriodicCalls.Increment();
            channelAddDataCounters.DataTotalPeriodicAdded.IncrementBy(data.Length);

            base.AddPeriodicData(channelId, sampleTimestamp, sampleCount, data, notifyClient);
        }

        public override void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            channelAddDataCounters.DataAddSynchroCalls.Increment();
            channelAddDataCounters.DataTotalSynchroAdded.IncrementBy(data.Length);

            base.AddSynchroData(timestamp, channelId, sequenceNumber, deltaScale, data);
        }

        /// <summary>
        /// The total grows by the whole row buffer length, whatever the number of channels in the
        /// list.
        /// </summary>
        public override void AddRowData(long timestamp, IReadOnlyList<uint> channels, byte[] data, bool notifyClient)
        {
            channelAddDataCounters.DataAddRowDataCalls.Increment();
            channelAddDataCounters.DataTotalRowDataAdded.IncrementBy(data.Length);

            base.AddRowData(timestamp, channels, data, notifyClient);
        }

        /// <summary>
        /// Follows the same count-then-delegate order as the other overrides.
        /// </summary>
        public override void AddScalarData(uint channelId, byte[] data)
        {
            channelAddDataCounters.DataAddScalarDataCalls.Increment();
            channelAddDataCounters.DataTotalScalarDataAdded.IncrementBy(data.Length);

            base.AddScalarData(channelId, data);
        }
    }
}
