/*
 * Parallel arrays of values, statuses and timestamps, with an explicit SampleCount.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

public interface ISamplesDataResult
{
    double[] Data { get; }

    int SampleCount { get; }

    DataStatusType[] Status { get; }

    long[] Timestamps { get; }
}
