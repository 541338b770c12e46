/*
 * Fetches one parameter's samples for a time range from the session loader and appends those whose
 * timestamps lie inside the range to the destination, taking value, timestamp and status from the
 * same index. The loader and parameter are fixed per reader, while the range comes from the data
 * passed to each ReadInto call.
 */
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

/// <summary>
/// Reads a parameter's raw samples in a [start,end] range from the session and
/// adds them to the destination, preserving per-sample status.
/// </summary>
internal sealed class SamplesInRangeReader : ISamplesInRangeReader
{
    private readonly ISessionLoader sessionLoader;
    private readonly string parameterIdentifier;

    public SamplesInRangeReader(ISessionLoader sessionLoader, string parameterIdentifier)
    {
        this.sessionLoader = sessionLoader ?? throw new System.ArgumentNullException(nameof(sessionLoader));
        this.parameterIdentifier = parameterIdentifier ?? throw new System.ArgumentNullException(nameof(parameterIdentifier));
    }

    public void ReadInto(IParameterData data)
    {
        ISamplesDataResult sourceSamples =
            sessionLoader.GetSamplesForParameter(parameterIdentifier, data.StartTimestamp, data.EndTimestamp);

        // A null or empty result adds nothing to the destination.
        if (sourceSamples == null || sourceSamples.SampleCount == 0)
        {
            return;
        }

        // Min and Max order the bounds, so a start of 500 and an end of 100 still accept
        // timestamps 100 through 500, both ends inclusive.
        long startTimeResult = System.Math.Min(data.StartTimestamp, data.EndTimestamp);
        long endTimeResult = System.Math.Max(data.StartTimestamp, data.EndTimestamp);

        for (int index = 0; index < sourceSamples.SampleCount; index++)
        {
            long nextTimestamp = sourceSamples.Timestamps[index];

            if (nextTimestamp >= startTimeResult && nextTimestamp <= endTimeResult)
            {
                // The same index selects from Data and Status, so each value keeps its own status.
                data.SourceSamples.Add(
                    sourceSamples.Data[index],
                    nextTimestamp,
                    sourceSamples.Status[index]);
            }
        }
    }
}
