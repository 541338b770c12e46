/*
 * Writes item updates to filestream storage in batches of up to 1000, one insert per batch.
 * AddUpdates splits the input into batches and passes each to AddUpdatesToFilestream. That method
 * concatenates every item's update bytes into one payload and builds a matching block of
 * fixed-size index entries, each giving an item's offset and length in the payload. After the
 * insert, every item is marked flushed with the returned filestream info and its own index entry.
 * A derived class must call SetFilestreamDal before AddUpdates, since every insert goes through
 * FilestreamDal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories
{
    /// <summary>
    /// Base class for repositories, which acts as data repository for primitive serializable types, as well as implementing a pattern for managing
    ///  fitestream based repositories.
    /// </summary>
    internal abstract class DataRepositoryBase
    {
        /// <summary>
        /// Upper bound on items per filestream insert; for example, 2,500 items produce inserts of
        /// 1000, 1000 and 500.
        /// </summary>
        private const int BatchSize = 1000;

        /// <summary>
        /// Sets the filestream dal.
        /// </summary>
        /// <param name="filestreamDal">The filestream dal.</param>
        protected void SetFilestreamDal(IFilestreamDal filestreamDal)
        {
            FilestreamDal = filestreamDal;
        }

        /// <summary>
        /// Gets the filestream dal.
        /// </summary>
        /// <value>
        /// The filestream dal.
        /// </value>
        protected IFilestreamDal FilestreamDal { get; private set; }

        private void AddUpdatesToFilestream<T>(int sessionId, ICollection<T> items, ChannelDataSourceType dataSourceType) where T :ISupportUpdates
        {
            // Running offset into the payload, recorded in each index entry as the start of that
            // item's bytes; items of 10 and 6 bytes get offsets 0 and 10.
            var bytesWritten = 0;
            var itemDictionary = new Dictionary<T, FileStreamIndexEntry>(items.Count);
            var indexEntrySerializer = new FileStreamIndexEntrySerializer();


            using (var mainStream = new MemoryStream())
            {
                // The buffer is sized to exactly one fixed-size index entry per item, and a
                // MemoryStream over a supplied array cannot grow, so each serialized entry has to
                // fit IndexEntrySizeInBytes.
                using (var indexEntryStream = new MemoryStream(new byte[FileStreamIndexEntry.IndexEntrySizeInBytes*items.Count]))
                {
                    foreach (var item in items)
                    {
                        var updateBytes = item.GetUpdateBytes();
                        var fileStreamEntry = new FileStreamIndexEntry(item.Id, dataSourceType, item.StartTimestamp.Value, 
                            0, updateBytes.Length, updateBytes.Length, bytesWritten);
                        indexEntrySerializer.Serialize(fileStreamEntry, indexEntryStream);
                        // Keyed by item, so an item that appears twice in one batch has both
                        // copies written but keeps only its last entry for the flush marking.
                        itemDictionary[item] = fileStreamEntry;
                        bytesWritten += updateBytes.Length;
                        mainStream.Write(updateBytes, 0, updateBytes.Length);
                    }

                    // The index block and the payload go to the DAL together in a single insert
                    // for the whole batch.
                    var filestreamInfo = FilestreamDal.Insert(sessionId, indexEntryStream.ToArray(), mainStream.ToArray(),
                        FilestreamDataType.ChannelDataUpdates);

                    // Marking runs only after Insert returns, so if the insert throws, no item in
                    // the batch is marked flushed.
                    itemDictionary.ForEach(x => x.Key.MarkUpdatesAsFlushed(filestreamInfo, x.Value));
                }
            }
        }

        protected void AddUpdates<T>(int sessionId, IEnumerable<T> updateItems, ChannelDataSourceType dataSourceType) where T :ISupportUpdates
        {
            var batch = new List<T>(BatchSize);
            foreach (var item in updateItems)
            {
                batch.Add(item);
                if (batch.Count == BatchSize)
                {
                    AddUpdatesToFilestream(sessionId, batch, dataSourceType);
                    // The list is reused for the next batch; AddUpdatesToFilestream has finished
                    // with it by the time it returns.
                    batch.Clear();
                }
            }

            // Sends the final partial batch; an empty input makes no insert at all.
            if (batch.Count > 0)
            {
                AddUpdatesToFilestream(sessionId, batch, dataSourceType);
            }
        }
    }
}
