/*
 * Keeps cached samples as a time-ordered list of SampleOrderedList segments, with FirstTimestamp
 * and LastTimestamp spanning all of them. AddSample places each sample by its first timestamp:
 * past the end it goes into the last segment, or into a new segment once that one is full. Before
 * the start it goes into the first segment, and otherwise into a segment whose range holds it.
 * CutCache and CutOlderSample evict segments by their last-usage ticks, recompute the bounds and
 * report the bytes freed. Every change to the segment list happens under one lock, and
 * GetListSlice copies the list under that lock before filtering.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal class SampleCache
    {
        private readonly object locker = new object();
        private readonly List<SampleOrderedList> samples = new List<SampleOrderedList>();

        public long FirstTimestamp { get; private set; }
        public long LastTimestamp { get; private set; }

        public void AddSample(CacheSample newCacheSample)
        {
            // Only the incoming sample's first timestamp decides where it goes; its last timestamp
            // is used only to advance LastTimestamp.
            long newTimestamp = newCacheSample.FirstTimestamp;
            lock (locker)
            {
                // The first sample creates the first segment, stamps it with the current ticks,
                // and takes the cache bounds from it.
                if (samples.Count == 0)
                {
                    SampleOrderedList sampleOrderedList = new SampleOrderedList();
                    sampleOrderedList.UpdateLastUsage(DateTime.Now.Ticks);
                    sampleOrderedList.AddSample(newCacheSample);
                    samples.Add(sampleOrderedList);
                    FirstTimestamp = sampleOrderedList.FirstTimestamp;
                    LastTimestamp = sampleOrderedList.LastTimestamp;
                    return;
                }
                // Samples newer than everything held go at the end. Once the last segment reports
                // IsFull, a new segment is started, so the segments stay in time order.
                if (newTimestamp > LastTimestamp)
                {
                    SampleOrderedList lastSampleOrderedList = samples[samples.Count - 1];
                    if (lastSampleOrderedList.IsFull)
                    {
                        SampleOrderedList sampleOrderedList = new SampleOrderedList();
                        sampleOrderedList.UpdateLastUsage(DateTime.Now.Ticks);
                        sampleOrderedList.AddSample(newCacheSample);
                        samples.Add(sampleOrderedList);
                    }
                    else
                    {
                        lastSampleOrderedList.AddSample(newCacheSample);
                    }
                    LastTimestamp = newCacheSample.LastTimestamp;
                    return;
                }
                // Samples older than everything held always go into the first segment, even a full
                // one.
                if (newTimestamp < FirstTimestamp)
                {
                    samples[0].AddSample(newCacheSample);
                    FirstTimestamp = newCacheSample.FirstTimestamp;
                    return;
                }
                // Otherwise the segments are scanned from newest to oldest, and the sample is
                // added to each one whose range strictly contains its timestamp. A timestamp equal
                // to a segment bound, or lying in a gap between segments, matches none.
                for (int i = samples.Count - 1; i >= 0; i--)
                {
                    SampleOrderedList sampleOrderedList = samples[i];
                    if (newTimestamp > sampleOrderedList.FirstTimestamp && newTimestamp < sampleOrderedList.LastTimestamp)
                    {
                        sampleOrderedList.AddSample(newCacheSample);
                    }
                }
            }
        }

        public void Clear()
        {
            lock (locker)
            {
                samples.Clear();
                FirstTimestamp = 0;
                LastTimestamp = 0;
            }
        }

        public void ClearAllErrors()
        {
            lock (locker)
            {
                for (int i = samples.Count - 1; i >= 0; i--)
                {
                    samples[i].ClearAllErrors();
                }
            }
        }

        /// <summary>
        /// Removes every segment unused for longer than maximumTicks. For example, with nowTicks
        /// 1000 and maximumTicks 300, a segment last used at 600 (age 400) goes, but one used at
        /// 800 stays. The loop runs backwards so RemoveAt doesn't shift indexes it has yet to
        /// visit.
        /// </summary>
        public long CutCache(long nowTicks, long maximumTicks)
        {
            lock (locker)
            {
                if (samples.Count == 0)
                {
                    return 0;
                }
                long reducedMemory = 0;
                for (int i = samples.Count - 1; i >= 0; i--)
                {
                    SampleOrderedList sampleOrderedList = samples[i];
                    if (nowTicks - sampleOrderedList.LastUsage > maximumTicks)
                    {
                        samples.RemoveAt(i);
                        reducedMemory += sampleOrderedList.SizeInByte;
                    }
                }
                // Bounds are taken from the remaining first and last segments, or reset to zero
                // when none remain.
                if (samples.Count > 0)
                {
                    FirstTimestamp = samples[0].FirstTimestamp;
                    LastTimestamp = samples[samples.Count - 1].LastTimestamp;
                }
                else
                {
                    FirstTimestamp = 0;
                    LastTimestamp = 0;
                }
                return reducedMemory;
            }
        }

        /// <summary>
        /// Removes exactly one segment, the one with the smallest LastUsage, and returns its size.
        /// Because the loop runs backwards and uses a strict comparison, a tie keeps the higher
        /// index.
        /// </summary>
        public long CutOlderSample()
        {
            lock (locker)
            {
                if (samples.Count == 0)
                {
                    return 0;
                }
                // Starting at long.MaxValue lets any real usage value replace it; samplePosition 0
                // is the fallback.
                long lastUsage = long.MaxValue;
                int samplePosition = 0;
                for (int i = samples.Count - 1; i >= 0; i--)
                {
                    SampleOrderedList sampleOrderedList = samples[i];
                    if (sampleOrderedList.LastUsage < lastUsage)
                    {
                        lastUsage = sampleOrderedList.LastUsage;
                        samplePosition = i;
                    }
                }
                long reducedMemory = samples[samplePosition].SizeInByte;
                samples.RemoveAt(samplePosition);

                if (samples.Count > 0)
                {
                    FirstTimestamp = samples[0].FirstTimestamp;
                    LastTimestamp = samples[samples.Count - 1].LastTimestamp;
                }
                else
                {
                    FirstTimestamp = 0;
                    LastTimestamp = 0;
                }

                return reducedMemory;
            }
        }

        /// <summary>
        /// Returns a list of the SampleOrderedLists that are between the provided timestamps.
        /// </summary>
        /// <param name="startRequiredTimestamp">First timestamp that should be provided in the list. This parameter is inclusive.</param>
        /// <param name="lastRequiredTimestamp">Last timestamp that should be provided in the list. This parameter is inclusive.</param>
        /// <returns>A list of the SampleOrderedLists that are between the provided timestamps.</returns>
        public List<SampleOrderedList> GetListSlice(long startRequiredTimestamp, long lastRequiredTimestamp)
        {
            List<SampleOrderedList> localSampleOrderedLists;
            lock (locker)
            {
                // Only the list is copied; the segments themselves are shared. The filtering below
                // runs outside the lock, so it doesn't block writers.
                localSampleOrderedLists = new List<SampleOrderedList>(samples);
            }
            List<SampleOrderedList> results = new List<SampleOrderedList>();

            for (int i = 0; i < localSampleOrderedLists.Count; i++)
            {
                SampleOrderedList sampleOrderedList = localSampleOrderedLists[i];
                // A segment is kept if it overlaps the range at all. For a range of 100–200,
                // segments 150–300 and 50–100 are kept, but 201–300 is not.
                if (sampleOrderedList.FirstTimestamp <= lastRequiredTimestamp && sampleOrderedList.LastTimestamp >= startRequiredTimestamp)
                {
                    results.Add(sampleOrderedList);
                }
            }
            return results;
        }
    }
}
