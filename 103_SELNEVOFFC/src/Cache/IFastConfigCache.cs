/*
 * Declares the lookup and store contract for cached file data: index blocks, raw blocks, single
 * records, whole record blocks and record regions are each addressed by a hash and a block offset,
 * with record methods adding an uncompressed offset and region methods also a count. Extending
 * IDisposable lets an implementation free its stores.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;

using SELNEVO.FFC.Protobuf;

namespace SELNEVO.FFC.Cache
{
    public interface IFastConfigCache : IDisposable
    {
        SummaryIndexBlock FindCachedSummaryIndexBlock(string hash, long blockOffset);
        IndexBlock FindCachedIndexBlock(string hash, long blockOffset);
        void PutCachedSummaryIndexBlock(string hash, long blockOffset, SummaryIndexBlock summaryIndexBlock);
        void PutCachedIndexBlock(string hash, long blockOffset, IndexBlock indexBlock);

        byte[] FindCachedBlock(string hash, long blockOffset);
        /// <summary>
        /// Constraining T to protobuf messages lets an implementation size records with
        /// CalculateSize, as the memory cache does.
        /// </summary>
        T FindCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset) where T : IMessage<T>;
        ICollection<T> FindCachedRecordsBlock<T>(string hash, long blockOffset) where T : IMessage<T>;
        ICollection<T> FindCachedRecordsRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count) where T : IMessage<T>;
        void PutCachedBlock(string hash, long blockOffset, byte[] data);
        void PutCachedRecord<T>(string hash, long blockOffset, int uncompressedOffset, T record) where T : IMessage<T>;
        void PutCachedRecordsBlock<T>(string hash, long blockOffset, ICollection<T> records) where T : IMessage<T>;
        void PutCachedRecordRegion<T>(string hash, long blockOffset, int uncompressedOffset, int count, ICollection<T> records) where T : IMessage<T>;
    }
}
