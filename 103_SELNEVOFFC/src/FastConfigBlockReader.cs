using Google.Protobuf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace SELNEVO.FFC
{
    /// <summary>
    /// Reads blocks from any seek-able stream that provides FastConfig block
    /// data. This class also provides useful information about the FastConfig
    /// data, like the content length, hash, and signature information.
    /// </summary>
    public sealed class FastConfigBlockReader : IDisposable
    {
        /// <summary>
        /// Owned by this reader and disposed with it.
        /// </summary>
        private readonly Stream stream;

        // trailer is 8 bytes of content length followed by a 32-bit magic number
        private const int TrailerLength = 12;

        private readonly Protobuf.Options options;
        private readonly string hash;

        private readonly long contentLength;
        private readonly long hashedLength;
        private readonly ByteString layout;

        private bool disposed;

        /// <summary>
        /// -1 means no Seek has changed position yet; the ReadBlock overloads refuse to read in
        /// that state.
        /// </summary>
        private long lastSeek = -1;

        /// <summary>
        /// Initialize a new reader with the given stream. The stream can later be
        /// closed by calling <see cref="Dispose"/> on this class.
        /// </summary>
        /// <param name="stream">The stream to read from.</param>
        public FastConfigBlockReader(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            // The trailer and options must be parsed first because the hash string comes from the
            // parsed options.
            Init(stream, out options, out layout, out contentLength, out hashedLength);
            hash = options.HashSha256.ToHex();
            this.stream = stream;
        }

        /// <summary>
        /// Close the reader and the underlying stream.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            stream.Dispose();
            disposed = true;
        }

        /// <summary>
        /// File layout: content, then the layout bytes and the options bytes, each
        /// length-delimited, then the 12-byte trailer. The trailer's content length is the offset
        /// where the layout starts.
        /// </summary>
        private static void Init(Stream stream, out Protobuf.Options options, out ByteString layout, out long contentLength, out long hashedLength)
        {
            // Anything shorter cannot hold the trailer.
            if (stream.Length < TrailerLength)
            {
                throw new IOException("Not an FFC resource - too short");
            }

            // read and validate trailer
            stream.Seek(-TrailerLength, SeekOrigin.End);
            uint magic;
            using (var tinput = new CodedInputStream(stream, leaveOpen: true))
            {
                // The length is read as a signed fixed 64-bit value and the magic as a fixed
                // 32-bit value, both little-endian, matching TrailerLength of 8 + 4.
                contentLength = tinput.ReadSFixed64();
                magic = tinput.ReadFixed32();
            }

            if (magic != 0xFC0F0000)
            {
                throw new IOException("Not an FFC resource - missing magic number");
            }

            // read layout, hashed length, and parsed options
            stream.Seek(contentLength, SeekOrigin.Begin);
            try
            {
                using (var input = new CodedInputStream(stream, leaveOpen: true))
                {
                    layout = input.ReadBytes();
                    // The hash covers everything up to and including the layout, but not the
                    // options, since the options hold the hash itself.
                    hashedLength = input.Position;
                    // Options are stored as a length-delimited blob, so they are parsed from the
                    // extracted bytes rather than from the stream directly.
                    options = Protobuf.Options.Parser.ParseFrom(input.ReadBytes());
                }
            }
            catch (InvalidProtocolBufferException e)
            {
                throw new IOException("Not a well-formed FFC resource; has the magic number, but could not read layout/options section", e);
            }
        }


        /// <summary>
        /// Validate the hash of the stream using the <a href="https://msdn.microsoft.com/en-us/library/system.security.cryptography.sha256">SHA-256</a>
        /// cryptographic hash function.
        /// </summary>
        /// <exception cref="InvalidDataException">Hash values did not match.</exception>
        public void ValidateHash()
        {
            var computedHash = ComputeHashBytes();

            // ByteString equality compares contents, not references.
            if (!HashBytes.Equals(computedHash))
            {
                throw new InvalidDataException("FFC hash validation failed; expected " + Hash + " but computed " + computedHash.ToHex());
            }
        }

        /// <summary>
        /// Compute and return the hash of the stream using the <a href="https://msdn.microsoft.com/en-us/library/system.security.cryptography.sha256">SHA-256</a>
        /// cryptographic hash function.
        /// </summary>
        /// <returns>A SHA-256 computed hash as a protocol buffers <see cref="ByteString"/> (little endian ordered word array).</returns>
        public ByteString ComputeHashBytes()
        {
            // Moves the stream position to hashedLength, so callers must Seek again before reading
            // blocks.
            using (var sha256 = SHA256.Create())
            {
                stream.Seek(0, SeekOrigin.Begin);
                int toRead = 4096;
                long left = hashedLength;
                byte[] swapBuffer = new byte[toRead];
                int nRead;

                do
                {
                    nRead = toRead;
                    // Reads at most 4096 bytes per pass and never past hashedLength.
                    if (nRead > left)
                    {
                        nRead = (int)left;
                    }

                    nRead = stream.Read(swapBuffer, 0, nRead);
                    left -= nRead;
                    if (nRead > 0)
                    {
                        // process chunk
                        sha256.TransformBlock(swapBuffer, 0, nRead, null, 0);
                    }
                }
                while (nRead > 0 && left > 0);

                // A stream shorter than hashedLength cannot be hashed and is rejected rather than
                // hashed partially.
                if (left > 0)
                {
                    throw new EndOfStreamException("Unexpected end of stream while computing hash");
                }

                // A zero-length final block finishes the hash over the bytes already fed in.
                sha256.TransformFinalBlock(swapBuffer, 0, 0);
                return ByteString.CopyFrom(sha256.Hash);
            }
        }

        /// <summary>
        /// Validates the FFC resource signature using the HMAC SHA-256 cryptographic
        /// hash/message authentication code. This should only be called for valid
        /// signed streams (see <see cref="HasSignature"/>).
        /// </summary>
        /// <param name="key">The key used for validating to HMAC signature.</param>
        /// <param name="computeHash">
        /// Whether or not the signature validation should also compute/validate the
        /// hash of the FFC resource by calling <see cref="ValidateHash()"/>. If the caller
        /// has already validated the hash, it may call this method with
        /// <c>computeHash=false</c>.</param>
        /// <exception cref="InvalidOperationException">Stream is not signed; <see cref="HasSignature"/> is <c>false</c>.</exception>
        /// <exception cref="InvalidDataException">FFC resource hash or HMAC signature validation failed.</exception>
        public void ValidateSignature(byte[] key, bool computeHash = true)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (!HasSignature)
            {
                throw new InvalidOperationException("FFC resource is not signed");
            }

            // if cryptographic strength is necessary, the hash needs to be computed anyway
            if (computeHash)
            {
                ValidateHash();
            }

            CheckSignature(key);
        }

        /// <summary>
        /// The signature is an HMAC-SHA256 over the stored hash bytes, not over the file content.
        /// </summary>
        private void CheckSignature(byte[] key)
        {
            var sigOptions = options.Signature;
            ByteString sig;
            using (var hmac = new HMACSHA256(key))
            {
                sig = ByteString.CopyFrom(hmac.ComputeHash(options.HashSha256.ToByteArray()));
            }

            if (!sig.Equals(sigOptions.HmacSha256))
            {
                throw new InvalidDataException("FFC signature validation failed; expected " + sigOptions.HmacSha256.ToHex() + " but computed " + sig.ToHex());
            }
        }

        /// <summary>
        /// Get the compression scheme for this stream; may be <see cref="Protobuf.CompressionScheme.None"/>.
        /// </summary>
        public Protobuf.CompressionScheme CompressionScheme
        {
            get
            {
                return options.CompressionScheme;
            }
        }

        /// <summary>
        /// Get a string value for the hash of the underlying stream.
        /// </summary>
        public string Hash
        {
            get
            {
                return hash;
            }
        }

        /// <summary>
        /// Get the hash of the underlying stream as a protocol buffers
        /// <see cref="ByteString"/> (little endian ordered word array).
        /// </summary>
        public ByteString HashBytes
        {
            get
            {
                return options.HashSha256;
            }
        }

        /// <summary>
        /// Get the type of credential provider for this underlying stream.
        /// Types are "Id" (<see cref="Protobuf.Options.Types.Type.Id"/>),
        /// "Qualification" (<see cref="Protobuf.Options.Types.Type.Qualification"/>),
        /// and "Group" (<see cref="Protobuf.Options.Types.Type.Group"/>).
        /// </summary>
        public string Type
        {
            get
            {
                return options.Type;
            }
        }

        /// <summary>
        /// The identity, qualification, or group of this configuration.
        /// </summary>
        public string Identity
        {
            get
            {
                return options.Identity;
            }
        }

        /// <summary>
        /// The list of identity references that are included in this configuration.
        /// </summary>
        public List<Protobuf.IdentityRef> IdentityRefs
        {
            get
            {
                // Returns clones so callers cannot change this reader's options.
                return options.IdentityRefs.Select(ir => ir.Clone()).ToList();
            }
        }

        /// <summary>
        /// Whether or not this stream is cryptographically signed.
        /// </summary>
        public bool HasSignature
        {
            get
            {
                return options.Signature != null;
            }
        }

        /// <summary>
        /// The signature key ID, if this stream is signed; otherwise
        /// it will return <c>null</c>.
        /// </summary>
        public string SignatureKeyId
        {
            get
            {
                return options.Signature?.KeyId;
            }
        }

        /// <summary>
        /// Get the current signature options, if this stream is signed;
        /// otherwise it will return <c>null</c>.
        /// </summary>
        public Protobuf.SignatureOptions Signature
        {
            get
            {
                var opts = options.Signature;
                if (opts == null)
                {
                    return null;
                }

                // Copy constructor, so the caller gets an independent copy.
                return new Protobuf.SignatureOptions(opts);
            }
        }

        /// <summary>
        /// Whether or not this stream is cryptographically encrypted.
        /// </summary>
        public bool HasEncryption
        {
            get
            {
                return options.Encryption != null;
            }
        }

        /// <summary>
        /// The encryption key ID, if this stream is encrypted; otherwise
        /// it will return <c>null</c>.
        /// </summary>
        public string EncryptionKeyId
        {
            get
            {
                return options.Encryption?.KeyId;
            }
        }

        /// <summary>
        /// Get the current encryption options, if this stream is encrypted;
        /// otherwise it will return <c>null</c>.
        /// </summary>
        public Protobuf.EncryptionOptions Encryption
        {
            get
            {
                var opts = options.Encryption;
                if (opts == null)
                {
                    return null;
                }

                return new Protobuf.EncryptionOptions(opts);
            }
        }

        /// <summary>
        /// Get the length of the stream without including the hash and
        /// option trailer information at the end.
        /// </summary>
        public long ContentLength
        {
            get { return contentLength; }
        }

        /// <summary>
        /// Get layout information about the configuration blocks in the stream.
        /// This is not usually interesting to callers. Each block in the layout
        /// specifies the location of a configuration block, the size of the block
        /// on disk, and the logical length of the block if it were decompressed.
        /// </summary>
        public ByteString Layout
        {
            get { return layout; }
        }

        /// <summary>
        /// Get the entire set of <see cref="Protobuf.Options"/> from this stream.
        /// </summary>
        public Protobuf.Options Options
        {
            get
            {
                return options.Clone();
            }
        }

        /// <summary>
        /// Initialize decryption on a encrypted stream using <a href="https://en.wikipedia.org/wiki/Advanced_Encryption_Standard">AES</a>
        /// with the given key. The SHA-256 hash of the key is validated against
        /// the key hash stored in this stream, which prevents wrong key use.
        /// This method should be called once before any reads, if the stream is encrypted.
        /// </summary>
        /// <param name="key">The key that will be used to decrypt files from this stream using <a href="https://en.wikipedia.org/wiki/Advanced_Encryption_Standard">AES</a>.</param>
        /// <returns>AES encryption parameters to be used for decryption if the stream is encrypted; otherwise <c>null</c>.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Key size was invalid for AES.</exception>
        /// <exception cref="UnauthorizedAccessException">The hash of the given key did not match the key hash of this stream.</exception>
        public AesManaged InitDecryption(byte[] key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            var encOptions = options.Encryption;
            if (encOptions == null)
            {
                return null;
            }

            AesManaged aes = null;
            bool success = false;
            try
            {
                aes = new AesManaged()
                {
                    Padding = PaddingMode.Zeros,
                    KeySize = 128,
                    IV = encOptions.IV.ToByteArray()
                };

                // The length check runs before the key is assigned, so a bad size raises this
                // exception instead of the one the Key setter would throw.
                if (!aes.ValidKeySize(key.Length * 8))
                {
                    throw new ArgumentOutOfRangeException(nameof(key), "Invalid key size; try 128/192/256 bits (32/48/64 bytes)");
                }

                aes.Key = key;

                using (var hash = SHA256.Create())
                {
                    // The key is accepted only if its SHA-256 matches the stored key hash, so a
                    // wrong key fails here instead of producing garbage output.
                    if (!ByteString.CopyFrom(hash.ComputeHash(key)).Equals(encOptions.KeyHashSha256))
                    {
                        throw new UnauthorizedAccessException("Invalid key for key id '" + encOptions.KeyId + "'");
                    }
                }

                success = true;
                return aes;
            }
            finally
            {
                if (!success)
                {
                    // Disposes the AesManaged on any failure so it does not leak.
                    aes?.Dispose();
                }
            }
        }

        /// <summary>
        /// Seek to the given offset in the stream. Generally this should happen before
        /// each read when using one of the <see cref="ReadBlock()"/> overloads.
        /// </summary>
        /// <param name="offset">The offset to seek in the stream.</param>
        /// <exception cref="ObjectDisposedException">The reader has been disposed.</exception>
        public void Seek(long offset)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("FastConfigBlockReader");
            }

            // optimization if seek offset == current
            if (stream.Position == offset)
            {
                return;
            }

            stream.Seek(offset, SeekOrigin.Begin);
            lastSeek = offset;
        }

        /// <summary>
        /// Reads a length-prefixed block from the underlying stream. Generally, <see cref="Seek(long)"/>
        /// should be called before reads to position the stream to read the desired
        /// block. The block is returned as stored, without decompression or decryption.
        /// </summary>
        /// <returns>A byte array holding the stored bytes of the block.</returns>
        /// <exception cref="ObjectDisposedException">The reader has been disposed.</exception>
        /// <exception cref="InvalidOperationException">This method was called before <see cref="Seek(long)"/>.</exception>
        public byte[] ReadBlock()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("FastConfigBlockReader");
            }

            if (lastSeek == -1)
            {
                throw new InvalidOperationException("Seek before ReadBlock");
            }
            // Returns the stored bytes of one block; pass them to BlockUtils.UnpackBlock with the
            // matching decryptor to get the payload.
            return BlockUtils.ReadLengthPrefixed(stream);
        }

        /// <summary>
        /// Reads a length-delimited message at the current position. This should only be used
        /// when <see cref="CompressionScheme"/> is <see cref="Protobuf.CompressionScheme.None"/>
        /// and <see cref="HasEncryption"/> is <c>false</c>. 
        /// </summary>
        /// <returns>The message parsed from the stream.</returns>
        /// <exception cref="ObjectDisposedException">The reader has been disposed.</exception>
        /// <exception cref="InvalidOperationException">The method was called before seeking to a current location.</exception>
        public T ReadBlock<T>(MessageParser<T> parser) where T: IMessage<T>
        {
            if (disposed)
            {
                throw new ObjectDisposedException("FastConfigBlockReader");
            }

            if (lastSeek == -1)
            {
                throw new InvalidOperationException("Seek before ReadBlock");
            }
            // Reads a varint length prefix, unlike the fixed 4-byte prefix that ReadBlock()
            // expects.
            return parser.ParseDelimitedFrom(stream);
        }
    }
}
