/*
 * Keeps fetched data in three separate MemoryCache instances, one each for raw blocks, parsed
 * records and index blocks, each capped by a limit from MemoryCacheLimits. Every Put builds a
 * string key from the hash and block offset, plus offsets and a count for records, and sets the
 * entry with a size and a sliding expiration; every Find builds the same key and casts what Get
 * returns, so a miss yields null. Entry sizes are byte counts, the array length for blocks and
 * summed serialized message sizes for records, which makes the megabyte limits byte budgets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Google.Protobuf;

using SELNEVO.FFC.Protobuf;

using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace SELNEVO.FFC.Cache
{
    internal partial class NetStandardFastConfigMemoryCache : FastConfigMemoryCache
    {
        private readonly MemoryCacheLimits limits;

        private readonly MemoryCache blockCache;
        private readonly MemoryCache recordCache;
        private readonly MemoryCache indexCache;

        private bool disposed;

        public NetStandardFastConfigMemoryCache(MemoryCacheLimits limits)
        {
            this.limits = limits;

            // Because each cache has a SizeLimit, MemoryCache throws on entries set without a
            // Size, which is why every Set here passes options from MakeCacheEntryOptions.
            blockCache = new MemoryCache(MakeCacheOptions(limits.BlockCacheLimitMB));
            recordCache = new MemoryCache(MakeCacheOptions(limits.RecordCacheLimitMB));
            indexCache = new MemoryCache(MakeCacheOptions(limits.IndexCacheLimitMB));
        }

        public override void Dispose()
        {
            // A second call returns here instead of disposing the three caches again.
            if (disposed)
            {
                return;
            }
            disposed = true;

            blockCache.Dispose();
            recordCache.Dispose();
            indexCache.Dispose();
        }

        private static MemoryCacheOptions MakeCacheOptions(int memoryLimitMB)
        {
            // Casting to long before multiplying keeps large limits from overflowing int: 2048 MB
            // gives 2,147,483,648, one past int.MaxValue.
            return new MemoryCacheOptions()
            {
                SizeLimit = (long)memoryLimitMB * 1024 * 1024
            };
        }

        private MemoryCacheEntryOptions MakeCacheEntryOptions(byte[] data, TimeSpan expiration)
        {
            // Sliding expiration restarts on each Get, so an entry expires only after going unread
            // for the whole span, or earlier if compaction evicts it for size.
            return new MemoryCacheEntryOptions()
            {
                SlidingExpiration = expiration,
                Size = data.Length
            };
        }

        private MemoryCacheEntryOptions MakeCacheEntryOptions<T>(ICollection<T> messages, TimeSpan expiration)
            where T : IMessage<T>
        {
            // An empty collection sums to 0, so it is stored without counting toward the limit.
            return new MemoryCacheEntryOptions()
            {
                SlidingExpiration = expiration,
                Size = messages.Sum(x => x.CalculateSize())
            };
        }

        public override SummaryIndexBlock FindCachedSummaryIndexBlock(string hash, long blockOffset)
        {
            string key = CacheKeyFunctions.FormatIndexKey(hash, blockOffset);
            // The key holds no block type, so summary and plain index blocks at the same hash and
            // offset share one entry, and this cast throws if that entry holds an IndexBlock.
            return (SummaryIndexBlock)indexCache.Get(key);
        }

        public override IndexBlock FindCachedIndexBlock(string hash, long blockOffset)
        {
            string key = CacheKeyFunctions.FormatIndexKey(hash, blockOffset);
            return (IndexBlock)indexCache.Get(key);
        }

        public override void PutCachedSummaryIndexBlock(string hash, long blockOffset, SummaryIndexBlock summaryIndexBlock)
        {
            string key = CacheKeyFunctions.FormatIndexKey(hash, blockOffset);
            indexCache.Set(key, summaryIndexBlock, MakeCacheEntryOptions(summaryIndexBlock, limits.IndexCacheExpiration));
        }

        public override void PutCachedIndexBlock(string hash, long blockOffset, IndexBlock indexBlock)
        {
            string key = CacheKeyFunctions.FormatIndexKey(hash, blockOffset);
            indexCache.Set(key, indexBlock, MakeCacheEntryOptions(indexBlock, limits.IndexCacheExpiration));
        }

        public override byte[] FindCachedBlock(string hash, long blockOffset)
        {
            var key = CacheKeyFunctions.FormatBlockKey(hash, blockOffset);
            return (byte[])blockCache.Get(key);
        }

        public override T FindCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset)
        {
            var key = CacheKeyFunctions.FormatRecordKey(hash, blockOffset, uncompressedOffset);
            return (T)recordCache.Get(key);
        }

        public override void PutCachedBlock(string hash, long blockOffset, byte[] data)
        {
            var key = CacheKeyFunctions.FormatBlockKey(hash, blockOffset);
            blockCache.Set(key, data, MakeCacheEntryOptions(data, limits.BlockCacheExpiration));
        }

        public override void PutCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset, T record)
        {
            var key = CacheKeyFunctions.FormatRecordKey(hash, blockOffset, uncompressedOffset);
            // Wrapping the record in a one-element array lets the collection overload size it as
            // that record's CalculateSize().
            recordCache.Set(key, record, MakeCacheEntryOptions(new[] { record }, limits.RecordCacheExpiration));
        }

        public override ICollection<T> FindCachedRecordsBlock<T>(string hash, long blockOffset)
        {
            // Uses the block key format, but in recordCache, so it does not collide with raw data
            // stored by PutCachedBlock.
            var key = CacheKeyFunctions.FormatBlockKey(hash, blockOffset);
            return (ICollection<T>)recordCache.Get(key);
        }

        public override void PutCachedRecordsBlock<T>(string hash, long blockOffset, ICollection<T> records)
        {
            var key = CacheKeyFunctions.FormatBlockKey(hash, blockOffset);
            recordCache.Set(key, records, MakeCacheEntryOptions(records, limits.RecordCacheExpiration));
        }

        public override ICollection<T> FindCachedRecordsRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count)
        {
            var key = CacheKeyFunctions.FormatRecordRegionKey(hash, blockOffset, uncompressedOffset, count);
            return (ICollection<T>)recordCache.Get(key);
        }

        public override void PutCachedRecordRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count, ICollection<T> records)
        {
            var key = CacheKeyFunctions.FormatRecordRegionKey(hash, blockOffset, uncompressedOffset, count);
            recordCache.Set(key, records, MakeCacheEntryOptions(records, limits.RecordCacheExpiration));
        }
    }
}
