/*
 * Reads protobuf records out of a block-structured stream and memoizes every stage in a shared
 * IFastConfigCache, keyed by a short prefix of the stream hash plus the block offset. A block is
 * fetched as raw bytes while holding a lock on the reader, unpacked with a decryptor taken from a
 * pool, and then parsed into records at uncompressed offsets. Keyed lookups take the path key →
 * optional bloom filter → summary index block → index block → RecordRefs → data records. Decrypt
 * must run once before any encrypted block is unpacked. Dispose releases the pool, the AES object
 * and the reader, but the cache is left alone.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;
using SELNEVO.FFC.Protobuf;
using Google.Protobuf;
using Google.Protobuf.Collections;
using SELNEVO.FFC.Cache;

namespace SELNEVO.FFC
{
    /// <summary>
    /// One instance can serve concurrent callers: the block reader's position is shared state that
    /// is guarded by locking on the reader, and parallel unpacking takes a separate decryptor from
    /// the pool for each block.
    /// </summary>
    public sealed class FastConfigDataReader: IDisposable, IDecryptable
    {
        #region Private variables

        /// <summary>
        /// Number of leading hash characters kept as a short hash; it identifies the file
        /// and is used for looking up cache entries.
        /// </summary>
        const int ShortHashChars = 12;

        /// <summary>
        /// The reader owns a single stream position. Each Seek and ReadBlock pair must run under
        /// lock(reader), or a concurrent caller could move the position between the two calls.
        /// </summary>
        private readonly FastConfigBlockReader reader;
        /// <summary>
        /// The cache is not owned by this object, so Dispose never disposes it. Every entry written
        /// here is namespaced by shortHash and then by block offset, plus the record offset or
        /// count where those apply.
        /// </summary>
        private readonly IFastConfigCache cache;
        /// <summary>
        /// Prefix of reader.Hash, taken once in the constructor; it is the first part of every
        /// cache key this class builds.
        /// </summary>
        private readonly string shortHash;

        /// <summary>
        /// Bloom filters are memoized here per instance, keyed only by block offset. They are never
        /// placed in the shared cache, so they live exactly as long as this reader.
        /// </summary>
        private readonly ConcurrentDictionary<long, FastConfigBloomFilter> bloomFilterCache =
            new ConcurrentDictionary<long, FastConfigBloomFilter>();

        /// <summary>
        /// Stays null until Decrypt runs. It hands out one decryptor per unpack so that parallel
        /// decoding in GetBlocks never shares a transform.
        /// </summary>
        private CryptoTransformPool cryptoPool;
        /// <summary>
        /// A non-null value means Decrypt has already been called. Decrypt uses it to reject a
        /// second call, and UnpackBlock uses it to refuse encrypted blocks before decryption has
        /// been set up.
        /// </summary>
        private AesManaged encryption;

        /// <summary>
        /// Set on the first Dispose call; most public methods check it and throw
        /// ObjectDisposedException.
        /// </summary>
        private bool disposed;

        #endregion


        #region Public interface

        /// <summary>
        /// The cache is assigned before the try, so it is stored even if building the block reader
        /// fails. If the FastConfigBlockReader constructor throws, or Substring throws because the
        /// hash has fewer than 12 characters, the finally block runs Dispose before the exception
        /// propagates.
        /// </summary>
        public FastConfigDataReader(Stream stream, IFastConfigCache cache)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (cache == null)
                throw new ArgumentNullException(nameof(cache));

            this.cache = cache; // Keep the cache around even after disposal

            // The flag is set only after the last fallible step, so the finally block can tell a
            // completed constructor from a failed one without catching the exception.
            var success = false;
            try {
                reader = new FastConfigBlockReader(stream);
                shortHash = reader.Hash.Substring(0, ShortHashChars);

                success = true;
            }
            finally {
                // If the constructor can't complete successfully cleanup the possibly opened pipes.
                if (!success)
                    Dispose();
            }
        }


        /// <summary>
        /// Idempotent. Members are released in reverse order of creation, and the null-conditional
        /// calls cover a failed constructor (reader may be null) and an instance where Decrypt was
        /// never called (pool and AES are null).
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;

            cryptoPool?.Dispose();
            encryption?.Dispose();
            reader?.Dispose();
        }

        #endregion


        #region Public properties

        // Convenience properties forwarding to the reader

        public ByteString Layout => reader.Layout;

        public string Hash => reader.Hash;

        public string Type => reader.Type;

        public string Identity => reader.Identity;

        public List<IdentityRef> IdentityRefs => reader.IdentityRefs;

        public Boolean HasEncryption => reader.HasEncryption;

        public string EncryptionKeyId => reader.EncryptionKeyId;

        #endregion

        /// <summary>
        /// One-shot. The key goes to reader.InitDecryption, and the returned AES object seeds the
        /// decryptor pool. A second call throws even when it passes the same key, because
        /// encryption is already non-null.
        /// </summary>
        public void Decrypt(byte[] key)
        {
            if (encryption != null)
                throw new InvalidOperationException("Decrypt already called");

            // The AES object is assigned before the pool is built. If
            // CryptoTransformPool.Decryptors throws, encryption stays set and cryptoPool stays
            // null.
            encryption = reader.InitDecryption(key);
            cryptoPool = CryptoTransformPool.Decryptors(encryption);
        }

        #region GetBlock

        /// <summary>
        /// The encryption flag travels with the BlockRef, so plaintext and encrypted blocks can be
        /// mixed within one stream.
        /// </summary>
        public byte[] GetBlock(BlockRef blockRef)
        {
            if (blockRef == null)
                throw new ArgumentNullException(nameof(blockRef));

            return GetBlock(blockRef.Offset, blockRef.Encrypted);
        }

        /// <summary>
        /// Returns the block contents in the same order as blockList.Offsets; see the private
        /// overload for how the work is split between IO and decoding.
        /// </summary>
        public IEnumerable<byte[]> GetBlocks(BlockList blockList)
        {
            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            return GetBlocks(blockList.Offsets, blockList.Encrypted);
        }

        /// <summary>
        /// Turns stored bytes into plain bytes using the reader's compression scheme and, for
        /// encrypted blocks only, a pooled decryptor. Plaintext blocks pass a null decryptor to
        /// BlockUtils.UnpackBlock.
        /// </summary>
        private byte[] UnpackBlock(byte[] rawBlock, bool encrypted)
        {
            // This check must run before acquiring a transform: without Decrypt, cryptoPool is
            // null and the acquire call would throw a NullReferenceException instead of this
            // clearer error.
            if (encrypted && encryption == null)
                throw new UnauthorizedAccessException("Decrypt call required before reading this data");

            var success = false;

            // Per-block encryption (optional, at least one level of encryption is mandatory)
            var utilizedBlockDecryptor = encrypted ? cryptoPool.AcquireCryptoTransform() : null;

            // The success flag only becomes true once unpacking returns normally. An exception
            // inside BlockUtils.UnpackBlock therefore reaches the finally block with success still
            // false.
            try {
                var unpackedBlock = BlockUtils.UnpackBlock(rawBlock, reader.CompressionScheme, utilizedBlockDecryptor);

                success = true;

                return unpackedBlock;
            }
            finally {
                // The transform goes back to the pool on both success and failure, together with
                // the outcome. For plaintext blocks the released value is null, and cryptoPool may
                // itself be null if Decrypt was never called.
                cryptoPool?.ReleaseCryptoTransform(utilizedBlockDecryptor, success);
            }
        }

        /// <summary>
        /// Foreach element of the supplied blocks, resolves it from cache, or, if it's not
        /// there, fetches it from the IO; fetched blocks are then unpacked in parallel.
        /// </summary>
        /// <param name="blockOffsets">Offsets of blocks to resolve</param>
        /// <param name="encrypted">Is the block encrypted?</param>
        /// <returns></returns>
        private IEnumerable<byte[]> GetBlocks(IEnumerable<long> blockOffsets, bool encrypted)
        {
            // The offsets are resolved in two phases. The Select and ToList below run as soon as
            // GetBlocks is called, and they do all cache probes and disk reads sequentially under
            // the reader lock. Only the decoding runs in parallel, and only when the caller
            // enumerates the result. Duplicate offsets are fetched and decoded once per
            // occurrence.
            return blockOffsets.Select(blockOffset => {
                    // First try reading from the cache
                    var maybeDataBlockFromCache = cache.FindCachedBlock(shortHash, blockOffset);
                    // The third tuple item marks bytes that are already unpacked, so the parallel
                    // phase returns them untouched instead of decoding them twice.
                    if (maybeDataBlockFromCache != null)
                        // If the cache had the data block, return it and indicate that it's already unpacked
                        return Tuple.Create(blockOffset, maybeDataBlockFromCache, true);

                    // Else read the raw block
                    lock (reader) {
                        // The seek and the read must stay inside one lock; GetRawBlock relies on
                        // the same lock so the two paths never interleave.
                        reader.Seek(blockOffset);
                        return Tuple.Create(blockOffset, reader.ReadBlock(), false);
                    }
                })
                .ToList()
                .AsParallel() // Decode the fetched bytes in parallel below
                .AsOrdered() // Thread pool will decode each record, and we need to keep them in the same order
                .Select(fetch => {
                    // Cached result? Return it unpacked as-is
                    if (fetch.Item3)
                        return fetch.Item2;

                    // Else decode the fetched value (using a separated compression/decryption object from the thread pool), then...
                    var unpackedBlock = UnpackBlock(fetch.Item2, encrypted);

                    // ... cache it.
                    cache.PutCachedBlock(shortHash, fetch.Item1, unpackedBlock);

                    // Because of AsOrdered, the output keeps the input order even though blocks
                    // decode on different threads. The GetRecords overloads and GetIndexBlocks zip
                    // or step this output against their own offset lists and depend on that
                    // ordering.
                    return unpackedBlock;
                });
        }

        /// <summary>
        /// Single-block version of the fetch, unpack and cache sequence. It does not check disposed
        /// itself; every public caller that does check it does so before reaching this method.
        /// </summary>
        private byte[] GetBlock(long blockOffset, bool encrypted)
        {
            // Check if unpacked block is already in cache
            var maybeDataBlockFromCache = cache.FindCachedBlock(shortHash, blockOffset);
            if (maybeDataBlockFromCache != null)
                return maybeDataBlockFromCache;

            // Not in cache: fetch the raw bytes...
            var readBlock = GetRawBlock(blockOffset);

            // ...and unpack raw bytes
            var unpackedBlock = UnpackBlock(readBlock, encrypted);

            // Cache the unpacked block if we read it anew
            cache.PutCachedBlock(shortHash, blockOffset, unpackedBlock);

            return unpackedBlock;
        }

        /// <summary>
        /// Returns the stored bytes without decompression or decryption. GetBloomFilter parses its
        /// block straight from these bytes.
        /// </summary>
        private byte[] GetRawBlock(long blockOffset)
        {
            lock (reader) {
                reader.Seek(blockOffset);
                return reader.ReadBlock();
            }
        }

        #endregion


        #region ScrollRecords
        /// <summary>
        /// Only scrollRegion is checked here; the remaining validation happens in the overload this
        /// forwards to.
        /// </summary>
        public IEnumerable<T> ScrollRecords<T>(MessageParser<T> parser, BlockList blockList,
            ScrollRegion scrollRegion) where T : IMessage<T>
        {
            if (scrollRegion == null)
                throw new ArgumentNullException(nameof(scrollRegion));
            return this.ScrollRecords(parser, blockList, scrollRegion.RecordRef, scrollRegion.RecordCount);
        }

        /// <summary>
        /// A count of 0 returns an empty array before startRecordRef is checked, so a null start
        /// reference is accepted in that case. The whole scrolled region is cached under (initial
        /// block offset, start offset, count), so scrolling the same start with a different count
        /// produces a separate cache entry.
        /// </summary>
        public IEnumerable<T> ScrollRecords<T>(MessageParser<T> parser, BlockList blockList,
            RecordRef startRecordRef, int count) where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            if (count == 0)
                return new T[] { };

            if (startRecordRef == null)
                throw new ArgumentNullException(nameof(startRecordRef));
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));

            // This local is advanced as the scroll crosses block boundaries. Running past the last
            // entry of Offsets makes the indexer throw.
            var firstBlockNumber = startRecordRef.BlockNumber;
            var encrypted = blockList.Encrypted;

            var initialBlockOffset = blockList.Offsets[firstBlockNumber];

            // Try loading the whole "scroll from point X" memoized
            var maybeCached = cache.FindCachedRecordsRegion<T>(shortHash,
                initialBlockOffset, startRecordRef.UncompressedOffset, count);
            if (maybeCached != null)
                return maybeCached;

            var initialBlock = GetBlock(initialBlockOffset, encrypted);
            // Only the first block is entered at UncompressedOffset. Every later block is read
            // from its beginning.
            var recordEnum = FastConfigExtensions.OfBlock(parser, initialBlock)
                .Seek(startRecordRef.UncompressedOffset);

            var scrolledRecords = new List<T>(count);
            for (var i = 0; i < count; i++) {
                T nextRecord;
                // The loop repeats until a record appears, so empty blocks are skipped. For
                // example, if the scroll starts in block 2 with count 5 and block 2 yields 3
                // records after the start offset, block 3 supplies the remaining 2 records from
                // its start.
                while ((nextRecord = recordEnum.ReadRecord()) == null) {
                    // There's no next record in this block, scroll to the next block
                    var blockOffset = blockList.Offsets[++firstBlockNumber];
                    recordEnum = FastConfigExtensions.OfBlock(parser, GetBlock(blockOffset, encrypted));
                }

                scrolledRecords.Add(nextRecord);
            }

            // Cache the entry
            cache.PutCachedRecordRegion(shortHash, initialBlockOffset, startRecordRef.UncompressedOffset, count,
                scrolledRecords);

            return scrolledRecords;
        }
        #endregion

        #region ScrollRecords

        /// <summary>
        /// Runs through the decompressed blocks in turn.
        /// </summary>
        /// <param name="blockList">Block list record containing all the pertinent block offsets</param>
        /// <param name="parser"></param>
        /// <typeparam name="T">Type of record to parse</typeparam>
        /// <returns></returns>
        /// <exception cref="ObjectDisposedException">if this object was disposed</exception>
        /// <exception cref="ArgumentNullException">if supplied protobuf record parser was null</exception>
        public IEnumerable<T> ScrollRecords<T>(MessageParser<T> parser, BlockList blockList) where T : IMessage<T>
        {
            // Lazy: blocks are read only as the caller's enumeration reaches them. Each block's
            // full record list is cached as a unit, under the same key the GetRecords overloads
            // use.
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            var encrypted = blockList.Encrypted;
            return blockList.Offsets.SelectMany(blockOffset => {
                var cachedRecords = cache.FindCachedRecordsBlock<T>(shortHash, blockOffset);
                if (cachedRecords != null)
                    return cachedRecords;

                cachedRecords = FastConfigExtensions.OfBlock(parser, GetBlock(blockOffset, encrypted)).ToList();
                cache.PutCachedRecordsBlock(shortHash, blockOffset, cachedRecords);

                return cachedRecords;
            });
        }

        /// <summary>
        /// Takes only index 0 from BlockNumbers and UncompressedOffsets. A RecordRefs with empty
        /// lists makes the indexer throw.
        /// </summary>
        public T GetFirstRecord<T>(MessageParser<T> parser, BlockList blockList, RecordRefs recordRefs)
            where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            if (recordRefs == null)
                throw new ArgumentNullException(nameof(recordRefs));

            return GetRecord(parser, blockList, recordRefs.BlockNumbers[0], recordRefs.UncompressedOffsets[0]);
        }

        /// <summary>
        /// This overload has no disposed check of its own; the private GetRecord it forwards to
        /// performs it.
        /// </summary>
        public T GetRecord<T>(MessageParser<T> parser, BlockList blockList, RecordRef recordRef)
            where T : IMessage<T>
        {
            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            if (recordRef == null)
                throw new ArgumentNullException(nameof(recordRef));

            return GetRecord(parser, blockList, recordRef.BlockNumber, recordRef.UncompressedOffset);
        }

        /// <summary>
        /// A single parsed record is cached under (block offset, record offset). On a miss the
        /// whole block is unpacked, which also caches the block bytes through GetBlock.
        /// </summary>
        public T GetRecord<T>(MessageParser<T> parser, BlockRef blockRef, int uncompressedOffset)
            where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockRef == null)
                throw new ArgumentNullException(nameof(blockRef));

            var blockOffset = blockRef.Offset;

            var maybeCachedRecord = cache.FindCachedRecord<T>(shortHash, blockOffset, uncompressedOffset);
            if (maybeCachedRecord != null)
                return maybeCachedRecord;

            var readBlock = GetBlock(blockOffset, blockRef.Encrypted);
            var record = FastConfigRecordParser<T>.Parse(parser, readBlock)
                .Seek(uncompressedOffset)
                .ReadRecord();

            cache.PutCachedRecord(shortHash, blockOffset, uncompressedOffset, record);

            return record;
        }

        /// <summary>
        /// Shared by GetFirstRecord and GetRecord(RecordRef). It turns a block number into an
        /// offset through blockList.Offsets before the cache is probed, because cache keys use
        /// offsets, not block numbers.
        /// </summary>
        private T GetRecord<T>(MessageParser<T> parser, BlockList blockList, int blockNumber, int uncompressedOffset)
            where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            var blockOffset = blockList.Offsets[blockNumber];

            var maybeCachedRecord = cache.FindCachedRecord<T>(shortHash, blockOffset, uncompressedOffset);
            if (maybeCachedRecord != null)
                return maybeCachedRecord;

            var readBlock = GetBlock(blockOffset, blockList.Encrypted);
            var record = FastConfigRecordParser<T>.Parse(parser, readBlock)
                .Seek(uncompressedOffset)
                .ReadRecord();

            cache.PutCachedRecord(shortHash, blockOffset, uncompressedOffset, record);

            return record;
        }

        /// <summary>
        /// Parses every record in the block. The list is cached under the same key
        /// ScrollRecords(parser, blockList) uses, so both methods reuse each other's work.
        /// </summary>
        public IEnumerable<T> GetRecords<T>(MessageParser<T> parser, BlockRef blockRef) where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockRef == null)
                throw new ArgumentNullException(nameof(blockRef));

            var blockOffset = blockRef.Offset;

            var maybeCachedRecords = cache.FindCachedRecordsBlock<T>(shortHash, blockOffset);
            if (maybeCachedRecords != null)
                return maybeCachedRecords;

            var readBlock = GetBlock(blockOffset, blockRef.Encrypted);
            var parsedRecords = FastConfigExtensions.OfBlock(parser, readBlock).ToList();

            cache.PutCachedRecordsBlock<T>(shortHash, blockOffset, parsedRecords);

            return parsedRecords;
        }

        /// <summary>
        /// Probes every block first. If all blocks are cached, no IO happens. Otherwise only the
        /// missing blocks go through one batched GetBlocks call, and the result is reassembled in
        /// the original block order. Offsets must be distinct, or ToDictionary throws on the
        /// duplicate key.
        /// </summary>
        public IEnumerable<T> GetRecords<T>(MessageParser<T> parser, BlockList blockList) where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            var blockResults = blockList.Offsets
                .Select(blockOffset => new { blockOffset, maybeRecords = cache.FindCachedRecordsBlock<T>(shortHash, blockOffset) })
                .ToList();

            if (blockResults.All(br => br.maybeRecords != null))
                return blockResults.SelectMany(br => br.maybeRecords);

            var missingBlockOffsets = blockResults
                .Where(br => br.maybeRecords == null)
                .Select(br => br.blockOffset)
                .ToList();

            // Zip pairs each unpacked block with its offset, which is correct only because
            // GetBlocks preserves input order.
            var fetchedRecordBlocks = GetBlocks(missingBlockOffsets, blockList.Encrypted)
                .Zip(missingBlockOffsets, (block, blockOffset) => new { blockOffset, block })
                .ToDictionary(br => br.blockOffset, br => FastConfigExtensions.OfBlock(parser, br.block).ToList());

            foreach (var kvp in fetchedRecordBlocks) {
                cache.PutCachedRecordsBlock(shortHash, kvp.Key, kvp.Value);
            }

            return blockResults.SelectMany(br => br.maybeRecords ?? fetchedRecordBlocks[br.blockOffset]);
        }

        /// <summary>
        /// This is an iterator, so none of the argument checks run until enumeration starts. Output
        /// order is not reference order: cached records are yielded first in reference order,
        /// followed by fetched records grouped by ascending block offset. For example, with refs
        /// A(block 5, uncached), B(block 1, cached) and C(block 1, uncached), the result is B, C,
        /// A.
        /// </summary>
        public IEnumerable<T> GetRecords<T>(MessageParser<T> parser, BlockList blockList, RecordRefs recordRefs)
            where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            if (recordRefs == null)
                throw new ArgumentNullException(nameof(recordRefs));

            var allBlockOffsets = blockList.Offsets;
            var blockNumbers = recordRefs.BlockNumbers;
            var offsets = recordRefs.UncompressedOffsets;
            var recordCount = offsets.Count;

            // The SortedSet de-duplicates offsets, so each missing block is read once, and it
            // fixes their order to ascending. GetBlocks returns blocks in that same order, which
            // keeps the Zip below aligned.
            var missingBlockOffsets = new SortedSet<long>();
            var uncachedRecordRefs = new List<Tuple<long, int>>();

            for (var i = 0; i < recordCount; i++) {
                var blockOffset = allBlockOffsets[blockNumbers[i]];
                var recordOffset = offsets[i];

                var maybeCachedRecord = cache.FindCachedRecord<T>(shortHash, blockOffset, recordOffset);
                if (maybeCachedRecord != null) {
                    yield return maybeCachedRecord;
                    continue;
                }

                missingBlockOffsets.Add(blockOffset);
                // Each uncached reference is kept with its block offset so the GroupJoin can send
                // it to the right unpacked block.
                uncachedRecordRefs.Add(new Tuple<long, int>(blockOffset, recordOffset));
            }

            if (missingBlockOffsets.Count == 0) {
                yield break;
            }

            // GroupJoin attaches each block's outstanding record offsets, in reference order.
            // ParseRecords then reads them all from one parser per block, and the second Zip
            // restores the offset each record came from so it can be cached.
            var fetchedRecords = GetBlocks(missingBlockOffsets, blockList.Encrypted)
                .Zip(missingBlockOffsets, (block, blockOffset) => new { blockOffset, block })
                .GroupJoin(uncachedRecordRefs,
                    b => b.blockOffset,
                    rr => rr.Item1,
                    (b, groupedRecords) => new { b, groupedRecords })
                .Select(b => new { b, recordOffsetsList = b.groupedRecords.Select(rr => rr.Item2).ToList() })
                .SelectMany(b => this.ParseRecords(parser, b.b.b.block, b.recordOffsetsList)
                    .Zip(b.recordOffsetsList, (record, recordOffset) => new {
                        record, blockOffset = b.b.b.blockOffset, recordOffset
                    }));

            foreach (var kvp in fetchedRecords) {
                cache.PutCachedRecord(shortHash, kvp.blockOffset, kvp.recordOffset, kvp.record);
                yield return kvp.record;
            }
        }

        /// <summary>
        /// Returns one sequence per input RecordRefs, with all cache probes and block fetches
        /// shared across the whole batch. Inside each sequence, fetched records (by ascending block
        /// offset) come before cached ones, not in reference order. An entry with no references
        /// yields an empty sequence. The parser is not null-checked.
        /// </summary>
        public IList<IEnumerable<T>> GetRecords<T>(MessageParser<T> parser, BlockList blockList,
            IList<RecordRefs> recordRefsList) where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (blockList == null)
                throw new ArgumentNullException(nameof(blockList));

            if (recordRefsList == null)
                throw new ArgumentNullException(nameof(recordRefsList));

            var allBlockOffsets = blockList.Offsets;

            var missingBlockOffsets = new SortedSet<long>();
            var uncachedRecordRefs = new List<Tuple<long, int, int>>();
            var cachedRecords = new List<Tuple<long, int, T, int>>();

            for (var recordRefsIndex = 0; recordRefsIndex < recordRefsList.Count; recordRefsIndex++) {
                var recordRefs = recordRefsList[recordRefsIndex];
                var blockNumbers = recordRefs.BlockNumbers;
                var uncompressedOffsets = recordRefs.UncompressedOffsets;
                for (var i = 0; i < uncompressedOffsets.Count; i++) {
                    // Each uncached reference keeps recordRefsIndex, which is later used to route
                    // the parsed record back to the RecordRefs it came from.
                    var blockOffset = allBlockOffsets[blockNumbers[i]];
                    var recordOffset = uncompressedOffsets[i];
                    var maybeCachedRecord = cache.FindCachedRecord<T>(shortHash, blockOffset, recordOffset);
                    if (maybeCachedRecord != null) {
                        cachedRecords.Add(Tuple.Create(blockOffset, recordOffset, maybeCachedRecord, recordRefsIndex));
                        continue;
                    }

                    uncachedRecordRefs.Add(Tuple.Create(blockOffset, recordOffset, recordRefsIndex));
                    missingBlockOffsets.Add(blockOffset);
                }
            }

            // Same grouping scheme as the single-RecordRefs overload, but the grouped references
            // are materialized so their recordRefsIndex survives the Zip. ToList forces all
            // parsing to finish before anything is cached or returned.
            var fetchedRecords = GetBlocks(missingBlockOffsets, blockList.Encrypted)
                .Zip(missingBlockOffsets, (block, blockOffset) => new { blockOffset, block })
                .GroupJoin(uncachedRecordRefs,
                    b => b.blockOffset,
                    rr => rr.Item1,
                    (b, groupedRecords) => new { b, groupedRecordsList = groupedRecords.ToList() })
                .Select(b => new { b, recordOffsets = b.groupedRecordsList.Select(rr => rr.Item2) })
                .SelectMany(b => this.ParseRecords(parser, b.b.b.block, b.recordOffsets)
                    .Zip(b.b.groupedRecordsList, (record, req) => Tuple.Create(req.Item1, req.Item2, record, req.Item3)))
                .ToList();

            foreach (var byRecord in fetchedRecords) {
                cache.PutCachedRecord(shortHash, byRecord.Item1, byRecord.Item2, byRecord.Item3);
            }

            // Every index from 0 to Count-1 gets a group, so the result list has exactly one entry
            // per input RecordRefs. Concatenating fetched before cached records sets the order
            // within each group.
            return Enumerable.Range(0, recordRefsList.Count)
                .GroupJoin(fetchedRecords.Concat(cachedRecords),
                    tag => tag,
                    r => r.Item4,
                    (tag, gs) => new { tag, gs })
                .Select(b => new { b, sortedRecords = b.gs.Select(x => x.Item3) })
                .Select(b => b.sortedRecords)
                .ToList();
        }

        /// <summary>
        /// Uses one parser for the whole block and repositions it for each offset. It is lazy, so
        /// records are parsed only as the caller enumerates.
        /// </summary>
        private IEnumerable<T> ParseRecords<T>(MessageParser<T> parser, byte[] block,
            IEnumerable<int> recordOffsets) where T : IMessage<T>
        {
            var recordParser = FastConfigRecordParser<T>.Parse(parser, block);
            foreach (var recordOffset in recordOffsets) {
                yield return recordParser.Seek(recordOffset).ReadRecord();
            }
        }

        /// <summary>
        /// Returns default(T) when the key is absent: either the bloom filter rules it out, no
        /// index block covers it, or it has no exact match in the index block.
        /// </summary>
        public T LookupRecord<T>(MessageParser<T> parser, string key, BlockList dataBlockList,
            BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef = null) where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (key == null)
                throw new ArgumentNullException(nameof(key));

            if (dataBlockList == null)
                throw new ArgumentNullException(nameof(dataBlockList));

            if (summaryIndexBlockRef == null)
                throw new ArgumentNullException(nameof(summaryIndexBlockRef));

            var maybeRecordRefs = IndexLookup(key, summaryIndexBlockRef, bloomFilterBlockRef);
            if (maybeRecordRefs == null)
                return default;

            return GetFirstRecord(parser, dataBlockList, maybeRecordRefs);
        }

        /// <summary>
        /// Returns an empty array for an absent key. Otherwise the records come back in the order
        /// of the three-argument GetRecords overload, not index order.
        /// </summary>
        public IEnumerable<T> LookupRecords<T>(MessageParser<T> parser, string key, BlockList dataBlockList,
            BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef = null) where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (key == null)
                throw new ArgumentNullException(nameof(key));

            if (dataBlockList == null)
                throw new ArgumentNullException(nameof(dataBlockList));

            if (summaryIndexBlockRef == null)
                throw new ArgumentNullException(nameof(summaryIndexBlockRef));

            var indexRecordRefs = IndexLookup(key, summaryIndexBlockRef, bloomFilterBlockRef);
            if (indexRecordRefs == null)
                return new T[] { };

            return GetRecords(parser, dataBlockList, indexRecordRefs);
        }

        /// <summary>
        /// Returns one sequence per key, in key order. Absent keys receive an empty RecordRefs and
        /// therefore an empty sequence.
        /// </summary>
        public IList<IEnumerable<T>> LookupRecords<T>(MessageParser<T> parser, IList<string> keys,
            BlockList dataBlockList, BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef = null)
            where T : IMessage<T>
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            if (parser == null)
                throw new ArgumentNullException(nameof(parser));

            if (keys == null)
                throw new ArgumentNullException(nameof(keys));

            if (dataBlockList == null)
                throw new ArgumentNullException(nameof(dataBlockList));

            if (summaryIndexBlockRef == null)
                throw new ArgumentNullException(nameof(summaryIndexBlockRef));

            var idxRecordRefs = IndexLookup(keys, summaryIndexBlockRef, bloomFilterBlockRef);

            return GetRecords(parser, dataBlockList, idxRecordRefs);
        }


        #endregion

        #region Indexes

        /// <summary>
        /// Two-level search. The summary index picks the candidate index block, and the index block
        /// is searched for an exact key. When a bloom filter is given, a negative answer from it
        /// skips reading both index levels.
        /// </summary>
        private RecordRefs IndexLookup(string key, BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef = null)
        {
            var maybeIndexBlockRef = bloomFilterBlockRef != null
                ? FindIndexBlockRefWithFilter(key, summaryIndexBlockRef, bloomFilterBlockRef)
                : FindIndexBlockRef(key, summaryIndexBlockRef);

            if (maybeIndexBlockRef == null)
                return null;

            var indexBlock = GetIndexBlock(maybeIndexBlockRef);

            return FindRecordRefs(key, indexBlock);
        }

        private IList<RecordRefs> IndexLookup(IList<string> keys, BlockRef summaryIndexBlockRef,
            BlockRef bloomFilterBlockRef = null)
        {
            // A single empty instance is shared by every key without matches; callers only read
            // it.
            var emptyRecordRefs = new RecordRefs();

            // Empty record refs for all lookups if all index blockRefs were null
            var indexBlockRefs =
                (bloomFilterBlockRef != null
                    ? FindIndexBlockRefsWithFilter(keys, summaryIndexBlockRef, bloomFilterBlockRef)
                    : FindIndexBlockRefs(keys, summaryIndexBlockRef)).ToList();

            // The shortcut applies only when a filter is used. In that case, keys rejected by the
            // filter never cause the summary index to load.
            if (bloomFilterBlockRef != null &&
                indexBlockRefs.TrueForAll(ibr => ibr == null)) {
                var emptyRecordRefsList = new RecordRefs[keys.Count];
                for (var i = 0; i < emptyRecordRefsList.Length; i++)
                    emptyRecordRefsList[i] = emptyRecordRefs;

                return emptyRecordRefsList;
            }

            var keysWithIndexBlockRefs = keys.Zip(indexBlockRefs, (key, maybeIndexBlockRef) => new
            {
                key,
                indexBlockRef = maybeIndexBlockRef
            }).ToList();

            // Distinct uses the value equality of the generated BlockRef messages, so keys that
            // fall into the same index block cause that block to be loaded only once.
            var indexBlocks = keysWithIndexBlockRefs.Select(r => r.indexBlockRef)
                .Where(m => m != null)
                .Distinct()
                .Select(blockRef => new {blockRef, indexBlock = GetIndexBlock(blockRef)})
                .Select(b => new {b.blockRef, b.indexBlock})
                .ToList();

            // Deduce key -> ref; the index block ref may be null, in which case record refs should be nothing (i.e., default)
            var keysWithIndexBlocksAndRecords = keysWithIndexBlockRefs.GroupJoin(indexBlocks,
                    ikr => ikr.indexBlockRef, ib => ib.blockRef,
                    (ikr, ibs) => new {ikr, ibs})
                .SelectMany(b => b.ibs.DefaultIfEmpty(), (b, ib) => new {b, ib})
                .Select(b => new {b.b.ikr.key, maybeIndexBlock = b.ib?.indexBlock})
                .Select(kib => new {
                    kib, maybeRecordRefs = kib.maybeIndexBlock == null
                        ? null
                        : FindRecordRefs(kib.key, kib.maybeIndexBlock)
                })
                .ToList();

            // Null record refs may come in here if either of these happens:
            // * A key was not found in the index block (FindRecordRefs routine)
            // * No index block ref was found for a key, so there was no index block to look it up in
            return keysWithIndexBlocksAndRecords
                .Select(b => b.maybeRecordRefs ?? emptyRecordRefs)
                .ToList();
        }

        /// <summary>
        /// Loads the summary index once, eagerly. The per-key lookups run lazily when the result is
        /// enumerated.
        /// </summary>
        private IEnumerable<BlockRef> FindIndexBlockRefs(IEnumerable<string> keys, BlockRef summaryIndexBlockRef)
        {
            var summaryIndexBlock = GetSummaryIndexBlock(summaryIndexBlockRef);

            return keys.Select(key => FindIndexBlockRef(key, summaryIndexBlock, summaryIndexBlockRef.Encrypted));
        }

        /// <summary>
        /// An iterator. The summary index block is loaded only when the first key passes the
        /// filter, so a batch in which every key is filtered out never reads it.
        /// </summary>
        private IEnumerable<BlockRef> FindIndexBlockRefsWithFilter(IEnumerable<string> keys,
            BlockRef summaryIndexBlockRef, BlockRef bloomFilterBlockRef)
        {
            var filter = GetBloomFilter(bloomFilterBlockRef);
            SummaryIndexBlock summaryIndex = null;
            
            foreach (var key in keys) {
                if (!filter.Contains(key)) {
                    yield return null;
                    continue;
                }

                if (summaryIndex == null) {
                    summaryIndex = GetSummaryIndexBlock(summaryIndexBlockRef);
                }

                yield return FindIndexBlockRef(key, summaryIndex, summaryIndexBlockRef.Encrypted);
            }
        }

        private BlockRef FindIndexBlockRef(string key, BlockRef summaryIndexBlockRef)
        {
            return FindIndexBlockRef(key, GetSummaryIndexBlock(summaryIndexBlockRef), summaryIndexBlockRef.Encrypted);
        }

        /// <summary>
        /// A negative filter answer is final, while a positive one may be false. In that case the
        /// index search still runs and can still come back empty.
        /// </summary>
        private BlockRef FindIndexBlockRefWithFilter(string key, BlockRef summaryIndexBlockRef,
            BlockRef bloomFilterBlockRef)
        {
            if (!GetBloomFilter(bloomFilterBlockRef).Contains(key))
                return null;

            return FindIndexBlockRef(key, GetSummaryIndexBlock(summaryIndexBlockRef),
                summaryIndexBlockRef.Encrypted);
        }

        /// <summary>
        /// Chooses the index block whose summary key is the greatest one not above the key. With
        /// keys ["b","f","m"]: "f" matches exactly and gives position 1. "g" gets -3 from
        /// BinarySearch, and -(-3+2) gives 1. "z" gets -4, giving 2. "a" gets -1, which means it
        /// sorts before every key, so null is returned. The new ref reuses the summary ref's
        /// encrypted flag.
        /// </summary>
        private BlockRef FindIndexBlockRef(string key, SummaryIndexBlock summaryIndexBlock, bool encrypted)
        {
            var maybePosition = BinarySearch(summaryIndexBlock.Keys, key);

            if (maybePosition == -1)
                return null;

            var position = maybePosition >= 0 ? maybePosition : -(maybePosition + 2);

            return new BlockRef {Offset = summaryIndexBlock.IndexBlockList.Offsets[position], Encrypted = encrypted};
        }

        /// <summary>
        /// Unlike the summary level, only an exact match counts here. Any negative result means the
        /// key is absent.
        /// </summary>
        private RecordRefs FindRecordRefs(string key, IndexBlock indexBlock)
        {
            var maybePosition = BinarySearch(indexBlock.Keys, key);

            if (maybePosition >= 0) {
                return indexBlock.RecordRefs[maybePosition];
            }

            return null;
        }

        /// <summary>
        /// Bloom filter blocks are parsed from raw bytes with no unpacking step. Under concurrency,
        /// ConcurrentDictionary.GetOrAdd may run the factory more than once, but only one result is
        /// stored.
        /// </summary>
        private FastConfigBloomFilter GetBloomFilter(BlockRef blockRef)
        {
            return bloomFilterCache.GetOrAdd(blockRef.Offset,
                blockOffset => FastConfigBloomFilter.FromSerialized(
                    BloomFilter.Parser.ParseFrom(GetRawBlock(blockOffset))));
        }

        /// <summary>
        /// Public and checked for disposal. The parsed block is cached separately from its bytes;
        /// GetBlock already caches the bytes, so the cache ends up holding both forms.
        /// </summary>
        public SummaryIndexBlock GetSummaryIndexBlock(BlockRef summaryIndexBlockRef)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            // Try to find the index block in cache
            var maybeCachedSummaryIndexBlock = cache.FindCachedSummaryIndexBlock(shortHash, summaryIndexBlockRef.Offset);
            if (maybeCachedSummaryIndexBlock != null)
                return maybeCachedSummaryIndexBlock;

            var readIndexBlock = GetBlock(summaryIndexBlockRef);
            var summaryIndexBlock = SummaryIndexBlock.Parser.ParseFrom(readIndexBlock);

            cache.PutCachedSummaryIndexBlock(shortHash, summaryIndexBlockRef.Offset, summaryIndexBlock);

            return summaryIndexBlock;
        }

        /// <summary>
        /// Same caching pattern as the summary index, with parsed index blocks stored under the
        /// index block's offset.
        /// </summary>
        public IndexBlock GetIndexBlock(BlockRef indexBlockRef)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            var indexBlockOffset = indexBlockRef.Offset;

            // Try to find the index block in cache
            var maybeCachedIndexBlock = cache.FindCachedIndexBlock(shortHash, indexBlockOffset);
            if (maybeCachedIndexBlock != null)
                return maybeCachedIndexBlock;

            var readIndexBlock = GetBlock(indexBlockRef);
            var indexBlock = IndexBlock.Parser.ParseFrom(readIndexBlock);

            cache.PutCachedIndexBlock(shortHash, indexBlockOffset, indexBlock);

            return indexBlock;
        }

        /// <summary>
        /// An iterator, so the disposal check and the summary load happen on first enumeration.
        /// Cached blocks are collected first, keeping null placeholders for the missing ones. The
        /// missing blocks are then fetched in one batch, and the loop takes the next fetched block
        /// each time it reaches a placeholder.
        /// </summary>
        public IEnumerable<IndexBlock> GetIndexBlocks(BlockRef summaryIndexBlockRef)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigDataReader));

            var summaryIndexBlock = GetSummaryIndexBlock(summaryIndexBlockRef);
            var indexBlockOffsets = summaryIndexBlock.IndexBlockList.Offsets;

            var partiallyResolvedBlocks = new List<IndexBlock>(indexBlockOffsets.Count);
            var missingBlocks = new List<long>(indexBlockOffsets.Count);

            foreach (var indexBlockOffset in indexBlockOffsets) {
                var maybeIndexBlockFromCache = cache.FindCachedIndexBlock(shortHash, indexBlockOffset);
                if (maybeIndexBlockFromCache == null)
                    missingBlocks.Add(indexBlockOffset);

                partiallyResolvedBlocks.Add(maybeIndexBlockFromCache);
            }

            var rawBlocks = missingBlocks.Count > 0
                ? GetBlocks(missingBlocks, summaryIndexBlockRef.Encrypted)
                : Enumerable.Empty<byte[]>();

            using (var rawBlocksEnum = rawBlocks.GetEnumerator()) {
                for (var i = 0; i < partiallyResolvedBlocks.Count; i++) {
                    var maybeFromCache = partiallyResolvedBlocks[i];
                    if (maybeFromCache != null) {
                        // Already decompressed, returned
                        yield return maybeFromCache;
                        continue;
                    }

                    // Safe without checking the return value: the number of placeholders equals
                    // the number of blocks fetched, and GetBlocks returns them in the same order
                    // as missingBlocks.
                    rawBlocksEnum.MoveNext();
                    var indexBlock = IndexBlock.Parser.ParseFrom(rawBlocksEnum.Current);

                    cache.PutCachedIndexBlock(shortHash, indexBlockOffsets[i], indexBlock);

                    yield return indexBlock;
                }
            }
        }

        #endregion


        #region Binary search

        /// <summary>
        /// Returns the index of the given search key, or, if it is not
        /// found, the insertion index + 1 (negated).
        /// </summary>
        /// <returns>The index of the search key.</returns>
        /// <param name="indexKeys">Sorted array of string keys, ordinal comparison</param>
        /// <param name="searchKey">Search key to look up in the array</param>
        private static int BinarySearch(RepeatedField<string> indexKeys, string searchKey)
        {
            // Ordinal comparison must match the order in which the index keys were sorted, or the
            // search can miss keys that are present.
            var comparer = StringComparer.Ordinal;

            var imin = 0;
            var imax = indexKeys.Count - 1;

            while (imin <= imax) {
                // For example, with 3 keys and a search key greater than all of them, imin moves
                // 0→2→3 and the method returns -4. For an empty list, imax starts at -1, the loop
                // never runs, and the result is -1.
                var imid = (imin + imax) >> 1;
                var midVal = indexKeys[imid];
                var comp = comparer.Compare(midVal, searchKey);
                if (comp < 0)
                    imin = imid + 1;
                else if (comp > 0)
                    imax = imid - 1;
                else
                 return imid;
            }
            
            // Not found, loc of insert +1, negated
            return -(imin + 1);
        }

        #endregion
    }
}
