/*
 * Helpers that connect the protobuf index types to the writer and the parser. BlockRef turns one
 * entry of a BlockList into a standalone reference, and OfBlock starts a record parser over a
 * block's bytes. Collate gathers record references into one RecordRefs, and ToIndex fills a new
 * FastConfigIndexBuilder from committed records.
 */
using System;
using System.Collections.Generic;
using SELNEVO.FFC.Protobuf;
using Google.Protobuf;

namespace SELNEVO.FFC
{
    public static class FastConfigExtensions
    {
        /// <summary>
        /// The BlockList's Encrypted flag covers every block in the list, so each derived reference
        /// copies it; blockNumber must be a valid index into Offsets.
        /// </summary>
        public static BlockRef BlockRef(this BlockList blockList, int blockNumber)
        {
            return new BlockRef
            {
                Encrypted = blockList.Encrypted,
                Offset = blockList.Offsets[blockNumber]
            };
        }

        public static FastConfigRecordParser<T> OfBlock<T>(this MessageParser<T> parser, byte[] block) where T : IMessage<T>
        {
            return FastConfigRecordParser<T>.Parse(parser, block);
        }

        /// <summary>
        /// Block numbers and offsets are copied into two parallel lists in input order, and null
        /// references are skipped; no sorting is done despite the variable name.
        /// </summary>
        public static RecordRefs Collate(this IEnumerable<RecordRef> recordRefs)
        {
            if (recordRefs == null)
                throw new ArgumentNullException(nameof(recordRefs));

            var sortedRefs = new RecordRefs();

            foreach (var recordRef in recordRefs)
            {
                if (recordRef == null)
                    continue;
                sortedRefs.BlockNumbers.Add(recordRef.BlockNumber);
                sortedRefs.UncompressedOffsets.Add(recordRef.UncompressedOffset);
            }

            return sortedRefs;
        }

        /// <summary>
        /// Each call starts a new builder, and records whose key function returns null are left out
        /// of the index.
        /// </summary>
        public static FastConfigIndexBuilder ToIndex<T>(this IEnumerable<T> records, Func<T, string> keyFunc)
            where T : ICommittedRecord
        {
            return new FastConfigIndexBuilder().AddCommittedRecords(records, keyFunc);
        }

        public static FastConfigIndexBuilder ToIndex<T>(this IEnumerable<T> records, Func<T, IEnumerable<string>> keyFunc)
            where T : ICommittedRecord
        {
            return new FastConfigIndexBuilder().AddCommittedRecords(records, keyFunc);
        }
    }
}
