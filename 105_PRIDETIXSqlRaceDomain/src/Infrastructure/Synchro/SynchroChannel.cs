/*
 * Exposes one channel's synchro burst data on top of CacheChannelBase and delegates storage,
 * counts and range extension to an ISynchroDataStore. AddData bumps the data-changed counter,
 * stores the burst and widens the channel's timestamps. GetDataSegments reads the bursts that
 * overlap a request and splits them into data segments and null segments wherever sequence numbers
 * jump. The coverage cursor is not stored; it is read through the supplied delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Synchro
{
    /// <summary>
    /// A channel class for synchro channels providing cache assisted data retrieval using a children data store (harddisk backed).
    /// This class is thread safe.
    /// </summary>
    internal class SynchroChannel : CacheChannelBase, ISynchroChannel
    {
        private readonly ISynchroDataStore dataStore;
        private readonly Func<long> getCoverageCursor;

        public SynchroChannel(
            IChannel channel,
            ISynchroDataStore dataStore,
            ISessionContext context,
            Func<long> getCoverageCursor) : base(channel, context)
        {
            this.dataStore = dataStore;
            this.getCoverageCursor = getCoverageCursor;
        }

        public override long CoverageCursor
        {
            get
            {
                // Evaluated on every read, so the value can change between calls.
                return getCoverageCursor.Invoke();
            }
        }

        public override long GetSampleCount()
        {
            return this.dataStore.GetSampleCount();
        }

        public long AddData(SynchroDataBurst synchroDataBurst)
        {
            // The counter is incremented before the store changes.
            this.IncrementDataChangedCounter();
            this.dataStore.AddData(synchroDataBurst);
            this.UpdateChannelTimestamps(synchroDataBurst.StartTimestamp, synchroDataBurst.EndTimestamp);
            return synchroDataBurst.EndTimestamp;
        }

        public IList<DataSegmentBase> GetDataSegments(long startTime, long endTime)
        {
            IList<DataSegmentBase> segments = new List<DataSegmentBase>();
            var requestedTimeRange = new TimeRange(startTime, endTime);
            // Bursts are used in the order the store returns them; the Select is an identity
            // projection and ToList materialises the result.
            List<SynchroDataBurst> synchroDataBursts = this.dataStore.GetData(requestedTimeRange)
                                                           .Select(item => item).ToList();
            // With no bursts, the whole request becomes one null segment.
            if (synchroDataBursts.Count == 0)
            {
                segments.Add(new SynchroDataSegment(startTime, endTime, null));
            }
            else
            {
                // add null segment if burst segments do not cover the beginning part of the request
                if (synchroDataBursts[0].StartTimestamp > startTime)
                {
                    segments.Add(new SynchroDataSegment(startTime, synchroDataBursts[0].StartTimestamp - 1, null));
                }

                // build data segments and add nulls on discontinuities
                byte lastSequenceNumber = (byte)(synchroDataBursts[0].SequenceNumber - 1);

                var startTimestampForNullSegment = startTime;

                var burstsForDataSegment = new List<SynchroDataBurst>();
                foreach (var dataBurst in synchroDataBursts)
                {
                    // A burst whose number is not the expected next one marks a gap. The run
                    // collected so far is closed into a data segment, and a null segment is added
                    // up to just before this burst. Example: numbers 5, 6, 8 give a segment for 5
                    // and 6, a null segment, then a segment for 8.
                    if (dataBurst.SequenceNumber != (byte)(lastSequenceNumber + 1))
                    {
                        if (burstsForDataSegment.Count > 0)
                        {
                            var resultDataSegment = ConstructDataSegment(requestedTimeRange, burstsForDataSegment);
                            segments.Add(resultDataSegment);
                            // The next null segment starts right after the closed segment's
                            // clamped end.
                            startTimestampForNullSegment = resultDataSegment.EndTimeStamp + 1;

                            burstsForDataSegment.Clear();
                        }
                        var endTimestampForNullSegment = dataBurst.StartTimestamp - 1;
                        segments.Add(new SynchroDataSegment(startTimestampForNullSegment, endTimestampForNullSegment, null));
                        // Re-synchronise the expected number to this burst so the increment below
                        // matches it.
                        lastSequenceNumber = (byte)(dataBurst.SequenceNumber - 1);
                    }

                    burstsForDataSegment.Add(dataBurst);
                    lastSequenceNumber++;
                }

                if (burstsForDataSegment.Count > 0)
                {
                    segments.Add(ConstructDataSegment(requestedTimeRange, burstsForDataSegment));
                }

                // add null segment to end of data if segments do not cover the end part of the request
                if (synchroDataBursts[synchroDataBursts.Count - 1].EndTimestamp < endTime)
                {
                    segments.Add(new SynchroDataSegment(synchroDataBursts[synchroDataBursts.Count - 1].EndTimestamp + 1,
                        endTime,
                        null));
                }
            }
            return segments;
        }

        public TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp)
        {
            return this.dataStore.ExtendRangeToEncompassingTimestamps(startTimestamp, endTimestamp);
        }

        private SynchroDataSegment ConstructDataSegment(TimeRange requestedTimeRange, List<SynchroDataBurst> burstsForDataSegment)
        {
            // Clamps the first burst's start and the last burst's end into the requested range, so
            // a segment never reaches outside the request even when its bursts do.
            long constructedDataSegmentStartTimeStamp = Utilities.GetValueWithinRange(requestedTimeRange,
                burstsForDataSegment[0].StartTimestamp);
            long constructedDataSegmentEndTimeStamp = Utilities.GetValueWithinRange(requestedTimeRange,
                burstsForDataSegment[burstsForDataSegment.Count - 1].EndTimestamp);

            // The list is copied because the caller clears and refills its own list for the next
            // run.
            return new SynchroDataSegment(
                constructedDataSegmentStartTimeStamp,
                constructedDataSegmentEndTimeStamp,
                new List<SynchroDataBurst>(burstsForDataSegment));
        }
    }
}
