/*
 * Defines the cache contract for parsed summary and index blocks, raw block bytes, single records,
 * whole record blocks and record regions. Every entry is addressed by a content hash and a block
 * offset. Record entries also take the record's uncompressed offset, and regions also take a
 * record count. The generic record methods accept any protobuf message type. Create is the only
 * factory shown. It returns a NetStandardFastConfigMemoryCache that is handed the one static
 * MemoryCacheLimits instance, so every cache built this way shares that limits object.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;

namespace SELNEVO.FFC.Cache
{
    public abstract class FastConfigMemoryCache : IFastConfigCache, IDisposable
    {
        /// <summary>
        /// Static readonly, so it is built once per process and passed to every cache that Create
        /// returns.
        /// </summary>
        static readonly MemoryCacheLimits Limits = new MemoryCacheLimits();

        public abstract SELNEVO.FFC.Protobuf.SummaryIndexBlock FindCachedSummaryIndexBlock(string hash, long blockOffset);
        public abstract SELNEVO.FFC.Protobuf.IndexBlock FindCachedIndexBlock(string hash, long blockOffset);
        public abstract void PutCachedSummaryIndexBlock(string hash, long blockOffset, SELNEVO.FFC.Protobuf.SummaryIndexBlock summaryIndexBlock);
        public abstract void PutCachedIndexBlock(string hash, long blockOffset, SELNEVO.FFC.Protobuf.IndexBlock indexBlock);

        public abstract byte[] FindCachedBlock(string hash, long blockOffset);
        /// <summary>
        /// The record is located by its byte offset inside the decompressed block, not by its
        /// index.
        /// </summary>
        public abstract T FindCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset)
            where T : IMessage<T>;
        public abstract ICollection<T> FindCachedRecordsBlock<T>(string hash, long blockOffset)
            where T : IMessage<T>;
        /// <summary>
        /// A region is identified by both a start offset and a count, so two requests that start at
        /// the same offset but differ in count are separate entries.
        /// </summary>
        public abstract ICollection<T> FindCachedRecordsRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count)
            where T : IMessage<T>;

        public abstract void PutCachedBlock(string hash, long blockOffset, byte[] data);
        public abstract void PutCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset, T record)
            where T : IMessage<T>;
        public abstract void PutCachedRecordsBlock<T>(string hash, long blockOffset, ICollection<T> records)
            where T : IMessage<T>;
        public abstract void PutCachedRecordRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count, ICollection<T> records)
            where T : IMessage<T>;

        public abstract void Dispose();

        /// <summary>
        /// Callers receive the abstract type, so the concrete cache class can change without
        /// changing callers.
        /// </summary>
        public static FastConfigMemoryCache Create()
        {
            return new NetStandardFastConfigMemoryCache(Limits);
        }
    }
}
