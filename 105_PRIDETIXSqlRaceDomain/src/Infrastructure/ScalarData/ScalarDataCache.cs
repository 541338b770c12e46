using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.ScalarData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
    /// <summary>
    /// The scalar data stores of a session. A store holds the values of the channels of one scalar
    /// definition; it is written through its first channel and read through any of its channels.
    /// New definitions are saved in the definition repository.
    /// </summary>
    internal sealed class ScalarDataCache : IScalarDataCache
    {
        private readonly object locker = new object();
        private readonly Session session;
        private readonly IChannelDataStreamRepository channelDataStreamRepository;
        private readonly IScalarDataDefinitionRepository definitionRepository;
        private readonly IMemoryManager memoryManager;
        private readonly Dictionary<uint, IScalarDataStore> storesForWrite = new Dictionary<uint, IScalarDataStore>();
        private readonly Dictionary<uint, IScalarDataStore> storesForRead = new Dictionary<uint, IScalarDataStore>();

        public ScalarDataCache(Session session, IChannelDataStreamRepository channelDataStreamRepository, IScalarDataDefinitionRepository definitionRepository, IMemoryManager memoryManager)
        {
            this.session = session;
            this.channelDataStreamRepository = channelDataStreamRepository;
            this.definitionRepository = definitionRepository;
            this.memoryManager = memoryManager;
        }

        /// <summary>
        /// Lays the channels' values out one after another in a new definition.
        /// </summary>
        public void AddDefinition(IList<ICacheChannel> channels)
        {
            // Cells are packed with no gaps: channels of 4, 8 and 2 bytes get offsets 0, 4 and 12
            // in a 14-byte row. Channel order fixes the layout, and the first channel becomes the
            // write key.
            var offset = 0;
            var cells = new List<ScalarDataCell>();
            foreach (var channel in channels)
            {
                cells.Add(new ScalarDataCell(channel.Id, offset, channel.SampleSizeInBytes));
                offset += channel.SampleSizeInBytes;
            }

            AddDefinition(cells);
        }

        public void AddDefinition(IList<ScalarDataCell> dataCells)
        {
            var definition = new ScalarDataDefinition(dataCells) { SessionId = session.Id };
            // The definition is saved to the repository before its store exists, and outside the
            // lock.
            definitionRepository.Add(definition);
            AddStore(new ScalarDataStore(session, definition, memoryManager, channelDataStreamRepository));
        }

        public IScalarDataStore GetScalarDataStoreToWrite(uint channelId)
        {
            lock (locker)
            {
                // Both lookups give null for a channel with no store.
                storesForWrite.TryGetValue(channelId, out var store);
                return store;
            }
        }

        public IScalarDataStore GetScalarDataStoreToRead(uint channelId)
        {
            lock (locker)
            {
                storesForRead.TryGetValue(channelId, out var store);
                return store;
            }
        }

        public void SetScalarData(IEnumerable<IScalarDataStore> scalarDatas)
        {
            // Each store is added under its own lock, so readers can see part of a batch.
            foreach (var store in scalarDatas)
            {
                AddStore(store);
            }
        }

        public IEnumerable<ScalarDataStoreInformation> GetScalarDataStoreInformation()
        {
            lock (locker)
            {
                // Copied into a list inside the lock so the caller enumerates a snapshot; there is
                // one entry per write key.
                return storesForWrite.Values.Select(store => new ScalarDataStoreInformation(store.ScalarDataCells)).ToList();
            }
        }

        public void Dispose()
        {
            lock (locker)
            {
                // Every store sits in the write map under its first channel, so disposing from it
                // reaches each store listed there once. The read map holds the same stores again.
                foreach (var store in storesForWrite.Values)
                {
                    store.SafeDispose();
                }

                storesForWrite.Clear();
                storesForRead.Clear();
            }
        }

        private void AddStore(IScalarDataStore store)
        {
            lock (locker)
            {
                // A store must have at least one cell. Adding a store whose channel ids are
                // already present replaces the earlier entry in that map.
                storesForWrite[store.ScalarDataCells[0].ChannelId] = store;
                foreach (var cell in store.ScalarDataCells)
                {
                    storesForRead[cell.ChannelId] = store;
                }
            }
        }
    }
}
