/*
 * Holds CacheSamples sorted by first timestamp, guarded by its own lock. The timestamp and usage
 * fields are read through Interlocked, so callers outside the lock see whole 64-bit values.
 * SampleCache relies on IsFull, which becomes true once the segment spans more than FullLimit, to
 * decide when to start a new segment. SizeInByte accumulates across AddSample calls until Clear.
 */
using System.Collections.Generic;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
    internal class SampleOrderedList
    {
        /// <summary>
        /// Span, in timestamp units, beyond which CheckFull marks the segment full.
        /// </summary>
        private const long FullLimit = 10000000000L;
        private readonly object locker = new object();

        private readonly List<CacheSample> samples = new List<CacheSample>();
        private long firstTimestamp;
        private volatile bool isFull;
        /// <summary>
        /// Start of the most recently appended sample; a new sample starting at or after it is
        /// appended.
        /// </summary>
        private long lastFirstTimestamp;
        private long lastTimestamp;
        private long lastUsage;

        public long FirstTimestamp
        {
            get { return Interlocked.Read(ref firstTimestamp); }
        }

        public bool IsFull
        {
            get { return isFull; }
        }

        public long LastTimestamp
        {
            get { return Interlocked.Read(ref lastTimestamp); }
        }

        public long LastUsage
        {
            get { return Interlocked.Read(ref lastUsage); }
        }

        public long SizeInByte { get; private set; }

        public void AddSample(CacheSample newCacheSample)
        {
            lock (locker)
            {
                // A sample is placed in one of three ways. It is appended if it starts at or after
                // the last appended start, which also updates lastTimestamp. It is prepended if it
                // starts at or before firstTimestamp. Otherwise it is inserted somewhere in the
                // middle.
                if (newCacheSample.FirstTimestamp >= lastFirstTimestamp)
                {
                    if (samples.Count == 0)
                    {
                        firstTimestamp = newCacheSample.FirstTimestamp;
                    }

                    lastFirstTimestamp = newCacheSample.FirstTimestamp;
                    lastTimestamp = newCacheSample.LastTimestamp;
                    samples.Add(newCacheSample);
                }
                else if (newCacheSample.FirstTimestamp <= firstTimestamp)
                {
                    firstTimestamp = newCacheSample.FirstTimestamp;
                    samples.Insert(0, newCacheSample);
                }
                else
                {
                    // The scan starts at Count-2 because the last element starts after the new
                    // sample. It inserts after the first earlier-starting element it finds. For
                    // starts [10,20,30] and a new 25, i=1 matches and the result is [10,20,25,30].
                    // A sample whose first and last timestamps equal the following element's is
                    // not inserted.
                    for (int i = samples.Count - 2; i >= 0; i--)
                    {
                        CacheSample sample = samples[i];
                        if (newCacheSample.FirstTimestamp > sample.FirstTimestamp)
                        {
                            if (newCacheSample.FirstTimestamp == samples[i + 1].FirstTimestamp && newCacheSample.LastTimestamp == samples[i + 1].LastTimestamp)
                            {
                                break;
                            }
                            samples.Insert(i + 1, newCacheSample);
                            break;
                        }
                    }
                }
                // The size grows by each sample passed in; only Clear sets it back to zero.
                SizeInByte += newCacheSample.SizeInByte;
                CheckFull();
            }
        }

        public void CheckFull()
        {
            // For example, a first timestamp of 0 and a last of 10000000001 gives a span above
            // FullLimit, so the segment is full.
            isFull = LastTimestamp - FirstTimestamp > FullLimit;
        }

        public void Clear()
        {
            lock (locker)
            {
                samples.Clear();
                firstTimestamp = 0;
                lastFirstTimestamp = 0;
                lastTimestamp = 0;
                SizeInByte = 0;
                CheckFull();
            }
        }

        public void ClearAllErrors()
        {
            lock (locker)
            {
                foreach (CacheSample cacheSample in samples)
                {
                    cacheSample.ClearAllErrors();
                }
            }
        }

        /// <summary>
        /// Returns a copy of the list, so callers can iterate it while other threads keep adding.
        /// </summary>
        public List<CacheSample> GetListClone()
        {
            lock (locker)
            {
                return new List<CacheSample>(samples);
            }
        }

        public void UpdateLastUsage(long now)
        {
            // Interlocked.Exchange keeps this write atomic for lock-free readers of LastUsage.
            Interlocked.Exchange(ref lastUsage, now);
        }
    }
}
