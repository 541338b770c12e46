using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

/// <summary>
/// Reads a single parameter's raw samples in a [start,end] range from a session and
/// adds them to the destination, preserving per-sample status.
/// </summary>
internal interface ISamplesInRangeReader
{
    /// <summary>
    /// Reads the parameter's raw samples within <c>[data.StartTimestamp, data.EndTimestamp]</c>
    /// and adds them to <paramref name="data"/>.SourceSamples.
    /// </summary>
    void ReadInto(IParameterData data);
}
