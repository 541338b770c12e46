using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.SlowRowData;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.SlowRow
{
    /// <summary>
    /// RowDataCache.
    /// </summary>
    /// <seealso cref="IRowDataCache" />
    internal class RowDataCache : IRowDataCache, IDisposable
    {
        /// <summary>
        /// Guards the two store dictionaries while a new store is registered, while row data is
        /// set and while a store is looked up or the stores are listed.
        /// </summary>
        private readonly object locker = new object();
        private readonly IRowDefinitionRepository definitionRepository;
        private readonly Session session;
        private readonly IChannelDataStreamRepository channelDataStreamRepository;
        private readonly RowDataCacheCounters rowDataCacheCounters;
        private readonly IMemoryManager memoryManager;
        /// <summary>
        /// Read map: every channel id in a row points at the store holding that row, so several
        /// keys share one store.
        /// </summary>
        private IDictionary<uint, IRowDataStore> rowDataDictionaryForRead;
        /// <summary>
        /// Write map: one entry per store, keyed by the first channel id of its row.
        /// </summary>
        private IDictionary<uint, IRowDataStore> rowDataDictionaryForWrite;
        private bool disposed;

        public RowDataCache(Session session, IChannelDataStreamRepository channelDataStreamRepository,
            IRowDefinitionRepository definitionRepository, IMemoryManager memoryManager,
            RowDataCacheCounters rowDataCacheCounters)
        {
            rowDataDictionaryForRead = new Dictionary<uint, IRowDataStore>();
            rowDataDictionaryForWrite = new Dictionary<uint, IRowDataStore>();

            this.session = session;
            this.channelDataStreamRepository = channelDataStreamRepository;
            this.definitionRepository = definitionRepository;
            this.memoryManager = memoryManager;
            this.rowDataCacheCounters = rowDataCacheCounters;
        }

        /// <summary>
        /// Only write-map entries are scanned, so each store is reported at most once even though
        /// it may appear under many ids in the read map. A store with no time range yet is skipped.
        /// </summary>
        public IEnumerable<RowStoreInformation> GetRowStoreInformationForTimeRange(TimeRange timeRange)
        {
            List<RowStoreInformation> information = new List<RowStoreInformation>();
            
            lock (locker)
            {
                foreach (KeyValuePair<uint, IRowDataStore> rowDataDictionaryForWriting in rowDataDictionaryForWrite)
                { 
                    TimeRange? rowstoreTimeRage = rowDataDictionaryForWriting.Value.GetTimeRange();
                    if (rowstoreTimeRage.HasValue && rowstoreTimeRage.Value.Overlaps(timeRange))
                    {
                        information.Add(new RowStoreInformation(rowDataDictionaryForWriting.Value.Definition.RowDataCells));
                    }
                }
            }

            return information;
        }

        public IEnumerable<RowStoreInformation> GetRowStoreInformation()
        {
            lock (locker)
            {
                return rowDataDictionaryForWrite.Select(rowDataDictionaryForWriting => new RowStoreInformation(rowDataDictionaryForWriting.Value.Definition.RowDataCells)).ToList();
            }
        }
        
        /// <summary>
        /// Returns null when the id is not the first channel of a registered row; writes must go
        /// through that first id.
        /// </summary>
        public IRowDataStore GetRowDataStoreToWrite(uint channelId)
        {
            IRowDataStore rowDataStore;
            lock (locker)
            {
                rowDataDictionaryForWrite.TryGetValue(channelId, out rowDataStore);
            }
            return rowDataStore;
        }

        /// <summary>
        /// Returns null for an unknown id; any channel of a row finds the row's store.
        /// </summary>
        public IRowDataStore GetRowDataStoreToRead(uint channelId)
        {
            IRowDataStore rowDataStore;
            lock (locker)
            {
                rowDataDictionaryForRead.TryGetValue(channelId, out rowDataStore);
            }
            return rowDataStore;
        }

        public void AddDefinition(IList<ICacheChannel> channels)
        {
            //Convert to row cache 
            var rowDefinition = BuildRowDefinition(channels);

            //Add definition into repository
            AddDefinitionToRepository(rowDefinition);

            //create store on this definition
            AddRowDataStoreForDefinition(channels.Select(x => x.Id).ToList(), channels.Any(x => x.InMemory), rowDefinition);
        }

        /// <summary>
        /// channelIds must not be empty, since its first entry becomes the write key. A new store
        /// for the same first id replaces the old one without disposing it.
        /// </summary>
        private void AddRowDataStoreForDefinition(IList<uint> channelIds, bool inMemory, RowDataDefinition rowDataDefinition)
        {
            var rowDataCache = new RowDataStoreEx(session, rowDataDefinition, memoryManager, channelDataStreamRepository, inMemory);

            lock (locker)
            {
                // Both maps are updated under one lock so a reader never sees the store in one map
                // and not the other.
                rowDataDictionaryForWrite[channelIds[0]] = rowDataCache;

                foreach (var channelId in channelIds)
                {
                    rowDataDictionaryForRead[channelId] = rowDataCache;
                }
            }
        }

        /// <summary>
        /// The cells are used in the order given and their offsets are taken as they are; no
        /// duplicate check is made on this path.
        /// </summary>
        public void AddDefinition(IList<RowDataCell> rowDataCells)
        {
            //Convert to row cache 
            var rowDefinition = new RowDataDefinition(rowDataCells)
                {
                    SessionId = session.Id
                };

            //Add definition into repository
            AddDefinitionToRepository(rowDefinition);

            //create store on this definition
            AddRowDataStoreForDefinition(rowDataCells.Select(x => x.ChannelId).ToList(), rowDataCells.Any(x => x.InMemory), rowDefinition);
        }

        public void Flush()
        {
            definitionRepository?.Flush();
        }
        
        private void AddDefinitionToRepository(RowDataDefinition definition)
        {
            try
            { 
                // Purely in-memory definitions are never persisted, yet they are still counted as
                // added.
                if(!definition.InMemory)
                {
                    definitionRepository.Add(definition);
                }

                rowDataCacheCounters.RowDataDefinitionsAdded.Increment();
            }
            catch (Exception ex)
            {
                Log.Error($"Cannot add row definition to session id {definition.SessionId}. ", ex);
                // Rethrown after logging, so no store is created for a definition that failed to
                // save.
                throw;
            }
        }

        /// <summary>
        /// Sets the new row data each with their own id which is the first RowDataCell.ChannelId
        /// </summary>
        /// <param name="rowDatas"></param>
        public void SetRowData(IEnumerable<IRowDataStore> rowDatas)
        {
            lock (locker)
            {
                foreach (var rowData in rowDatas)
                {
                    // A store already registered under the same first channel id is replaced,
                    // as in the read loop below.
                    rowDataDictionaryForWrite[rowData.Definition.RowDataCells[0].ChannelId] = rowData;

                    foreach (var cell in rowData.Definition.RowDataCells)
                    {
                        rowDataDictionaryForRead[cell.ChannelId] = rowData;
                    }
                }
            }
        }

        /// <summary>
        /// Lays the channels out back to back in the order given. For sample sizes 8, 4 and 2 the
        /// cell offsets are 0, 8 and 12, for a row of 14 bytes. The session id comes from the first
        /// channel, so the list must not be empty.
        /// </summary>
        static internal RowDataDefinition BuildRowDefinition(IList<ICacheChannel> channels)
        {
            // Duplicates are rejected up front; two cells for one id would overlap and the read
            // map could keep only one of them.
            CheckForDuplicateChannels(channels);
            var offset = 0;
            var cells = new List<RowDataCell>();

            foreach (var channel in channels)
            {
                cells.Add(new RowDataCell(channel.Id, offset, channel.SampleSizeInBytes, channel.InMemory));
                offset += channel.SampleSizeInBytes;
            }
            return new RowDataDefinition(cells){ SessionId = channels[0].SessionContext.SessionId };
        }

        /// <summary>
        ///     Checks if thre are duplicate channel definitions before attempting to build up a row definition.
        /// </summary>
        /// <remarks>
        ///     We can end up doing this if the same channel (on the same downlink stream) is repeated within a parameter
        ///     expression during an algorithm or folder processing run. This case happens when a channel has been declared
        ///     on the downlink stream, has been used in an algorithm or folder, resulting in it being streamed to the client.
        ///     The result of this algorithm or folder feeds another expression that requires this value. 
        /// </remarks>
        private static void CheckForDuplicateChannels(IEnumerable<ICacheChannel> channels)
        {
            // Any group of more than one channel with the same id counts as a duplicate.
            var hasDuplicateChannels = channels
                .GroupBy(d => d.Id)
                .Where(g => g.CountIsGreaterThan(1))
                .Select(g => g)
                .Any(); 

            if (hasDuplicateChannels)
            {
                // can throw the argument exception here as this can be caused by erroneous channel creation.
                throw new ArgumentException("Channels cannot have duplicate channel ids.", nameof(channels));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose does nothing.
            if(this.disposed)
            {
                return;
            }

            this.disposed = true;

            if (!disposing)
            {
                return;
            }

            if (rowDataDictionaryForRead != null)
            {
                // A store registered under several read ids and under its write id gets disposed
                // more than once here, so SafeDispose has to tolerate repeated calls.
                rowDataDictionaryForRead.ForEach(x => x.Value.SafeDispose());
                rowDataDictionaryForRead.Clear();
            }

            if (rowDataDictionaryForWrite != null)
            {
                rowDataDictionaryForWrite.ForEach(x => x.Value.SafeDispose());
                rowDataDictionaryForWrite.Clear();
            }
        }
    }
}
