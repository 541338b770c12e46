/*
 * Creates SynchroDataProvider instances for one session from a fixed set of dependencies. Build
 * starts with no known channel time ranges, and Rebuild seeds the provider with ranges the caller
 * already has.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    internal class SynchroDataProviderBuilder
    {
        private readonly IChannelMetaDataDal channelMetaDataDal;
        private readonly IMemoryManager memoryManager;
        private readonly IChannelDataStreamRepository channelDataStreamRepository;
        private readonly Session session;

        public SynchroDataProviderBuilder(Session session, IChannelMetaDataDal channelMetaDataDal, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository)
        {
            this.session = session;
            this.channelMetaDataDal = channelMetaDataDal;
            this.memoryManager = memoryManager;
            this.channelDataStreamRepository = channelDataStreamRepository;
        }

        /// <summary>
        /// Uses the constructor that passes a new empty dictionary, so no channel starts with a
        /// seeded time range.
        /// </summary>
        public ISynchroDataProvider Build()
        {
            return new SynchroDataProvider(session, channelMetaDataDal, memoryManager, channelDataStreamRepository);
        }

        /// <summary>
        /// The dictionary is handed over by reference. The provider may read it when channels are
        /// added and clears it when disposed, so callers should not expect it to remain intact
        /// afterwards.
        /// </summary>
        public ISynchroDataProvider Rebuild(Dictionary<uint, KeyValuePair<long, TimeRange>> channelTimeRanges)
        {
            return new SynchroDataProvider(session, channelMetaDataDal, memoryManager, channelDataStreamRepository, channelTimeRanges);
        }
    }
}
