/*
 * Writes a file as a sequence of blocks, then a layout message, then a trailer, and returns each
 * block's position as a BlockRef or BlockList. Blocks and the layout pass through hashStream,
 * which forwards bytes to the output stream while feeding SHA-256. The committed hash therefore
 * covers every byte from construction through the layout, while the trailer is written straight to
 * the stream unhashed. Nested committers capture the encryption flag and transform pool when
 * started. Commit or CommitAndSign ends writing, after which every write method throws.
 */
using System;
using Google.Protobuf;
using SELNEVO.FFC.Protobuf;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace SELNEVO.FFC
{
    public sealed class FastConfigWriter : IDisposable
    {
        /// <summary>
        /// Used for every packed block and recorded in the trailer options at commit.
        /// </summary>
        public static readonly CompressionScheme DefaultCompressionScheme = CompressionScheme.Deflate;

        /// <summary>
        /// The uncompressed byte count at which a records block list closes its current block.
        /// </summary>
        public const int DefaultBlockSizeThreshold = 16000;

        private const uint magicNumber = 4228841472u;

        private readonly Stream outputStream;
        private readonly string type;
        private readonly string identity;
        private readonly SHA256 hashAlgorithm;
        private readonly CryptoStream hashStream;
        /// <summary>
        /// Pool of AES encryptors created by Encrypt; it is null until then and is passed to every
        /// committer started afterward.
        /// </summary>
        private CryptoTransformPool cryptoPool;
        private AesManaged encryption;
        private EncryptionOptions encryptionOptions;
        private bool encrypting;
        private bool committed;
        private bool disposed;
        /// <summary>
        /// Gathered by AddIdentityRef and copied into the trailer options at commit.
        /// </summary>
        private readonly List<IdentityRef> identityRefs = new List<IdentityRef>();

        public FastConfigWriter(Stream stream, string type, string identity)
        {
            this.outputStream = stream ?? throw new ArgumentNullException(nameof(stream));
            this.type = type ?? throw new ArgumentNullException(nameof(type));
            this.identity = identity ?? throw new ArgumentNullException(nameof(identity));
            this.hashAlgorithm = SHA256.Create();
            // Block bytes are written through this stream so that they are hashed; writing to
            // outputStream directly would leave them out of the committed hash.
            this.hashStream = new CryptoStream(stream, hashAlgorithm, CryptoStreamMode.Write);
            this.Debug = false;
        }

        public void Encrypt(string keyId, byte[] key)
        {
            if (keyId == null)
                throw new ArgumentNullException(nameof(keyId));
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            // Only one key is allowed per writer, because its IV and key details go once into the
            // trailer options.
            if (encryption != null)
                throw new InvalidOperationException("Encrypt already called");

            AesManaged aesManaged = null;
            CryptoTransformPool encryptors = null;
            try
            {
                aesManaged = new AesManaged();
                // ValidKeySize takes bits, so a 16-byte key is checked as 128 bits.
                if (!aesManaged.ValidKeySize(key.Length * 8))
                    throw new ArgumentOutOfRangeException(nameof(key), "Invalid key size; try 128/192/256 bits (32/48/64 bytes)");

                byte[] keyHash;
                using (var sha256 = SHA256.Create())
                {
                    // A SHA-256 of the key is stored in the options next to keyId; the key itself
                    // is not written.
                    keyHash = sha256.ComputeHash(key);
                }

                // Debug must be set before Encrypt to take effect; when it is set, a fixed IV of
                // sixteen bytes, each 1, is used instead of a generated one.
                if (!Debug)
                {
                    aesManaged.GenerateIV();
                }
                else
                {
                    byte[] iv = new byte[16];
                    for (int i = 0; i < 16; i++)
                        iv[i] = 1;
                    aesManaged.IV = iv;
                }

                aesManaged.Padding = PaddingMode.Zeros;
                aesManaged.Key = key;
                encryptors = CryptoTransformPool.Encryptors(aesManaged);

                encryptionOptions = new EncryptionOptions
                {
                    IV = ByteString.CopyFrom(aesManaged.IV),
                    KeyId = keyId,
                    KeyHashSha256 = ByteString.CopyFrom(keyHash)
                };

                this.encryption = aesManaged;
                this.cryptoPool = encryptors;
                this.encrypting = true;
                // Clearing the locals after moving them into the fields means the finally block
                // disposes them only if an exception came before this point.
                aesManaged = null;
                encryptors = null;
            }
            finally
            {
                encryptors?.Dispose();
                if (aesManaged != null)
                    aesManaged.Dispose();
            }
        }

        public bool Encrypting
        {
            set
            {
                // Encryption can be switched off and on again after Encrypt, and each BlockRef and
                // BlockList records the flag in force when it was written.
                if (value && encryption == null)
                    throw new InvalidOperationException("Cannot set Encrypting unless an encryption key is provided via Encrypt");
                this.encrypting = value;
            }
            get => encrypting;
        }

        public bool Debug
        { get; set; }

        public IBlockListCommitter StartBlockList()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");
            // The committer keeps the current encrypting value, so later changes to Encrypting do
            // not affect it.
            return new BlockListCommitter(outputStream, hashStream, cryptoPool, encrypting);
        }

        public IRecordsBlockCommitter StartRecordsBlock()
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");
            return new RecordsBlockCommitter(outputStream, hashStream, cryptoPool, encrypting);
        }

        public IRecordsBlockListCommitter StartRecordsBlockList(int blockSizeThreshold = DefaultBlockSizeThreshold)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");
            // A threshold of -1 turns off automatic block splitting, and 0 closes a block after
            // every record.
            if (blockSizeThreshold < -1)
                throw new ArgumentOutOfRangeException(nameof(blockSizeThreshold));
            return new RecordsBlockListCommitter(outputStream, hashStream, cryptoPool, encrypting, blockSizeThreshold);
        }

        public BlockRef WriteBlock(IMessage data)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");

            // The offset is taken before packing, so it points at the first byte of this block in
            // the output stream.
            long offset = outputStream.Position;
            bool success = false;
            // A transform is borrowed only while encrypting and is handed back in finally, with
            // the success flag passed along.
            var transform = encrypting ? cryptoPool.AcquireCryptoTransform() : null;
            try
            {
                BlockUtils.PackBlock(hashStream, data, DefaultCompressionScheme, transform);
                success = true;
            }
            finally
            {
                cryptoPool?.ReleaseCryptoTransform(transform, success);
            }

            return new BlockRef
            {
                Offset = offset,
                Encrypted = encrypting
            };
        }

        public BlockRef WriteRawBlock(IMessage data)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");

            long offset = outputStream.Position;
            // A raw block is a length prefix followed by the serialized message, with no
            // compression or encryption, so its reference is always marked unencrypted.
            BlockUtils.WriteLength(hashStream, data.CalculateSize());
            data.WriteTo(hashStream);

            return new BlockRef
            {
                Offset = offset,
                Encrypted = false
            };
        }

        /// <summary>
        /// Flush contents of the FFC being written to stream
        /// </summary>
        public void Flush()
        {
            hashStream.Flush();
        }

        public void AddIdentityRef(IdentityRef identityRef)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");
            identityRefs.Add(identityRef ?? throw new ArgumentNullException(nameof(identityRef)));
        }

        public string Commit(IMessage layout)
        {
            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");
            if (layout == null)
                throw new ArgumentNullException(nameof(layout));

            // The trailer stores this position, where the layout message begins.
            long layoutOffset = outputStream.Position;
            // WriteLayout finalizes the hash, so no block can be hashed after this, and the
            // committed flag then rejects further writes.
            byte[] hash = WriteLayout(layout);

            var options = new Options
            {
                CompressionScheme = DefaultCompressionScheme,
                HashSha256 = ByteString.CopyFrom(hash),
                Type = type,
                Identity = identity,
                IdentityRefs = { identityRefs }
            };
            if (encryptionOptions != null)
                options.Encryption = encryptionOptions;

            WriteTrailer(layoutOffset, options);
            this.committed = true;
            // The returned string is the ToHex form of the same layout hash stored in the options.
            return options.HashSha256.ToHex();
        }

        public string CommitAndSign(IMessage layout, string signatureKeyId, byte[] signatureKey, string software)
        {
            // The time is read in local time before the argument checks and is recorded in the
            // signature.
            var timestamp = DateTime.Now; // local

            if (disposed)
                throw new ObjectDisposedException(nameof(FastConfigWriter));
            if (committed)
                throw new InvalidOperationException("Committed");
            if (layout == null)
                throw new ArgumentNullException(nameof(layout));
            if (signatureKeyId == null)
                throw new ArgumentNullException(nameof(signatureKeyId));
            if (signatureKey == null)
                throw new ArgumentNullException(nameof(signatureKey));

            long layoutOffset = outputStream.Position;
            byte[] hash = WriteLayout(layout);

            var options = new Options
            {
                CompressionScheme = DefaultCompressionScheme,
                HashSha256 = ByteString.CopyFrom(hash),
                Signature = Sign(hash, signatureKeyId, signatureKey, timestamp, System.Environment.MachineName, software),
                Type = type,
                Identity = identity,
                IdentityRefs = { identityRefs }
            };
            if (encryptionOptions != null)
                options.Encryption = encryptionOptions;

            WriteTrailer(layoutOffset, options);
            this.committed = true;
            return options.HashSha256.ToHex();
        }

        /// <summary>
        /// The signature's HMAC covers only the layout hash, so the other options fields are not
        /// part of it.
        /// </summary>
        private SignatureOptions Sign(byte[] hash, string keyId, byte[] key, System.DateTime timestamp, string hostname, string software)
        {
            ByteString hmac;
            using (var hmacAlg = new HMACSHA256(key))
            {
                hmac = ByteString.CopyFrom(hmacAlg.ComputeHash(hash));
            }

            // The "O" format gives a round-trip ISO 8601 string, and invariant culture keeps it
            // the same on every machine.
            return new SignatureOptions
            {
                KeyId = keyId,
                HmacSha256 = hmac,
                Timestamp = timestamp.ToString("O", System.Globalization.CultureInfo.InvariantCulture),
                Hostname = hostname,
                Software = software
            };
        }

        private byte[] WriteLayout(IMessage layout)
        {
            // WriteMessage puts a length prefix before the layout, and leaveOpen true keeps
            // hashStream usable after the coded stream is disposed.
            using (var coded = new CodedOutputStream(hashStream, true))
            {
                coded.WriteMessage(layout);
            }
            // FlushFinalBlock completes the SHA-256 computation so that Hash can be read;
            // hashStream takes no more writes after this.
            hashStream.FlushFinalBlock();
            return hashAlgorithm.Hash;
        }

        private void WriteTrailer(long layoutOffset, Options options)
        {
            // The options go straight to outputStream, outside the hash, because the hash they
            // carry is already final.
            using (var coded = new CodedOutputStream(outputStream, true))
            {
                coded.WriteMessage(options);
                coded.Flush();
            }
            // One zero byte pads to an even position, so the fixed-size tail starts on an even
            // offset.
            if (outputStream.Position % 2 != 0)
                outputStream.WriteByte(0);
            using (var coded = new CodedOutputStream(outputStream, true))
            {
                // The file ends with 12 fixed-size bytes, an 8-byte layout offset followed by the
                // 4-byte magic number, which can be read from the end without parsing anything
                // else.
                coded.WriteSFixed64(layoutOffset);
                coded.WriteFixed32(magicNumber);
                coded.Flush();
            }
            outputStream.Flush();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            // The writer owns the stream given to its constructor, and disposing the writer closes
            // it.
            hashStream.Dispose();
            hashAlgorithm.Dispose();
            outputStream.Dispose();
            cryptoPool?.Dispose();
            if (encryption != null)
                encryption.Dispose();
            disposed = true;
        }

        /// <summary>
        /// Stream writer for contiguous set of blocks. Use
        /// .WriteBlock() to write each block individually, and ultimately call Commit() to obtain the BlockList proto.
        /// </summary>
        sealed class BlockListCommitter : IBlockListCommitter
        {
            private readonly Stream outputStream;
            private readonly CryptoStream hashStream;
            private readonly CryptoTransformPool cryptoPool;
            private readonly bool encrypting;
            /// <summary>
            /// One offset is kept per written block, in order, so block i of the committed list is
            /// offsets[i].
            /// </summary>
            private readonly List<long> offsets = new List<long>();

            public BlockListCommitter(Stream outputStream, CryptoStream hashStream, CryptoTransformPool cryptoPool, bool encrypting)
            {
                this.outputStream = outputStream;
                this.hashStream = hashStream;
                this.cryptoPool = cryptoPool;
                this.encrypting = encrypting;
            }

            public BlockRef WriteBlock(IMessage blockData)
            {
                long offset = outputStream.Position;
                this.offsets.Add(offset);
                bool success = false;
                var transform = encrypting ? cryptoPool.AcquireCryptoTransform() : null;
                try
                {
                    BlockUtils.PackBlock(hashStream, blockData, DefaultCompressionScheme, transform);
                    success = true;
                }
                finally
                {
                    cryptoPool?.ReleaseCryptoTransform(transform, success);
                }
                return new BlockRef
                { 
                    Offset = offset,
                    Encrypted = encrypting
                };
            }

            public BlockList Commit()
            {
                var list = new BlockList();
                list.Offsets.Add(offsets);
                list.Encrypted = encrypting;
                // Clearing the offsets lets the same committer start a new list after Commit.
                offsets.Clear();
                return list;
            }
        }

        /// <summary>
        /// Stream writer of a single block. Use .WriteRecord() to write each item, and Commit() to obtain the block offset.
        /// </summary>
        sealed class RecordsBlockCommitter : IRecordsBlockCommitter
        {
            private readonly Stream outputStream;
            private readonly CryptoStream hashStream;
            private readonly CryptoTransformPool cryptoPool;
            private readonly bool encrypting;
            /// <summary>
            /// Records are buffered here uncompressed until Commit packs them into one block.
            /// </summary>
            private MemoryStream blockStream;
            private CodedOutputStream codedBlockStream;
            private RecordRefs recordRefs = new RecordRefs();
            /// <summary>
            /// True when no buffer is open; the first WriteRecord after construction or after
            /// Commit opens one.
            /// </summary>
            private bool nextBlock = true;

            internal RecordsBlockCommitter(Stream outputStream, CryptoStream hashStream, CryptoTransformPool cryptoPool, bool encrypting)
            {
                this.outputStream = outputStream;
                this.hashStream = hashStream;
                this.cryptoPool = cryptoPool;
                this.encrypting = encrypting;
            }

            public RecordRef WriteRecord(IMessage record)
            {
                if (nextBlock)
                {
                    blockStream = new MemoryStream();
                    codedBlockStream = new CodedOutputStream(blockStream);
                    nextBlock = false;
                }

                var blockNumber = 0; // a block spans the whole stream
                // The offset is taken before the record's length prefix is written, so a parser
                // seeking to it reads this record.
                var uncompressedOffset = (int)codedBlockStream.Position;
                recordRefs.BlockNumbers.Add(blockNumber);
                recordRefs.UncompressedOffsets.Add(uncompressedOffset);

                codedBlockStream.WriteMessage(record);

                return new RecordRef
                {
                    BlockNumber = blockNumber,
                    UncompressedOffset = uncompressedOffset
                };
            }

            public BlockRef Commit() 
            {
                return Commit(out var _);
            }

            public BlockRef Commit(out RecordRefs recordRefs)
            {
                // The coded stream buffers internally, so it must be flushed before the memory
                // stream is packed.
                if (!nextBlock)
                    codedBlockStream.Flush();
                long offset = outputStream.Position;
                bool success = false;
                var transform = encrypting ? cryptoPool.AcquireCryptoTransform() : null;
                try
                {
                    // When no records were written, an empty block is still packed and a BlockRef
                    // is still returned.
                    BlockUtils.PackBlock(hashStream, nextBlock ? new MemoryStream(0) : blockStream, DefaultCompressionScheme, transform);
                    success = true;
                }
                finally
                {
                    cryptoPool?.ReleaseCryptoTransform(transform, success);
                }

                // The caller receives the filled RecordRefs, and a new instance replaces it, so
                // later records cannot change the returned one.
                recordRefs = this.recordRefs;

                codedBlockStream?.Dispose();
                codedBlockStream = null;
                blockStream = null;
                nextBlock = true;
                this.recordRefs = new RecordRefs();

                return new BlockRef
                {
                    Offset = offset,
                    Encrypted = encrypting
                };
            }
        }

        /// <summary>
        /// Stream writer that splits all contiguously written records block large than some threshold. Use .WriteRecord() to write each item, and ultimately call Commit() to obtain the BlockList proto.
        /// </summary>
        sealed class RecordsBlockListCommitter : IRecordsBlockListCommitter
        {
            private readonly Stream outputStream;
            private readonly CryptoStream hashStream;
            private readonly CryptoTransformPool cryptoPool;
            private readonly bool encrypting;
            private readonly int uncompressedBlockSizeThreshold;
            private MemoryStream blockStream;
            private CodedOutputStream codedBlockStream;
            private readonly List<long> blockOffsets = new List<long>();
            private RecordRefs recordRefs = new RecordRefs();
            private bool nextBlock = true;

            internal RecordsBlockListCommitter(Stream outputStream, CryptoStream hashStream, CryptoTransformPool cryptoPool, bool encrypting, int uncompressedBlockSizeThreshold)
            {
                this.outputStream = outputStream;
                this.hashStream = hashStream;
                this.cryptoPool = cryptoPool;
                this.encrypting = encrypting;
                this.uncompressedBlockSizeThreshold = uncompressedBlockSizeThreshold;
            }

            public RecordRef WriteRecord(IMessage record)
            {
                if (nextBlock)
                {
                    // The offset is recorded by FlushBlock, at the position where the block is
                    // actually written.
                    blockStream = new MemoryStream();
                    codedBlockStream = new CodedOutputStream(blockStream);
                    nextBlock = false;
                }

                // A block gets its offset only when it is flushed, so the count of flushed blocks
                // is the number of the block now being filled.
                var blockNumber = blockOffsets.Count;
                var uncompressedOffset = (int)codedBlockStream.Position;
                recordRefs.BlockNumbers.Add(blockNumber);
                recordRefs.UncompressedOffsets.Add(uncompressedOffset);

                codedBlockStream.WriteMessage(record);
                // A block closes once it reaches the threshold, so it can run over by up to one
                // record. With 16000 and records taking 6002 bytes each including prefix, the
                // third record brings the position to 18006 and closes block 0. The fourth record
                // then gets block 1, offset 0.
                if (uncompressedBlockSizeThreshold > -1 && codedBlockStream.Position >= uncompressedBlockSizeThreshold)
                    FlushBlock();

                return new RecordRef
                {
                    BlockNumber = blockNumber, 
                    UncompressedOffset = uncompressedOffset
                };
            }

            public void FlushBlock()
            {
                // Nothing is written when no record is pending, so FlushBlock can be called
                // repeatedly, or before Commit, without creating empty blocks.
                if (nextBlock)
                    return;
                codedBlockStream.Flush();
                // The offset is read after the coded stream is flushed, at the position where
                // PackBlock starts writing this block.
                blockOffsets.Add(outputStream.Position);
                bool success = false;
                var transform = encrypting ? cryptoPool.AcquireCryptoTransform() : null;
                try
                {
                    BlockUtils.PackBlock(hashStream, blockStream, DefaultCompressionScheme, transform);
                    success = true;
                }
                finally
                {
                    cryptoPool?.ReleaseCryptoTransform(transform, success);
                }
                
                codedBlockStream.Dispose();
                codedBlockStream = null;
                blockStream = null;
                nextBlock = true;
            }

            public BlockList Commit()
            {
                return Commit(out var _);
            }

            public BlockList Commit(out RecordRefs recordRefs)
            {
                // Flushing first makes sure the final partial block is written and listed.
                FlushBlock();
                var result = new BlockList();
                result.Offsets.Add(blockOffsets);
                result.Encrypted = encrypting;

                recordRefs = this.recordRefs;
                this.recordRefs = new RecordRefs();

                blockOffsets.Clear();
                return result;
            }
        }

        public interface IBlockListCommitter
        {
            BlockRef WriteBlock(IMessage blockData);
            BlockList Commit();
        }
        
        public interface IRecordsBlockCommitter
        {
            RecordRef WriteRecord(IMessage record);
            BlockRef Commit();

            BlockRef Commit(out RecordRefs recordRefs);
        }

        public interface IRecordsBlockListCommitter
        {
            RecordRef WriteRecord(IMessage record);
            void FlushBlock();
            BlockList Commit();

            BlockList Commit(out RecordRefs recordRefs);
        }
    }
}
