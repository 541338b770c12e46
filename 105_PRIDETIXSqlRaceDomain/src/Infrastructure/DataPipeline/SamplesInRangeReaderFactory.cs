/*
 * Builds a new SamplesInRangeReader on each call, bound to the given loader and parameter
 * identifier; a null argument makes its constructor throw ArgumentNullException.
 */
using PRIDETIX.SqlRace.Domain.FileSession;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

/// <summary>
/// Production factory for <see cref="ISamplesInRangeReader"/>.
/// </summary>
internal sealed class SamplesInRangeReaderFactory : ISamplesInRangeReaderFactory
{
    public ISamplesInRangeReader Create(ISessionLoader sessionLoader, string parameterIdentifier)
    {
        return new SamplesInRangeReader(sessionLoader, parameterIdentifier);
    }
}
