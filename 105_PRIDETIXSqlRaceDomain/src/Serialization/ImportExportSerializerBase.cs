/*
 * Base class for import and export serializers that gives them access to the channel data stream
 * repository.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ImportExportSerializerBase
    {
        /// <summary>
        /// Resolves the repository through the service locator for the given session context.
        /// </summary>
        protected static IChannelDataStreamRepository GetChannelDataStreamRepository(ISessionContext sessionContext)
        {
            return ServiceLocator.GetInstance<IChannelDataStreamRepository>(sessionContext);
        }
    }
}
