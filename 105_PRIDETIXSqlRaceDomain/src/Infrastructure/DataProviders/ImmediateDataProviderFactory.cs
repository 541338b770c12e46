using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    /// <summary>
    /// Builds the data processors of parameters whose data stays in the file a session was loaded
    /// from: each reads through the session loader that the loader store holds for that file.
    /// </summary>
    internal sealed class ImmediateDataProviderFactory : IImmediateDataProviderFactory
    {
        private readonly IFileSessionLoaderStore fileSessionLoaderStore;

        public ImmediateDataProviderFactory(IFileSessionLoaderStore fileSessionLoaderStore)
        {
            this.fileSessionLoaderStore = fileSessionLoaderStore;
        }

        public IDataProcessor Create(string filePath, string requestedParameterId)
        {
            return new ImmediateDataProcessor(fileSessionLoaderStore.GetSessionLoaderForFile(filePath, false), requestedParameterId);
        }
    }
}
