using System;

namespace ZenteRix.Api.Diagnostics
{
    /// <summary>
    /// Reports the elapsed time of a running measurement.
    /// </summary>
    public interface IStopwatchMetric
    {
        TimeSpan Elapsed { get; }
    }
}
