/*
 * Walks a container file through one FastConfigBlockReader. For each block it seeks to the offset,
 * reads the raw block, and either only measures it or parses it into protobuf messages that are
 * handed to a consumer. Decrypt must be called once before any encrypted block is read. It fills
 * the encryption and cryptoPool fields, which every read path then shares. Each public Read method
 * checks its arguments and delegates to DoReadBloomFilter, DoReadIndex, DoReadBlocks or
 * DoReadRecordBlocks. The matching Statistics variants pass a null consumer and only count.
 * Dispose releases the reader and, if Decrypt ran, the pool and the AES object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Google.Protobuf;
using System.Collections;
using SELNEVO.FFC.Protobuf;

namespace SELNEVO.FFC.Diagnostics
{
    public class FastConfigDiagnosticReader : IDisposable, IDecryptable
    {
        /// <summary>
        /// Every read moves this reader's position, which is why each block read is preceded by its
        /// own Seek.
        /// </summary>
        private readonly FastConfigBlockReader reader;
        /// <summary>
        /// Stays null until Decrypt runs. The read paths test it to refuse encrypted data.
        /// </summary>
        private AesManaged encryption;
        /// <summary>
        /// Supplies one decryptor per block unpack. Each is acquired just before UnpackBlock and
        /// released in a finally block.
        /// </summary>
        private CryptoTransformPool cryptoPool;

        public FastConfigDiagnosticReader(Stream stream)
        {
            this.reader = new FastConfigBlockReader(stream);
        }

        public bool HasEncryption { get { return reader.HasEncryption; } }
        public string EncryptionKeyId { get { return reader.EncryptionKeyId; } }
        public long ContentLength { get { return reader.ContentLength; } }
        public int LayoutLength { get { return reader.Layout.Length; } }
        public Options Options { get { return reader.Options; } }

        /// <summary>
        /// The key goes to the reader, which returns the AES object that the decryptor pool is
        /// built on. A second call throws instead of replacing the pool.
        /// </summary>
        public void Decrypt(byte[] key)
        {
            if (encryption != null)
            {
                throw new InvalidOperationException("Decrypt already called");
            }

            encryption = reader.InitDecryption(key);
            cryptoPool = CryptoTransformPool.Decryptors(encryption);
        }

        #region Layout

        public ByteString Layout { get { return reader.Layout; } }

        #endregion

        #region Bloom Filters

        public CompressionScheme CompressionScheme { get { return reader.CompressionScheme; } }

        /// <summary>
        /// Feeds the parsed filter to a consumer and also returns its statistics. Both arguments
        /// are required.
        /// </summary>
        public BloomFilterStatistics ReadBloomFilter(BlockRef blockRef, IBloomFilterConsumer consumer)
        {
            if (blockRef == null)
            {
                throw new ArgumentNullException("blockRef");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }

            return DoReadBloomFilter(blockRef, consumer);
        }

        public BloomFilterStatistics ReadBloomFilterStatistics(BlockRef blockRef)
        {
            if (blockRef == null)
            {
                throw new ArgumentNullException("blockRef");
            }

            return DoReadBloomFilter(blockRef, null);
        }

        /// <summary>
        /// The filter block is parsed straight from ReadBlock without UnpackBlock, so it is neither
        /// decompressed nor decrypted. That is why the statistics report Encrypted false and equal
        /// compressed and uncompressed sizes.
        /// </summary>
        BloomFilterStatistics DoReadBloomFilter(BlockRef blockRef, IBloomFilterConsumer consumer)
        {
            reader.Seek(blockRef.Offset);
            var block = reader.ReadBlock();
            var bloomFilter = BloomFilter.Parser.ParseFrom(block);
            // BitArray takes every bit of every byte, so M is eight times the filter's byte
            // length.
            var bitSet = new BitArray(bloomFilter.Bytes.ToByteArray());
            var mSet = 0;
            // Counts the set bits one by one, giving mSet.
            foreach (var bit in bitSet)
            {
                if ((bool)bit)
                {
                    ++mSet;
                }
            }
            // For example, 3000 set bits out of 8192 gives about 0.366. An empty filter gives NaN.
            var mSetFraction = (double)mSet / bitSet.Length;
            // Raising the set fraction to the power K estimates the chance that all K probed bits
            // are set for an absent key. With 0.366 and K = 3 that is about 0.049.
            var kSetFraction = Math.Pow(mSetFraction, bloomFilter.K);

            return new BloomFilterStatistics
            {
                K = bloomFilter.K,
                M = bitSet.Count,
                MSetFraction = mSetFraction,
                KSetFraction = kSetFraction,
                Block = new BlockStatistics
                {
                    Blocks = 1,
                    Encrypted = false,
                    Offset = blockRef.Offset,
                    SizeUncompressed = block.Length,
                    SizeCompressed = block.Length,
                    Records = 0
                }
            };
        }

        #endregion

        #region Index

        /// <summary>
        /// Reads the summary index block and every index block it lists, passing each parsed block
        /// to the consumer. The bloom filter reference is optional.
        /// </summary>
        public IndexStatistics ReadIndex(BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef, IIndexConsumer consumer)
        {
            if (summaryIndexBlockRef == null)
            {
                throw new ArgumentNullException("summaryIndexBlockRef");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }

            return DoReadIndex(summaryIndexBlockRef, bloomFilterBlockRef, consumer);
        }

        public IndexStatistics ReadIndexStatistics(BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef = null)
        {
            if (summaryIndexBlockRef == null)
            {
                throw new ArgumentNullException("summaryIndexBlockRef");
            }

            return DoReadIndex(summaryIndexBlockRef, bloomFilterBlockRef, null);
        }

        /// <summary>
        /// The work runs in a fixed order: the optional bloom filter first, then StartIndexBlocks,
        /// the summary block, each listed index block, and finally EndIndexBlocks. The encryption
        /// flag of the summary reference is applied to all of these index blocks.
        /// </summary>
        IndexStatistics DoReadIndex(BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef, IIndexConsumer consumer)
        {
            var encrypted = summaryIndexBlockRef.Encrypted;
            // The check runs before any seek or read, so no data is consumed when the key is
            // missing.
            if (encrypted && encryption == null)
            {
                throw new UnauthorizedAccessException("Decrypt call required before reading this data");
            }

            var keysTotal = 0;
            // This runs before StartIndexBlocks, so the filter is read outside the start/end
            // bracket.
            var bloomFilterStats = bloomFilterBlockRef != null ? DoReadBloomFilter(bloomFilterBlockRef, consumer) : null;
            if (consumer != null)
            {
                consumer.StartIndexBlocks();
            }

            reader.Seek(summaryIndexBlockRef.Offset);
            var compressedBlock = reader.ReadBlock();
            // A decryptor is taken from the pool only for encrypted data. Otherwise UnpackBlock
            // gets null and only decompresses.
            var transform = encrypted ? cryptoPool.AcquireCryptoTransform() : null;
            bool success = false;
            byte[] block;
            try
            {
                block = BlockUtils.UnpackBlock(compressedBlock, reader.CompressionScheme, transform);
                success = true;
            }
            finally
            {
                // The success flag tells the pool whether the transform completed normally. The
                // null-conditional call skips the release when Decrypt was never called, which is
                // possible only for unencrypted data.
                cryptoPool?.ReleaseCryptoTransform(transform, success);
            }

            var summaryIndexBlock = SummaryIndexBlock.Parser.ParseFrom(block);
            if (consumer != null)
            {
                // The summary block is reported under its own offset before any of the index
                // blocks it lists.
                consumer.ConsumeParsedIndexBlock(summaryIndexBlockRef.Offset, summaryIndexBlock);
            }

            // For the summary block, Records means the number of keys the summary holds.
            var summaryIndexStats = new BlockStatistics
            {
                Offset = summaryIndexBlockRef.Offset,
                Encrypted = encrypted,
                Blocks = 1,
                SizeCompressed = compressedBlock.Length,
                SizeUncompressed = block.Length,
                Records = summaryIndexBlock.Keys.Count
            };

            // This expects the summary to list at least one index block. Offsets[0] becomes the
            // reported offset, and the sizes are filled in after the loop.
            var indexBlocksStats = new BlockStatistics
            {
                Offset = summaryIndexBlock.IndexBlockList.Offsets[0],
                Encrypted = encrypted,
                Blocks = summaryIndexBlock.IndexBlockList.Offsets.Count
            };
            var indexSizeCompressed = 0;
            var indexSizeUncompressed = 0;
            var indexRecordTotal = 0;
            // Index blocks are visited in the order the summary lists them, and each is seeked,
            // unpacked, parsed and reported in turn.
            foreach (var blockOffset in summaryIndexBlock.IndexBlockList.Offsets)
            {
                reader.Seek(blockOffset);
                compressedBlock = reader.ReadBlock();
                // Resetting success for every block keeps a true value from the previous block
                // from reaching this block's release.
                success = false;
                transform = encrypted ? cryptoPool.AcquireCryptoTransform() : null;
                try
                {
                    block = BlockUtils.UnpackBlock(compressedBlock, reader.CompressionScheme, transform);
                    success = true;
                }
                finally
                {
                    cryptoPool?.ReleaseCryptoTransform(transform, success);
                }

                var parsedBlock = IndexBlock.Parser.ParseFrom(block);
                if (consumer != null)
                {
                    consumer.ConsumeParsedIndexBlock(blockOffset, parsedBlock);
                }
                indexSizeCompressed += compressedBlock.Length;
                indexSizeUncompressed += block.Length;
                // Keys counts only the index blocks' keys. The summary's keys are reported
                // separately as SummaryBlock.Records.
                keysTotal += parsedBlock.Keys.Count;
                // Each record ref contributes one record per uncompressed offset it lists. For
                // example, refs holding 3 and 5 offsets add 8.
                indexRecordTotal += parsedBlock.RecordRefs.Sum(rr => rr.UncompressedOffsets.Count);
            }

            if (consumer != null)
            {
                consumer.EndIndexBlocks();
            }

            // The totals are known only after the loop, so they are assigned here rather than in
            // the initializer above.
            indexBlocksStats.SizeCompressed = indexSizeCompressed;
            indexBlocksStats.SizeUncompressed = indexSizeUncompressed;
            indexBlocksStats.Records = indexRecordTotal;

            return new IndexStatistics
            {
                BloomFilter = bloomFilterStats,
                SummaryBlock = summaryIndexStats,
                IndexBlocks = indexBlocksStats,
                Keys = keysTotal
            };
        }


        #endregion

        #region Blocks

        public BlockStatistics ReadBlock<T>(BlockRef blockRef, MessageParser<T> parser, IBlockConsumer<T> consumer)
            where T : IMessage<T>
        {
            if (blockRef == null)
            {
                throw new ArgumentNullException("blockRef");
            }
            if (parser == null)
            {
                throw new ArgumentNullException("parser");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }

            // The consumer gets the whole decompressed block parsed as a single message of type T.
            return DoReadBlocks(new List<long> { blockRef.Offset }, blockRef.Encrypted, (blockOffset, block) => consumer.ConsumeParsedBlock(blockOffset, parser.ParseFrom(block)));
        }

        public BlockStatistics ReadBlockStatistics(BlockRef blockRef)
        {
            if (blockRef == null)
            {
                throw new ArgumentNullException("blockRef");
            }

            return DoReadBlocks(new List<long> { blockRef.Offset }, blockRef.Encrypted, null);
        }

        public BlockStatistics ReadBlockList<T>(BlockList blockList, MessageParser<T> parser, IBlockConsumer<T> consumer)
            where T : IMessage<T>
        {
            if (blockList == null)
            {
                throw new ArgumentNullException("blockList");
            }
            if (parser == null)
            {
                throw new ArgumentNullException("parser");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }

            return DoReadBlocks(blockList.Offsets, blockList.Encrypted, (blockOffset, block) => consumer.ConsumeParsedBlock(blockOffset, parser.ParseFrom(block)));
        }

        public BlockStatistics ReadBlockListStatistics(BlockList blockList)
        {
            if (blockList == null)
            {
                throw new ArgumentNullException("blockList");
            }

            return DoReadBlocks(blockList.Offsets, blockList.Encrypted, null);
        }

        /// <summary>
        /// Handles raw blocks, which are not split into records, so records stays 0 and Records is
        /// always 0 in the result.
        /// </summary>
        BlockStatistics DoReadBlocks(IEnumerable<long> blockOffsets, bool encrypted, Action<long, byte[]> consumer)
        {
            if (encrypted && encryption == null)
            {
                throw new UnauthorizedAccessException("Decrypt call required before reading this data");
            }

            var encryptedBlocks = encrypted;
            var blocks = 0;
            var sizeCompressed = 0;
            var sizeUncompressed = 0;
            var records = 0;
            // -1 marks "no block seen yet". An empty offset list returns Offset -1 with every
            // count at zero.
            long firstBlockOffset = -1;

            foreach (var blockOffset in blockOffsets)
            {
                if (firstBlockOffset == -1)
                {
                    firstBlockOffset = blockOffset;
                }
                reader.Seek(blockOffset);
                var compressedBlock = reader.ReadBlock();
                var transform = encrypted ? cryptoPool.AcquireCryptoTransform() : null;
                bool success = false;
                byte[] block;
                try
                {
                    block = BlockUtils.UnpackBlock(compressedBlock, reader.CompressionScheme, transform);
                    success = true;
                }
                finally
                {
                    cryptoPool?.ReleaseCryptoTransform(transform, success);
                }

                if (consumer != null)
                {
                    // The consumer runs after the decryptor has been released and receives the
                    // decompressed bytes.
                    consumer.Invoke(blockOffset, block);
                }
                sizeCompressed += compressedBlock.Length;
                sizeUncompressed += block.Length;
                blocks++;
            }

            return new BlockStatistics
            {
                Offset = firstBlockOffset,
                Encrypted = encryptedBlocks,
                Blocks = blocks,
                SizeCompressed = sizeCompressed,
                SizeUncompressed = sizeUncompressed,
                Records = records
            };
        }

        #endregion

        #region Records

        /// <summary>
        /// Each record in the block is parsed separately and passed to the consumer between
        /// StartBlock and EndBlock.
        /// </summary>
        public BlockStatistics ReadRecordsBlock<T>(BlockRef blockRef, MessageParser<T> parser, IRecordsConsumer<T> consumer)
            where T : IMessage<T>
        {
            if (blockRef == null)
            {
                throw new ArgumentNullException("blockRef");
            }
            if (parser == null)
            {
                throw new ArgumentNullException("parser");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }

            // The adapter turns the parser and consumer into the Func shape that
            // DoReadRecordBlocks calls, and it returns the parsed count.
            var adapter = new RecordsConsumerAdapter<T>(parser, consumer);
            return DoReadRecordBlocks(new List<long> { blockRef.Offset }, blockRef.Encrypted, adapter.ConsumeRecordsBlock);
        }

        public BlockStatistics ReadRecordsBlockStatistics(BlockRef blockRef)
        {
            if (blockRef == null)
            {
                throw new ArgumentNullException("blockRef");
            }

            return DoReadRecordBlocks(new List<long> { blockRef.Offset }, blockRef.Encrypted, null);
        }

        public BlockStatistics ReadRecordsBlockList<T>(BlockList blockList, MessageParser<T> parser, IRecordsConsumer<T> consumer)
            where T : IMessage<T>
        {
            if (blockList == null)
            {
                throw new ArgumentNullException("blockList");
            }
            if (parser == null)
            {
                throw new ArgumentNullException("parser");
            }
            if (consumer == null)
            {
                throw new ArgumentNullException("consumer");
            }


            var adapter = new RecordsConsumerAdapter<T>(parser, consumer);
            return DoReadRecordBlocks(blockList.Offsets, blockList.Encrypted, adapter.ConsumeRecordsBlock);
        }

        public BlockStatistics ReadRecordsBlockListStatistics(BlockList blockList)
        {
            if (blockList == null)
            {
                throw new ArgumentNullException("blockList");
            }

            return DoReadRecordBlocks(blockList.Offsets, blockList.Encrypted, null);
        }

        /// <summary>
        /// The consumer, when present, parses the block itself and returns how many records it
        /// found. That number is added to Records.
        /// </summary>
        BlockStatistics DoReadRecordBlocks(IEnumerable<long> blockOffsets, bool encrypted, Func<long, byte[], int> consumer)
        {
            if (encrypted && encryption == null)
            {
                throw new UnauthorizedAccessException("Decrypt call required before reading this data");
            }

            var encryptedBlocks = encrypted;
            var blocks = 0;
            var sizeCompressed = 0;
            var sizeUncompressed = 0;
            var records = 0;
            long firstBlockOffset = -1;

            foreach (var blockOffset in blockOffsets)
            {
                if (firstBlockOffset == -1)
                {
                    firstBlockOffset = blockOffset;
                }
                reader.Seek(blockOffset);
                var compressedBlock = reader.ReadBlock();
                var transform = encrypted ? cryptoPool.AcquireCryptoTransform() : null;
                bool success = false;
                byte[] block;
                try
                {
                    block = BlockUtils.UnpackBlock(compressedBlock, reader.CompressionScheme, transform);
                    success = true;
                }
                finally
                {
                    cryptoPool?.ReleaseCryptoTransform(transform, success);
                }

                sizeCompressed += compressedBlock.Length;
                sizeUncompressed += block.Length;

                if (consumer == null)
                {
                    // Without a consumer, records are counted without parsing by hopping from one
                    // length prefix to the next.
                    var offset = 0;
                    while (offset < block.Length)
                    {
                        // This reads the length prefix at offset and moves offset past it. The
                        // next line then skips the payload. For example, a 10-byte block with
                        // prefixes of 3 and 5 moves 0→1→4→5→10 and counts 2 records.
                        var length = BlockUtils.ReadProtobufLength(block, ref offset);
                        offset += length;
                        ++records;
                    }
                }
                else
                {
                    records += consumer(blockOffset, block);
                }

                blocks++;
            }

            return new BlockStatistics
            {
                Offset = firstBlockOffset,
                Encrypted = encryptedBlocks,
                Blocks = blocks,
                SizeCompressed = sizeCompressed,
                SizeUncompressed = sizeUncompressed,
                Records = records
            };
        }

        /// <summary>
        /// Lets a typed IRecordsConsumer be driven through the untyped Func&lt;long, byte[],
        /// int&gt; that DoReadRecordBlocks accepts.
        /// </summary>
        sealed class RecordsConsumerAdapter<T>
            where T : IMessage<T>
        {
            private readonly MessageParser<T> parser;
            private readonly IRecordsConsumer<T> consumer;

            public RecordsConsumerAdapter(MessageParser<T> parser, IRecordsConsumer<T> consumer)
            {
                this.parser = parser;
                this.consumer = consumer;
            }

            /// <summary>
            /// Brackets the block with StartBlock and EndBlock, pulls records from
            /// FastConfigRecordParser until it returns null, and returns the count so the caller
            /// can total Records.
            /// </summary>
            public int ConsumeRecordsBlock(long blockOffset, byte[] uncompressedBlock)
            {
                consumer.StartBlock(blockOffset);
                int parsedCount = 0;
                var recordParser = FastConfigRecordParser<T>.Parse(parser, uncompressedBlock);
                do
                {
                    // Each record comes with its byte offset within the decompressed block, which
                    // is passed on to the consumer.
                    var record = recordParser.ReadRecord(out var uncompressedOffset);
                    // A null record marks the end of the block.
                    if (record == null)
                    {
                        break;
                    }

                    consumer.ConsumeParsedRecord(uncompressedOffset, record);
                    parsedCount++;
                } while (true);
                consumer.EndBlock();

                return parsedCount;
            }
        }

        #endregion

        /// <summary>
        /// The pool and the AES object exist only if Decrypt was called, hence the null-conditional
        /// calls.
        /// </summary>
        public void Dispose()
        {
            reader.Dispose();
            cryptoPool?.Dispose();
            encryption?.Dispose();
        }
    }
}
