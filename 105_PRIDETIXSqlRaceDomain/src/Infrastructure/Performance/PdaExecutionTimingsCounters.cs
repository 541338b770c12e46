/*
 * Collects per-call timings for two kinds of PDA reads, GetNextData and GetSamples, and publishes
 * their aggregates as ten metrics counters. Callers pass a start time to LogDetails, which appends
 * an entry with the kind, the samples requested and the elapsed nanoseconds to the shared PdaInfo
 * collection while metrics are enabled. Every five seconds the base class timer fires
 * WriterTimerElapsed. It swaps PdaInfo for an empty collection and turns the captured entries into
 * an average, maximum, minimum, call count and samples-requested total for each kind. The base
 * constructor calls Init to create the counters and then SetInitialValuesForCounters to zero them,
 * so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

/// <summary>
/// The counter properties are assigned by Init while the base constructor runs, before this class's
/// empty constructor body; the private setters mean only this class can replace them.
/// </summary>
internal class PdaExecutionTimingsCounters : PdaExecutionTimingsCountersBase
 {
    public PdaExecutionTimingsCounters(IMetricsService2 metricsService, string contextIdentifier) : base(metricsService, contextIdentifier)
    {
    }

    /// <summary>
    /// Each counter holds the aggregate of the latest five-second window, because every timer tick
    /// overwrites it with values computed from a freshly swapped collection.
    /// </summary>
    public IMetricsCounter2 PdaExecutionTimingsGetNextDataAverage { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetNextDataMaximum { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetNextDataMinimum { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetNextDataCallsCount { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetNextDataSamplesRequested { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetSamplesAverage { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetSamplesMaximum { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetSamplesMinimum { get; private set; }

    public IMetricsCounter2 PdaExecutiontimingsGetSamplesCallsCount { get; private set; }

    public IMetricsCounter2 PdaExecutionTimingsGetSamplesSamplesRequested { get; private set; }
    
    internal override void SetInitialValuesForCounters()
    {
        // Runs right after Init; a counter that Init left null would throw here, and the base
        // catches and logs that error.
        PdaExecutionTimingsGetNextDataAverage.SetValue(0);
        PdaExecutionTimingsGetNextDataMaximum.SetValue(0);
        PdaExecutionTimingsGetNextDataMinimum.SetValue(0);
        PdaExecutionTimingsGetNextDataCallsCount.SetValue(0);
        PdaExecutionTimingsGetNextDataSamplesRequested.SetValue(0);
        PdaExecutionTimingsGetSamplesAverage.SetValue(0);
        PdaExecutionTimingsGetSamplesMaximum.SetValue(0);
        PdaExecutionTimingsGetSamplesMinimum.SetValue(0);
        PdaExecutiontimingsGetSamplesCallsCount.SetValue(0);
        PdaExecutionTimingsGetSamplesSamplesRequested.SetValue(0);
    }

    /// <summary>
    /// Elapsed is the current nanosecond clock minus startTime, so startTime must come from the
    /// same clock, such as the NanoSeconds property; for example a startTime of 1,000,000 with a
    /// clock of 1,250,000 records 250,000 ns. Nothing is recorded when disabled or disposed.
    /// </summary>
    public override void LogDetails(long startTime, long samplesRequested, TimingSource timingType)
    {
        // Any failure is logged as a warning and swallowed, so logging a timing never throws into
        // the measured call.
        try
        {
            if (Enabled)
                PdaInfo.Add(new PdaExecutionTimingsData
                {
                    TimingType = timingType,
                    SamplesRequested = samplesRequested,
                    Elapsed = PreciseTimeFunctions.GetTimeInNanoSeconds2() - startTime
                });
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "PdaExecutionTimingsCounters::Warning: {0}", ex.Message);
        }
    }

    internal override void WriterTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Returning early leaves the counters at their last published values.
        if (!Enabled)
            return;

        try
        {
            // Stopping the timer keeps further ticks from starting while this one aggregates; the
            // finally block restarts it even after an error.
            WriterTimer.Stop();

            // The atomic swap sends new LogDetails calls to a fresh collection, so this tick
            // aggregates only entries logged since the previous swap and never counts an entry
            // twice.
            var pdaExecutionInfo = Interlocked.Exchange(ref PdaInfo, new SynchronizedCollection<PdaExecutionTimingsData>());

            // Every aggregate starts at zero, and zero is what gets published for a kind with no
            // calls in the window.
            long getNextDataMax = 0, getNextDataMin = 0, getNextDataSum = 0, getSamplesMax = 0, getSamplesMin = 0, getSamplesSum = 0;
            float getNextDataAvg = 0.0F, getSamplesAvg = 0.0F;
            int getNextDataCalls = 0, getSamplesCalls = 0;

            var getNextDataList = pdaExecutionInfo!.Where(x => x.TimingType == TimingSource.GetNextData).ToList();
            // The Any guard is required because Max, Min and Average throw on an empty sequence.
            // For example, entries with Elapsed 100, 200 and 600 and SamplesRequested 10, 20 and
            // 30 give a maximum of 600, a minimum of 100, an average of 300, a samples total of 60
            // and 3 calls.
            if (getNextDataList.Any())
            {
                getNextDataMax = getNextDataList.Max(x => x.Elapsed);
                getNextDataMin = getNextDataList.Min(x => x.Elapsed);
                // Average is computed as a double and then narrowed to float.
                getNextDataAvg = Convert.ToSingle(getNextDataList.Average(x => x.Elapsed));
                getNextDataSum = getNextDataList.Sum(x => x.SamplesRequested);
                getNextDataCalls = getNextDataList.Count();
            }

            // Entries with any other TimingSource value match neither filter and are dropped with
            // the swapped collection.
            var getSamplesList = pdaExecutionInfo.Where(x => x.TimingType == TimingSource.GetSamples).ToList();
            if (getSamplesList.Any())
            {
                getSamplesMax = getSamplesList.Max(x => x.Elapsed);
                getSamplesMin = getSamplesList.Min(x => x.Elapsed);
                getSamplesAvg = Convert.ToSingle(getSamplesList.Average(x => x.Elapsed));
                getSamplesSum = getSamplesList.Sum(x => x.SamplesRequested);
                getSamplesCalls = getSamplesList.Count();
            }

            // Both kinds are published on every tick, so a kind with no calls in this window goes
            // back to zero.
            PdaExecutionTimingsGetNextDataAverage.SetValue(getNextDataAvg);
            PdaExecutionTimingsGetNextDataMaximum.SetValue(getNextDataMax);
            PdaExecutionTimingsGetNextDataMinimum.SetValue(getNextDataMin);
            PdaExecutionTimingsGetNextDataCallsCount.SetValue(getNextDataCalls);
            PdaExecutionTimingsGetNextDataSamplesRequested.SetValue(getNextDataSum);
            PdaExecutionTimingsGetSamplesAverage.SetValue(getSamplesAvg);
            PdaExecutionTimingsGetSamplesMaximum.SetValue(getSamplesMax);
            PdaExecutionTimingsGetSamplesMinimum.SetValue(getSamplesMin);
            PdaExecutiontimingsGetSamplesCallsCount.SetValue(getSamplesCalls);
            PdaExecutionTimingsGetSamplesSamplesRequested.SetValue(getSamplesSum);
        }
        catch (Exception ex)
        {
            Log.Warn(ex, "PdaExecutionTimingsCounters::Warning: {0}", ex.Message);
        }
        finally
        {
            WriterTimer.Start();
        }
    }

    internal override void Init(string contextIdentifier)
    {
        // The three Elapsed-based counters for each kind get the unit "ns" to match the nanosecond
        // clock; the call-count and samples counters are created without a unit argument.
        PdaExecutionTimingsGetNextDataAverage = CreateMetricsCounter("%PETGNDA%", contextIdentifier, "ns");
        PdaExecutionTimingsGetNextDataMaximum = CreateMetricsCounter("%PETGNDMax%", contextIdentifier, "ns");
        PdaExecutionTimingsGetNextDataMinimum = CreateMetricsCounter("%PETGNDMin%", contextIdentifier, "ns");
        PdaExecutionTimingsGetNextDataCallsCount = CreateMetricsCounter("%PETGNDCC%", contextIdentifier);
        PdaExecutionTimingsGetNextDataSamplesRequested = CreateMetricsCounter("%PETGNDSR%", contextIdentifier);
        PdaExecutionTimingsGetSamplesAverage = CreateMetricsCounter("%PETGSA%", contextIdentifier, "ns");
        PdaExecutionTimingsGetSamplesMaximum = CreateMetricsCounter("%PETGSMax%", contextIdentifier, "ns");
        PdaExecutionTimingsGetSamplesMinimum = CreateMetricsCounter("%PETGSMin%", contextIdentifier, "ns");
        PdaExecutiontimingsGetSamplesCallsCount = CreateMetricsCounter("%PETGSCC%", contextIdentifier);
        PdaExecutionTimingsGetSamplesSamplesRequested = CreateMetricsCounter("%PETGSSR%", contextIdentifier);
    }
}
