/*
 * Keeps the session, metadata access, memory manager and data stream repository of one session so
 * that periodic data providers can be made for it on demand. Build gives a provider with no saved
 * channel metadata. Rebuild passes a given metadata map, which seeds the time ranges of channels
 * as they are added.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    internal class PeriodicDataProviderBuilder
    {
        private readonly Session session;
        private readonly IChannelMetaDataDal channelMetaDataDal;
        private readonly IMemoryManager memoryManager;
        private readonly IChannelDataStreamRepository channelDataStreamRepository;

        public PeriodicDataProviderBuilder(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository)
        {
            this.session = session;
            this.channelMetaDataDal = channelMetaDataDal;
            this.memoryManager = memoryManager;
            this.channelDataStreamRepository = channelDataStreamRepository;
        }

        public IPeriodicDataProvider Build()
        {
            // Channels added to this provider find no saved metadata, so their ranges start empty.
            return new PeriodicDataProvider(session, channelMetaDataDal, memoryManager, channelDataStreamRepository);
        }

        public IPeriodicDataProvider Rebuild(Dictionary<uint, KeyValuePair<long, TimeRange>> channelMetaDatas)
        {
            // The map goes to the provider as it is, keyed by channel id with sample count and
            // time range.
            return new PeriodicDataProvider(session, channelMetaDataDal, memoryManager, channelDataStreamRepository, channelMetaDatas);
        }
    }
}
