/*
 * Supplies the shared lifecycle for PDA timing counters. The constructor stores the metrics
 * service and then, through Initialize, calls the subclass's Init, then
 * SetInitialValuesForCounters, creates the empty PdaInfo collection and, only if metrics are
 * enabled at that moment, starts a five-second timer wired to WriterTimerElapsed. Enabled becomes
 * false once the instance is disposed or when the service reports that metrics are off. Dispose
 * tears the timer down once; repeat calls return early.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Timer = System.Timers.Timer;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Performance;


namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance;

internal abstract class PdaExecutionTimingsCountersBase : CountersBase, IDisposable
{
    protected readonly IMetricsService2 MetricsService;
    internal Timer WriterTimer;
    internal SynchronizedCollection<PdaExecutionTimingsData> PdaInfo;
   
    protected PdaExecutionTimingsCountersBase(IMetricsService2 metricsService, string contextIdentifier)
        : base(contextIdentifier)
    {
        // MetricsService must be assigned before Initialize, because Initialize reads Enabled,
        // which reads MetricsService.
        MetricsService = metricsService;
        Initialize(contextIdentifier);
    }

    public long NanoSeconds => PreciseTimeFunctions.GetTimeInNanoSeconds2();

    public bool Enabled => (!Disposed && MetricsService.MetricsEnabled);

    public bool Disposed { get; private set; }

    public abstract void LogDetails(long startTime, long samplesRequested, TimingSource timingType);

    internal abstract void Init(string contextIdentifier);

    internal abstract void SetInitialValuesForCounters();

    internal abstract void WriterTimerElapsed(object sender, ElapsedEventArgs e);
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    private void Dispose(bool disposing)
    {
        if (Disposed)
            return;
        
        // Only an explicit Dispose touches the timer; unhooking the handler stops further ticks
        // from reaching the subclass.
        if (disposing && WriterTimer != null)
        {
            WriterTimer.Stop();
            WriterTimer.Elapsed -= WriterTimerElapsed;
            WriterTimer.SafeDispose();
        }
        Disposed = true;
    }

    private void Initialize(string contextIdentifier)
    {
        try
        {
            Init(contextIdentifier);
            SetInitialValuesForCounters();
            PdaInfo = new SynchronizedCollection<PdaExecutionTimingsData>();
            if (Enabled)
            {
                WriterTimer = new Timer(5000);
                WriterTimer.Elapsed += WriterTimerElapsed;
                WriterTimer.Start();
            }
            IsInitialized = true;
        }
        catch (Exception e)
        {
            // A setup failure is logged instead of thrown, so construction still succeeds but
            // IsInitialized is never set to true.
            Log.Error(e, "Error in PdaExecutionTimingsCountersBase.Initialize: [{0}]", e);
        }
    }
}

/// <summary>
/// One logged call: its kind, the number of samples it asked for and its duration in nanoseconds as
/// measured by LogDetails.
/// </summary>
internal struct PdaExecutionTimingsData
{
    public TimingSource TimingType { get; set; }
    public long SamplesRequested { get; set; }
    public long Elapsed { get; set; }
}
