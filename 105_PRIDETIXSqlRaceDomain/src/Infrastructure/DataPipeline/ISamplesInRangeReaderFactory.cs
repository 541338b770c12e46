using PRIDETIX.SqlRace.Domain.FileSession;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

/// <summary>
/// Creates <see cref="ISamplesInRangeReader"/> instances.
/// </summary>
internal interface ISamplesInRangeReaderFactory
{
    /// <summary>
    /// Creates a reader bound to the supplied session and parameter identifier.
    /// <paramref name="sessionLoader"/> is required: <c>ReadInto</c> pulls samples
    /// from it.
    /// </summary>
    ISamplesInRangeReader Create(ISessionLoader sessionLoader, string parameterIdentifier);
}
