/*
 * Measures the rate of traced operations. Each end records the seconds between the start result's
 * creation time and the end result's creation time. The last 60 durations are kept in a moving
 * window, and the rate is reported as one over their mean, along with the latest nonblank value.
 */
using System;
using MathNet.Numerics.Statistics;

namespace ZenteRix.Diagnostics.Tracer;

using System.Diagnostics.CodeAnalysis;

public class UpdatesPerSecondResult : ITracerResult
{
    private double lastDuration;

    private string? lastValue;

    private readonly Lazy<MovingStatistics> statistics = new Lazy<MovingStatistics>(() => new MovingStatistics(60));

    private DateTime startTime = DateTime.UtcNow;

    public UpdatesPerSecondResult(string? value = null)
    {
        this.lastValue = value;
    }

    public string Value
    {
        get
        {
            // Example: a mean of 0.5 s gives "2". Before any end has been recorded, the statistics
            // object doesn't exist yet and the rate is "0".
            string lastAverage = this.statistics.IsValueCreated ? ($"{Math.Round(1d / this.statistics.Value.Mean, 3)}") : "0";

            if (String.IsNullOrWhiteSpace(this.lastValue))
            {
                return lastAverage;
            }
            return $"Rate({lastAverage});Last({this.lastValue})";
        }
    }

    public void OnEndOperation(ITracerResult result)
    {
        var cResult = result as UpdatesPerSecondResult;
        // A result of another type ends the interval at the current time instead.
        var endTime = (result is UpdatesPerSecondResult realResult) ? realResult.startTime : DateTime.UtcNow;

        this.lastDuration = (endTime - this.startTime).TotalSeconds;
        this.statistics.Value.Push(this.lastDuration);

        var lastValue = cResult?.lastValue;
        // A blank value from the end result keeps the previous value.
        if (!String.IsNullOrWhiteSpace(lastValue))
        {
            this.lastValue = lastValue;
        }
    }

    public void OnStartOperation(ITracerResult result)
    {
        if (result is UpdatesPerSecondResult cResult)
        {
            this.startTime = cResult.startTime;
        }
    }
}
