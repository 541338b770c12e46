/*
 * Implements the cache interface so that nothing is ever stored or found: every Find method
 * returns null, or default(T) for a single record, and every Put method and Dispose has an empty
 * body. Using it where a cache is expected therefore makes each lookup a miss and discards each
 * value that is put.
 */
using System.Collections.Generic;

using Google.Protobuf;

using SELNEVO.FFC.Protobuf;
using SELNEVO.FFC.Cache;

namespace SELNEVO.FFC.Cache
{
    /// <summary>
    /// A no-operation cache implementation. Use this when no caching is wanted.
    /// </summary>
    public sealed class FastConfigNullCache : IFastConfigCache
    {
        public void Dispose()
        {
        }

        public SummaryIndexBlock FindCachedSummaryIndexBlock(string hash, long blockOffset)
        {
            // A miss, as with every lookup here; callers must handle null even right after a
            // matching Put.
            return null;
        }

        public IndexBlock FindCachedIndexBlock(string hash, long blockOffset)
        {
            return null;
        }

        public void PutCachedSummaryIndexBlock(string hash, long blockOffset, SummaryIndexBlock summaryIndexBlock)
        {
        }

        public void PutCachedIndexBlock(string hash, long blockOffset, IndexBlock indexBlock)
        {
        }

        public byte[] FindCachedBlock(string hash, long blockOffset)
        {
            return null;
        }

        public T FindCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset)
            where T : IMessage<T>
        {
            // For protobuf message classes default(T) is null, the same miss signal the other
            // lookups give.
            return default(T);
        }

        public ICollection<T> FindCachedRecordsBlock<T>(string hash, long blockOffset) where T : IMessage<T>
        {
            return null;
        }

        public ICollection<T> FindCachedRecordsRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count) where T : IMessage<T>
        {
            return null;
        }

        /// <summary>
        /// The array is not kept, so FindCachedBlock for the same hash and offset still returns
        /// null.
        /// </summary>
        public void PutCachedBlock(string hash, long blockOffset, byte[] data)
        {
        }

        public void PutCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset, T record)
            where T : IMessage<T>
        {
        }

        public void PutCachedRecordsBlock<T>(string hash, long blockOffset, ICollection<T> records)
            where T : IMessage<T>
        {
        }

        public void PutCachedRecordRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count, ICollection<T> records)
            where T : IMessage<T>
        {
        }
    }
}
