/*
 * Creates a data processor from a file path and a requested parameter identifier.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain
{
    internal interface IImmediateDataProviderFactory
    {
        IDataProcessor Create(string filePath, string requestedParameterId);
    }
}
