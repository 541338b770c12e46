using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// A pipeline stage that computes a function's output samples on demand, after the data read
    /// for a request has been resampled.
    /// </summary>
    internal interface IDeferredDataProvider : IDataProcessor
    {
    }
}
