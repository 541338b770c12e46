/*
 * Collects key-to-record references in memory and writes them as a two-level index. Keys are held
 * in ordinal sorted order, and each key accumulates every reference added for it as two parallel
 * lists in order of addition. WriteIndexTo splits the sorted keys into segment blocks and then
 * writes a summary block holding the first key of each segment together with the segments' block
 * list. WriteBloomFilterTo writes a filter over the same distinct keys. Clear empties the builder
 * for reuse.
 */
using System;
using SELNEVO.FFC.Protobuf;
using System.Collections.Generic;

namespace SELNEVO.FFC
{
    public sealed class FastConfigIndexBuilder
    {
        public const int DefaultIndexSegments = 16;

        /// <summary>
        /// Ordinal comparison sorts by UTF-16 code unit regardless of culture, so the written key
        /// order is the same on every machine.
        /// </summary>
        readonly SortedDictionary<string, RecordRefs> index = new SortedDictionary<string, RecordRefs>(StringComparer.Ordinal);

        public FastConfigIndexBuilder Add(string key, RecordRef recordRef)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (recordRef == null)
                throw new ArgumentNullException(nameof(recordRef));

            if (!index.TryGetValue(key, out var recordRefs))
                index[key] = recordRefs = new RecordRefs();

            recordRefs.BlockNumbers.Add(recordRef.BlockNumber);
            recordRefs.UncompressedOffsets.Add(recordRef.UncompressedOffset);

            return this;
        }

        public FastConfigIndexBuilder AddRange(IEnumerable<KeyValuePair<string, RecordRef>> pairs)
        {
            foreach(var pair in pairs)
                Add(pair.Key, pair.Value);
            return this;
        }

        public FastConfigIndexBuilder AddCommittedRecords<T>(IEnumerable<T> records, Func<T, string> keyFunc)
            where T : ICommittedRecord
        {
            foreach(var record in records)
            {
                var key = keyFunc(record);
                if (key != null)
                    Add(key, record.RecordRef);
            }
            return this;
        }

        public FastConfigIndexBuilder AddCommittedRecords<T>(IEnumerable<T> records, Func<T, IEnumerable<string>> keyFunc)
            where T : ICommittedRecord
        {
            foreach(var record in records)
            {
                // One record may be indexed under several keys, and each non-null key gets an
                // entry pointing at the same record.
                foreach(string key in keyFunc(record))
                {
                    if (key != null)
                        Add(key, record.RecordRef);
                }
            }
            return this;
        }

        public bool IsEmpty => index.Count == 0;
        
        public BlockRef WriteBloomFilterTo(FastConfigWriter writer)
        {
            // The filter is sized by the number of distinct keys and written as a raw block, so it
            // is neither compressed nor encrypted.
            var bloomFilter = new FastConfigBloomFilter(index.Count);
            bloomFilter.AddRange(index.Keys);
            return writer.WriteRawBlock(bloomFilter.ToSerialized());
        }

        public BlockRef WriteIndexTo(FastConfigWriter writer, int indexSegments = DefaultIndexSegments)
        {
            if (writer == null)
                throw new ArgumentNullException(nameof(writer));

            if (indexSegments < 1)
                indexSegments = 1;

            var summaryIndex = new SummaryIndexBlock();

            int count = index.Count;

            // With no keys, the summary gets no keys and an empty block list, and no segment
            // blocks are written.
            if (count > 0)
            {
                // Clamping keeps itemsPerSegment at least 1: with 3 keys and 16 requested
                // segments, 3 segments of one key each are written.
                if (indexSegments > count)
                    indexSegments = count;

                // Integer division floors, so the last segment takes the remainder: 10 keys in 4
                // segments gives segments of 2, 2, 2 and 4 keys.
                int itemsPerSegment = count / indexSegments;

                var blockListCommitter = writer.StartBlockList();

                IndexBlock currentSegment = null;

                List<IndexBlock> writtenSegments = new List<IndexBlock>();
                int currentSectorCount = 0;

                foreach (var entry in index)
                {
                    if (currentSegment == null)
                    {
                        writtenSegments.Add(currentSegment = new IndexBlock());
                        currentSectorCount = itemsPerSegment;
                        // Summary key i is the first key of segment block i, in the same order as
                        // the offsets in the committed block list.
                        summaryIndex.Keys.Add(entry.Key);
                    }

                    currentSegment.Keys.Add(entry.Key);
                    currentSegment.RecordRefs.Add(entry.Value);

                    // The guard stops the counter at zero, so once the final segment is open it
                    // keeps taking keys.
                    if (currentSectorCount > 0)
                        currentSectorCount -= 1;

                    // The segment-count check keeps the last segment open until the loop ends;
                    // that segment is written after the loop.
                    if (currentSectorCount == 0 && writtenSegments.Count < indexSegments)
                    {
                        blockListCommitter.WriteBlock(currentSegment);
                        currentSegment = null;
                    }
                }

                if (currentSegment != null)
                    blockListCommitter.WriteBlock(currentSegment);

                summaryIndex.IndexBlockList = blockListCommitter.Commit();
            }
            else
                summaryIndex.IndexBlockList = new BlockList();

            return writer.WriteBlock(summaryIndex);
        }

        public void Clear() => index.Clear();
    }
}
