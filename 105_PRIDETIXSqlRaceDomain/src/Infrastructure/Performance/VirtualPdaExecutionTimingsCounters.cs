/*
 * Records the timing of virtual PDA GetNextData and GetSamples calls and publishes per-interval
 * aggregates as metrics counters. When enabled, LogDetails appends one record per call to the
 * shared PdaInfo collection, with elapsed time measured from a caller-supplied start. On each
 * writer timer tick, WriterTimerElapsed swaps PdaInfo for an empty collection. For each timing
 * source it then computes maximum, minimum and average elapsed time, total samples requested and
 * call count, and writes these to the ten counters. Init must assign the counters before
 * SetInitialValuesForCounters or the timer handler use them, since both dereference them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Performance;
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal class VirtualPdaExecutionTimingsCounters : PdaExecutionTimingsCountersBase
    {
        public VirtualPdaExecutionTimingsCounters(IMetricsService2 metricsService, string contextIdentifier) : base(metricsService, contextIdentifier)
        {
        }

        /// <summary>
        /// GetNextData counters: average, maximum and minimum elapsed nanoseconds over one timer
        /// interval, plus call count and total samples requested.
        /// </summary>
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetNextDataAverage { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetNextDataMaximum { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetNextDataMinimum { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetNextDataCallsCount { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetNextDataSamplesRequested { get; private set; }

        /// <summary>
        /// GetSamples counters, with the same five statistics per interval as the GetNextData
        /// group.
        /// </summary>
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetSamplesAverage { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetSamplesMaximum { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetSamplesMinimum { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetSamplesCallsCount { get; private set; }
        public IMetricsCounter2 VirtualPdaExecutionTimingsGetSamplesSamplesRequested { get; private set; }


        /// <summary>
        /// Resets every counter to zero; all ten properties are null until Init runs, so calling
        /// this earlier throws.
        /// </summary>
        internal override void SetInitialValuesForCounters()
        {
            VirtualPdaExecutionTimingsGetNextDataAverage.SetValue(0);
            VirtualPdaExecutionTimingsGetNextDataMaximum.SetValue(0);
            VirtualPdaExecutionTimingsGetNextDataMinimum.SetValue(0);
            VirtualPdaExecutionTimingsGetNextDataCallsCount.SetValue(0);
            VirtualPdaExecutionTimingsGetNextDataSamplesRequested.SetValue(0);

            VirtualPdaExecutionTimingsGetSamplesAverage.SetValue(0);
            VirtualPdaExecutionTimingsGetSamplesMaximum.SetValue(0);
            VirtualPdaExecutionTimingsGetSamplesMinimum.SetValue(0);
            VirtualPdaExecutionTimingsGetSamplesCallsCount.SetValue(0);
            VirtualPdaExecutionTimingsGetSamplesSamplesRequested.SetValue(0);
        }

        /// <summary>
        /// startTime must come from PreciseTimeFunctions.GetTimeInNanoSeconds2 so the difference is
        /// on one clock. For example, a start of 1,000,000 and a current reading of 1,250,000
        /// record 250,000.
        /// </summary>
        public override void LogDetails(long startTime, long samplesRequested, TimingSource timingType)
        {
            try
            {
                // When disabled nothing is recorded. A failure while adding is logged as a warning
                // and never reaches the timed caller.
                if (Enabled)
                {
                    PdaInfo.Add(new PdaExecutionTimingsData
                    {
                        TimingType = timingType,
                        SamplesRequested = samplesRequested,
                        Elapsed = PreciseTimeFunctions.GetTimeInNanoSeconds2() - startTime
                    });
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, "VirtualPdaExecutionTimingsCounters::Warning: {0}", e.Message);
            }
        }


        internal override void WriterTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // When disabled the handler returns without touching the timer or the counters.
            if (!Enabled)
            {
                return;
            }

            try
            {
                // The timer is stopped while aggregating so ticks don't overlap; the finally block
                // restarts it even if aggregation fails.
                WriterTimer.Stop();
                // Interlocked.Exchange swaps in a fresh collection in one atomic step. Records
                // added after the swap go to the new collection, and this pass aggregates the
                // interval's records held in the old one.
                SynchronizedCollection<PdaExecutionTimingsData> pdaStats = Interlocked.Exchange(ref PdaInfo, new SynchronizedCollection<PdaExecutionTimingsData>());

                #region GetNextData Counters

                // Zero defaults mean an interval with no GetNextData calls publishes zeros rather
                // than keeping the previous interval's values.
                long virtualPdaExecutionTimingsGetNextDataMaximum = 0;
                long virtualPdaExecutionTimingsGetNextDataMinimum = 0;
                float virtualPdaExecutionTimingsGetNextDataAverage = 0;
                long virtualPdaExecutionTimingsGetNextDataSamplesRequested = 0;
                var virtualPdaExecutionTimingsGetNextDataCallsCount = 0;

                var getNextDataPdaStatistics = pdaStats.Where(x => x.TimingType == TimingSource.GetNextData).ToList();
                if (getNextDataPdaStatistics.Any())
                {

                    virtualPdaExecutionTimingsGetNextDataMaximum = getNextDataPdaStatistics.Max(x => x.Elapsed);
                    virtualPdaExecutionTimingsGetNextDataMinimum = getNextDataPdaStatistics.Min(x => x.Elapsed);
                    // The average is computed as a double and narrowed to float. For example,
                    // elapsed times 100, 200 and 600 give maximum 600, minimum 100, average 300
                    // and call count 3.
                    virtualPdaExecutionTimingsGetNextDataAverage =
                        Convert.ToSingle(getNextDataPdaStatistics.Average(x => x.Elapsed));

                    // Samples requested is summed across the interval's calls, not averaged per
                    // call.
                    virtualPdaExecutionTimingsGetNextDataSamplesRequested = getNextDataPdaStatistics.Sum(x => x.SamplesRequested);

                    virtualPdaExecutionTimingsGetNextDataCallsCount = getNextDataPdaStatistics.Count;
                }

                #endregion

                #region GetSamples Counters

                long virtualPdaExecutionTimingsGetSamplesMaximum = 0;
                long virtualPdaExecutionTimingsGetSamplesMinimum = 0;
                float virtualPdaExecutionTimingsGetSamplesAverage = 0;
                long virtualPdaExecutionTimingsGetSamplesSamplesRequested = 0;
                var virtualPdaExecutionTimingsGetSamplesCallsCount = 0;

                // Records of any timing source other than GetNextData or GetSamples fall into
                // neither group and are discarded with the swapped collection.
                var getSamplesPdaStatistics = pdaStats.Where(x => x.TimingType == TimingSource.GetSamples).ToList();
                if (getSamplesPdaStatistics.Any())
                {
                    virtualPdaExecutionTimingsGetSamplesMaximum =
                        getSamplesPdaStatistics.Max(x => x.Elapsed);
                    virtualPdaExecutionTimingsGetSamplesMinimum =
                        getSamplesPdaStatistics.Min(x => x.Elapsed);
                    virtualPdaExecutionTimingsGetSamplesAverage =
                        Convert.ToSingle(getSamplesPdaStatistics.Average(x => x.Elapsed));

                    virtualPdaExecutionTimingsGetSamplesSamplesRequested =
                        getSamplesPdaStatistics.Sum(x => x.SamplesRequested);

                    virtualPdaExecutionTimingsGetSamplesCallsCount = getSamplesPdaStatistics.Count;
                }

                #endregion

                // Counters are written only after both groups are computed, so an exception while
                // aggregating leaves every counter at its previous value.
                VirtualPdaExecutionTimingsGetNextDataAverage.SetValue(virtualPdaExecutionTimingsGetNextDataAverage);
                VirtualPdaExecutionTimingsGetNextDataMaximum.SetValue(virtualPdaExecutionTimingsGetNextDataMaximum);
                VirtualPdaExecutionTimingsGetNextDataMinimum.SetValue(virtualPdaExecutionTimingsGetNextDataMinimum);
                VirtualPdaExecutionTimingsGetNextDataCallsCount.SetValue(virtualPdaExecutionTimingsGetNextDataCallsCount);
                VirtualPdaExecutionTimingsGetNextDataSamplesRequested.SetValue(virtualPdaExecutionTimingsGetNextDataSamplesRequested);

                VirtualPdaExecutionTimingsGetSamplesAverage.SetValue(virtualPdaExecutionTimingsGetSamplesAverage);
                VirtualPdaExecutionTimingsGetSamplesMaximum.SetValue(virtualPdaExecutionTimingsGetSamplesMaximum);
                VirtualPdaExecutionTimingsGetSamplesMinimum.SetValue(virtualPdaExecutionTimingsGetSamplesMinimum);
                VirtualPdaExecutionTimingsGetSamplesCallsCount.SetValue(virtualPdaExecutionTimingsGetSamplesCallsCount);
                VirtualPdaExecutionTimingsGetSamplesSamplesRequested.SetValue(virtualPdaExecutionTimingsGetSamplesSamplesRequested);
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "VirtualPdaExecutionTimingsCounters::Warning: {0}", ex.Message);
            }
            finally
            {
                WriterTimer.Start();
            }
        }

        /// <summary>
        /// Creates one counter per statistic under the given context. The elapsed-time counters
        /// carry the unit "ns", while call counts and samples requested are created without a unit.
        /// </summary>
        internal override void Init(string contextIdentifier)
        {
            VirtualPdaExecutionTimingsGetNextDataAverage = CreateMetricsCounter("%VPETGNDA%", contextIdentifier, "ns");
            VirtualPdaExecutionTimingsGetNextDataMaximum = CreateMetricsCounter("%VPETGNDMax%", contextIdentifier, "ns");
            VirtualPdaExecutionTimingsGetNextDataMinimum = CreateMetricsCounter("%VPETGNDMin%", contextIdentifier, "ns");
            VirtualPdaExecutionTimingsGetNextDataCallsCount = CreateMetricsCounter("%VPETGNDCC%", contextIdentifier);
            VirtualPdaExecutionTimingsGetNextDataSamplesRequested = CreateMetricsCounter("%VPETGNDSR%", contextIdentifier);

            VirtualPdaExecutionTimingsGetSamplesAverage = CreateMetricsCounter("%VPETGSA%", contextIdentifier, "ns");
            VirtualPdaExecutionTimingsGetSamplesMaximum = CreateMetricsCounter("%VPETGSMax%", contextIdentifier, "ns");
            VirtualPdaExecutionTimingsGetSamplesMinimum = CreateMetricsCounter("%VPETGSMin%", contextIdentifier, "ns");
            VirtualPdaExecutionTimingsGetSamplesCallsCount = CreateMetricsCounter("%VPETGSCC%", contextIdentifier);
            VirtualPdaExecutionTimingsGetSamplesSamplesRequested = CreateMetricsCounter("%VPETGSSR%", contextIdentifier);
        }
    }
}
