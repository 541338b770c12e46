using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// The samples of a time range that a mapping function is built from: values, timestamps and
    /// statuses, SampleCount of them.
    /// </summary>
    internal sealed class PdaSampleResult
    {
        public PdaSampleResult(double[] data, long[] timestamps, DataStatusType[] status, int sampleCount)
        {
            Data = data;
            Timestamps = timestamps;
            Status = status;
            SampleCount = sampleCount;
        }

        public double[] Data { get; }

        public long[] Timestamps { get; }

        public DataStatusType[] Status { get; }

        public int SampleCount { get; }
    }
}
