using SELNEVO.Core;

namespace ZenteRix.Api.Data.Request
{
    /// <summary>
    /// The samples a data request read: <see cref="SampleCount"/> values with their times and statuses (a min/max
    /// result also holds the low and high value of each sample).
    /// </summary>
    public interface IResultData
    {
        DataResultMode DataResultMode { get; }

        int SampleCount { get; }

        double[] Data { get; }

        double[] DataMin { get; }

        double[] DataMax { get; }

        long[] Timestamp { get; }

        DataStatusType[] DataStatus { get; }
    }
}
