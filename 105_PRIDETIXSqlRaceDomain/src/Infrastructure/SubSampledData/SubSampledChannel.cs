/*
 * Presents a sub-sampled data store as a cached channel. AddChannelData bumps the base change
 * counter, hands the min/max/mean block to the store and then updates the channel's first and last
 * timestamps. GetChannelData returns an empty list until a first timestamp exists, or when the
 * request covers no sample; otherwise it passes the request to the store. Sample counts come from
 * the store, and the coverage cursor comes from a delegate given at construction.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData
{
    internal class SubSampledChannel : CacheChannelBase, ISubSampledChannel
    {
        private readonly SubSampledDataStore dataStore;
        /// <summary>
        /// Invoked on every CoverageCursor read, so each read returns whatever the supplier reports
        /// at that moment.
        /// </summary>
        private readonly Func<long> getCoverageCursor;

        private bool disposed;

        public SubSampledChannel(SubSampledDataStore dataStore, IChannel channel, ISessionContext context, Func<long> getCoverageCursor) : base(channel, context)
        {
            this.dataStore = dataStore;
            this.getCoverageCursor = getCoverageCursor;
        }

        public override long CoverageCursor { get { return getCoverageCursor(); } }

        public override long GetSampleCount()
        {
            return dataStore.GetSampleCount();
        }

        public void AddChannelData(long startTime, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            IncrementDataChangedCounter();
            dataStore.AddChannelData(startTime, sampleCount, data);

            // The end timestamp is derived from the start, the channel interval and the count, so
            // the channel timestamps cover the block just stored.
            var endTimestamp = Utilities.CalculateLastTimestampOfSamples(startTime, Channel.Interval, sampleCount);
            UpdateChannelTimestamps(startTime, endTimestamp);
        }

        public IList<SubSampledDataSegment> GetChannelData(SampleRequest sampleRequest)
        {
            if (!FirstSampleTimestamp.HasValue)
            {
                return new List<SubSampledDataSegment>();
            }
      
            // Counts samples between the request bounds, both rounded down to the interval; a
            // count of zero or less yields an empty list without a store query.
            var rawSamples = Utilities.CalculateSampleCount(sampleRequest.StartTimestampRoundedDownToNearestInterval, sampleRequest.EndTimestampRoundedDownToNearestInterval, Interval);

            return rawSamples > 0 ? GetRawChannelData(sampleRequest) : new List<SubSampledDataSegment>();
        }

        private IList<SubSampledDataSegment> GetRawChannelData(SampleRequest sampleRequest)
        {
            return dataStore.GetRawChannelData(sampleRequest);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Set before releasing the store, so later Dispose calls return at the guard.
            disposed = true;

            if (disposing)
            {
                dataStore.SafeDispose();
            }
        }
    }
}
