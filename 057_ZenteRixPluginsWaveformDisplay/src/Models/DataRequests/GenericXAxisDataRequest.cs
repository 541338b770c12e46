using System;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRequests
{
    /// <summary>
    /// What one parameter's request asked for in generic x-axis mode: the x-axis value the data
    /// starts at, the interval between samples, the time range read and the sample count. The
    /// result that comes back is placed on the x-axis from these.
    /// </summary>
    internal sealed class GenericXAxisDataRequest
    {
        public GenericXAxisDataRequest(Guid requestId, long axisValueStart, double desiredInterval, long startTime, long endTime, int sampleCount)
        {
            RequestId = requestId;
            AxisValueStart = axisValueStart;
            DesiredInterval = desiredInterval;
            StartTime = startTime;
            EndTime = endTime;
            SampleCount = sampleCount;
        }

        public Guid RequestId { get; }

        public long AxisValueStart { get; }

        public double DesiredInterval { get; }

        public long StartTime { get; }

        public long EndTime { get; }

        public int SampleCount { get; }
    }
}
