/*
 * Measures frame timing from one Stopwatch. OnFrameStart pushes the seconds since the previous
 * start into a 60-sample moving window, and Fps is the reciprocal of that window's mean.
 * OnFrameEnd counts frames and records the milliseconds since the latest start.
 */
using System;
using System.Diagnostics;

namespace ZenteRix.Graphics.Api;

public sealed class FpsCalculator
{
    private readonly Stopwatch stopwatch;
    private readonly MathNet.Numerics.Statistics.MovingStatistics statistics = new(60);

    private long frameStartTime;

    public FpsCalculator()
    {
        this.stopwatch = Stopwatch.StartNew();
        this.frameStartTime = this.stopwatch.ElapsedTicks;
    }

    public FpsCalculator(Stopwatch stopwatch)
    {
        this.stopwatch = stopwatch;
        this.frameStartTime = this.stopwatch.ElapsedTicks;
    }

    /// <summary>
    /// For example, a mean interval of 0.02 s gives 1 / 0.02 = 50.
    /// </summary>
    public double Fps => 1.0 / this.statistics.Mean;

    public double LastFrameDuration { get; private set; }

    public long TotalFrameCount { get; private set; }

    public void OnFrameEnd()
    {
        this.TotalFrameCount++;
        this.LastFrameDuration = Stopwatch.GetElapsedTime(this.frameStartTime, this.stopwatch.ElapsedTicks).TotalMilliseconds;
    }

    public void OnFrameStart()
    {
        var t = this.stopwatch.ElapsedTicks;

        // The first push measures from construction, not from a previous frame.
        this.statistics.Push(Stopwatch.GetElapsedTime(this.frameStartTime, t).TotalSeconds);

        this.frameStartTime = t;
    }
}
