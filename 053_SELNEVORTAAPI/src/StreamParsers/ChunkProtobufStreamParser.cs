/*
 * Reads a response stream as a series of length-prefixed chunks and turns each chunk into a
 * protobuf message of type T. ReadStream wraps the stream in a reader, and each ReadAsync call
 * pulls one chunk: a 4-byte header length, a ChunkTransferHeader with packed and unpacked sizes
 * and a compression delta, then the packed bytes. Those bytes go to the base class's ParsePacked
 * along with the current compression value. Buffers come from the pool given to the constructor
 * and go back before each call ends. The compression value carries over from chunk to chunk within
 * one reader, so a stream's chunks must be read in order through that reader.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SELNEVO.RTA.API.Net;
using SELNEVO.RTA.Model;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Net.Chunks;

namespace SELNEVO.RTA.API.StreamParsers
{
    /// <summary>
    /// A stream parser that parses streaming protobuf messages, but includes lengths in the messages
    /// to decode the stream.
    /// </summary>
    internal sealed class ChunkProtobufStreamParser<T> : ProtobufStreamParserBase<T>, IMultiResultStreamParser<T> where T : IMessage<T>
    {
        private readonly ArrayPool<byte> pool;

        public IEnumerable<string> MediaTypes
        {
            get
            {
                yield return "application/vnd.mat.protobuf+chunked";
            }
        }

        public static ChunkProtobufStreamParser<T> Of(MessageParser<T> parser)
        {
            // Uses the process-wide shared array pool, so the header and packed buffers of every
            // reader built this way come from the same place.
            return new ChunkProtobufStreamParser<T>(parser, ArrayPool<byte>.Shared);
        }

        public ChunkProtobufStreamParser(MessageParser<T> parser, ArrayPool<byte> pool) : base(parser, pool)
        {
            this.pool = pool ?? throw new ArgumentNullException(nameof(pool));
        }
        
        public IRTADataReader<T> ReadStream(Stream stream, string mediaType, CancellationToken cancellationToken)
        {
            // Each response gets a new reader, so the running compression value starts at zero for
            // every stream.
            return new StreamDataReader(pool, stream, ParsePacked);
        }
        
        private sealed class StreamDataReader : IRTADataReader<T>
        {
            private readonly ArrayPool<byte> pool;
            private readonly Stream stream;
            private readonly Func<byte[], int, int, Compression, T> parser;
            /// <summary>
            /// Running compression value: each chunk header carries only a change that is added to
            /// this total, e.g. deltas 2, 0 and -1 on three chunks give compressions 2, 2 and 1.
            /// </summary>
            private int lastCompressionHeader;

            public StreamDataReader(ArrayPool<byte> pool, Stream stream, Func<byte[], int, int, Compression, T> parser)
            {
                this.pool = pool;
                this.stream = stream;
                this.parser = parser;
            }

            public void Dispose()
            {
                stream.Dispose();
            }

#pragma warning disable CS8603 // Possible null reference return.
            /// <summary>
            /// Returns default (null for a reference type) only when the stream ends exactly on a
            /// chunk boundary; a stream that ends inside any part of a chunk throws
            /// RTADataException instead.
            /// </summary>
            public async Task<T> ReadAsync(CancellationToken cancellationToken)
            {
                // Read the 4-byte length of the chunk header
                byte[] prefixBuffer = new byte[4];
                int prefixOffset = 0;

                // A stream read may return fewer bytes than requested, so this loop and the two
                // below keep reading until their part is complete.
                while (prefixOffset < prefixBuffer.Length)
                {
                    var read = await stream.ReadAsync(prefixBuffer, prefixOffset, prefixBuffer.Length - prefixOffset, cancellationToken).ConfigureAwait(false);
                    if (read == 0)
                    {
                        // We're at the end of the stream.
                        if (prefixOffset == 0)
                            return default;

                        throw new RTADataException("Response is truncated or malformed (expected 4-byte chunk header length prefix)");
                    }

                    prefixOffset += read;
                }

                int lengthOfHeader = SerializationUtils.ReadFixedLength(prefixBuffer);
                // The length is checked here because it is next used as a rent size and a read
                // bound.
                SerializationUtils.SanityCheckHeaderLength(lengthOfHeader);
                
                // Rent may hand back a longer array than requested, so the reads and the parse are
                // bounded by lengthOfHeader rather than by the array's length.
                var headerBuffer = pool.Rent(lengthOfHeader);
                ChunkTransferHeader header;
                try
                {
                    prefixOffset = 0;
                    while (prefixOffset < lengthOfHeader)
                    {
                        var read = await stream.ReadAsync(headerBuffer, prefixOffset, lengthOfHeader - prefixOffset, cancellationToken).ConfigureAwait(false);

                        if (read == 0)
                            throw new RTADataException($"Response chunk header is shorter ({prefixOffset} bytes) than prefixed length ({lengthOfHeader} bytes); likely to be a server error during the response");

                        prefixOffset += read;
                    }

                    try
                    {
                        header = ChunkTransferHeader.Parser.ParseFrom(headerBuffer, 0, lengthOfHeader);
                    }
                    catch (InvalidProtocolBufferException ex)
                    {
                        throw new RTADataException($"Response chunk header ({lengthOfHeader} bytes) cannot be parsed", ex);
                    }
                }
                finally
                {
                    // The header buffer returns to the pool whether parsing succeeded or threw;
                    // only the parsed header is used after this point.
                    pool.Return(headerBuffer);
                }

                int pack = header.PackedLength;
                int unpack = header.UnpackedLength;

                SerializationUtils.SanityCheckChunkLengths(pack, unpack);

                var packedBuffer = pool.Rent(pack);
                try
                {
                    // These kinds of responses with a known length of the packed thing are so much easier :-)
                    prefixOffset = 0;
                    while (prefixOffset < pack)
                    {
                        var read = await stream.ReadAsync(packedBuffer, prefixOffset, pack - prefixOffset, cancellationToken).ConfigureAwait(false);

                        if (read == 0)
                            throw new RTADataException($"Response chunk packed data is shorter ({prefixOffset} bytes) than indicated in the chunk header ({pack} bytes); likely to be a serialization error or server error during the response");

                        prefixOffset += read;
                    }

                    // Interlocked.Add stores the new total and returns it, and that total is the
                    // compression for this chunk.
                    var compression = (Compression)(Interlocked.Add(ref lastCompressionHeader, header.CompressionDelta));

                    // Both lengths are passed explicitly because packedBuffer can be longer than
                    // pack bytes; the buffer is returned to the pool once the parser returns.
                    var result = parser.Invoke(packedBuffer, pack, unpack, compression);

                    return result;
                }
                finally
                {
                    pool.Return(packedBuffer);
                }
            }
#pragma warning restore CS8603 // Possible null reference return.
        }
    }
}
