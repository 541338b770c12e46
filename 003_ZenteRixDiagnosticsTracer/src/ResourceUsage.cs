/*
 * Plain snapshot of one process's resource figures, used for the current sample and for the mean
 * and peak rows. PeakWorkingSet is set only on current samples, so mean and peak rows leave it at
 * 0.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;

    public sealed class ResourceUsage
    {
        public double BytesInAllHeaps { get; set; }
        public double CpuUsage { get; set; }
        public int GdiObjectsCount { get; set; }
        public int HandlesCount { get; set; }
        public long PeakWorkingSet { get; set; }
        public double PrivateBytes { get; set; }
        public double ProcessorCpuUsage { get; set; }
        public int ThreadCount { get; set; }
        public DateTime Timestamp { get; set; }
        public int UserObjectsCount { get; set; }
        public double VirtualBytes { get; set; }
        public long WorkingSet { get; set; }
    }
}
