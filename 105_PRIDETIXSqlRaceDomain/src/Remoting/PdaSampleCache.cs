/*
 * Keeps a growing local copy of a sample stream, keyed by timestamp, and serves reads from it. A
 * 100 ms timer asks the helper for the currently available time range. It then fetches whatever
 * lies before the earliest or after the latest cached timestamp, in forward batches of up to 5000.
 * GetCachedData reads the same sorted list, and reads and cache writes take one shared lock, while
 * requests to the helper run outside it. Dispose stops the timer and clears the list.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    internal class PdaSampleCache : IDisposable
    {
        private readonly IPdaCacheHelper pda;
        /// <summary>
        /// Maps each timestamp to its status and value. Because SortedList keeps keys ascending,
        /// Keys[0] and Keys[Count - 1] give the cached span, and writing an existing timestamp
        /// overwrites it.
        /// </summary>
        private readonly SortedList<long, KeyValuePair<DataStatusType, double>> samples;
        private readonly Timer timer;
        private readonly Object locker = new Object();
        private bool disposed;

        public PdaSampleCache(IPdaCacheHelper parameterDataAccess) : this(new SortedList<long, KeyValuePair<DataStatusType, double>>())
        {
            this.pda = parameterDataAccess;
        }

        /// <summary>
        /// The given list is used as the cache store itself. The timer starts here, so polling
        /// begins as soon as the object exists.
        /// </summary>
        internal PdaSampleCache(SortedList<long, KeyValuePair<DataStatusType, double>> samples)
        {
            this.samples = samples;
            this.timer = new Timer(100);
            this.timer.Elapsed += new ElapsedEventHandler(this.TimerElapsed);
            this.timer.Start();
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.timer.Stop();
                this.timer.Elapsed -= new ElapsedEventHandler(this.TimerElapsed);
                this.timer.SafeDispose();
                this.samples.Clear();
            }

            this.disposed = true;
        }

        /// <summary>
        /// With an empty cache these return MaxValue and MinValue, so UpdateCache's Min and Max
        /// fall back to the requested bounds and the whole range is fetched.
        /// </summary>
        private long CacheStartTime => this.samples.Count != 0 ? this.samples.Keys[0] : long.MaxValue;

        private long CacheEndTime => this.samples.Count != 0 ? this.samples.Keys[this.samples.Count - 1] : long.MinValue;

        /// <summary>
        /// The timer is stopped for each update and restarted in finally, so ticks never overlap
        /// and polling resumes even after a throw. A null time range skips the tick.
        /// </summary>
        private void TimerElapsed(Object sender, ElapsedEventArgs e)
        {
            this.timer.Stop();
            try
            {
                TimeRange? timerange = this.pda.GetTimeRange();
                if (timerange != null)
                {
                    this.UpdateCache(timerange.Value);
                }
            }
            finally
            {
                this.timer.Start();
            }
        }

        /// <summary>
        /// Copies cached samples into the caller's arrays and returns how many were written. With
        /// endTimestamp set, every sample in [startTimestamp, endTimestamp] is copied and
        /// maximumNumberOfSamples is ignored, so the arrays must hold the whole range. Otherwise up
        /// to maximumNumberOfSamples are taken forward or backward from startTimestamp. With a
        /// cache of 10, 20, 30, 40, start 25 and maximum 2, Forward gives 30, 40 and Backward gives
        /// 20, 10.
        /// </summary>
        public Int32 GetCachedData(Int32 maximumNumberOfSamples, StepDirection stepDirection, Int64 startTimestamp, Int64? endTimestamp, ref Double[] data, ref DataStatusType[] status, ref Int64[] time)
        {
            lock (this.locker)
            {
                Int32 sampleCount = 0;
                if (endTimestamp != null)
                {
                    foreach (var kvp in this.samples)
                    {
                        var timestamp = kvp.Key;
                        if (timestamp >= startTimestamp)
                        {
                            if (timestamp > endTimestamp.GetValueOrDefault(0))
                            {
                                break;
                            }

                            time[sampleCount] = timestamp;
                            status[sampleCount] = kvp.Value.Key;
                            data[sampleCount] = kvp.Value.Value;
                            sampleCount++;
                        }
                    }
                }
                else if (stepDirection == StepDirection.Forward)
                {
                    foreach (var kvp in this.samples)
                    {
                        var timestamp = kvp.Key;
                        if (timestamp >= startTimestamp)
                        {
                            if (sampleCount >= maximumNumberOfSamples)
                            {
                                break;
                            }
                            time[sampleCount] = timestamp;
                            status[sampleCount] = kvp.Value.Key;
                            data[sampleCount] = kvp.Value.Value;
                            sampleCount++;
                        }
                    }
                }
                else
                {
                    // Walks the keys from newest to oldest, so backward results come out in
                    // descending time order.
                    for (int i = this.samples.Count - 1; i >= 0; i--)
                    {
                        var timestamp = this.samples.Keys[i];
                        if (timestamp <= startTimestamp)
                        {
                            if (sampleCount >= maximumNumberOfSamples)
                            {
                                break;
                            }

                            var kvpValue = this.samples.Values[i];

                            time[sampleCount] = timestamp;
                            status[sampleCount] = kvpValue.Key;
                            data[sampleCount] = kvpValue.Value;
                            sampleCount++;
                        }
                    }
                }
                return sampleCount;
            }
        }

        /// <summary>
        /// Fetches only what lies outside the cached span, in two passes. A cache holding 100 to
        /// 200 with range 50 to 300 first requests 50 up to 100, then 200 up to 300. Each pass
        /// repeats in batches of at most 5000, restarting one past the last returned timestamp, and
        /// stops once the helper returns nothing.
        /// </summary>
        internal void UpdateCache(TimeRange timerange)
        {
            Int64 startTimestamp = timerange.StartTime;
            Int64 endTimestamp = timerange.EndTime;

            Int32 maximumNumberOfSamples = 5000;
            // The buffers are reused across batches; AddSamplesToCache copies each batch into the
            // list before the next request overwrites them.
            Double[] data = new Double[maximumNumberOfSamples];
            DataStatusType[] status = new DataStatusType[maximumNumberOfSamples];
            Int64[] time = new Int64[maximumNumberOfSamples];

            // Start by updating before start of cache
            Int64 cacheStrobeTimestamp = Math.Min(endTimestamp, this.CacheStartTime);

            Int64 currentStrobeStartTimestamp = startTimestamp;
            while (currentStrobeStartTimestamp < cacheStrobeTimestamp)
            {
                var sampleCount = this.GetSamples(currentStrobeStartTimestamp, cacheStrobeTimestamp, maximumNumberOfSamples, ref data, ref status, ref time);
                if (sampleCount == 0)
                {
                    break;
                }
                currentStrobeStartTimestamp = time[sampleCount - 1] + 1;
            }

            // Update after end of cache
            cacheStrobeTimestamp = Math.Max(startTimestamp, this.CacheEndTime);

            currentStrobeStartTimestamp = cacheStrobeTimestamp;
            while (currentStrobeStartTimestamp < endTimestamp)
            {
                var sampleCount = this.GetSamples(currentStrobeStartTimestamp, endTimestamp, maximumNumberOfSamples, ref data, ref status, ref time);
                if (sampleCount == 0)
                {
                    break;
                }
                currentStrobeStartTimestamp = time[sampleCount - 1] + 1;
            }
        }

        private Int32 GetSamples(Int64 startTimestamp, Int64 endTimestamp, Int32 maximumNumberOfSamples, ref Double[] data, ref DataStatusType[] status, ref Int64[] time)
        {
            var count = this.pda.GetSamplesNoCache(maximumNumberOfSamples, ref data, ref status, ref time, StepDirection.Forward, startTimestamp, endTimestamp);
            this.AddSamplesToCache(count, ref data, ref status, ref time);
            return count;
        }

        /// <summary>
        /// Holds the same lock as GetCachedData for the whole batch, so a reader sees all of a
        /// batch or none of it.
        /// </summary>
        private void AddSamplesToCache(Int32 sampleCount, ref Double[] data, ref DataStatusType[] status, ref Int64[] time)
        {
            lock (this.locker)
            {
                for (int i = 0; i < sampleCount; i++)
                {
                    this.samples[time[i]] = new KeyValuePair<DataStatusType, Double>(status[i], data[i]);
                }
            }
        }
    }
}
