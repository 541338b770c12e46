/*
 * Gives import and export classes a shared way to get the channel data stream repository for a
 * session context from the service locator.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class ExportFileBase
    {
        protected static IChannelDataStreamRepository GetChannelDataStreamRepository(ISessionContext sessionContext)
        {
            return ServiceLocator.GetInstance<IChannelDataStreamRepository>(sessionContext);
        }
    }
}
