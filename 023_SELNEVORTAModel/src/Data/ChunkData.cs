using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Google.Protobuf;

namespace SELNEVO.RTA.Model.Data
{
    /// <summary>
    /// The packed (possibly compressed) bytes of one serialized data message, with the channels
    /// it holds. It is decoded only when asked, so chunks can be kept compactly.
    /// </summary>
    public sealed class ChunkData
    {
        public ChunkData(ReadOnlyMemory<byte> packed, int unpackedLength, Compression compression, IReadOnlyList<uint> channelIds)
        {
            Packed = packed;
            UnpackedLength = unpackedLength;
            Compression = compression;
            ChannelIds = channelIds ?? throw new ArgumentNullException(nameof(channelIds));
        }

        public ReadOnlyMemory<byte> Packed { get; }

        public int UnpackedLength { get; }

        public Compression Compression { get; }

        public IReadOnlyList<uint> ChannelIds { get; }

        /// <summary>
        /// Serializes and packs a message.
        /// </summary>
        public static ChunkData Encode(IMessage message, IReadOnlyList<uint> channelIds, Compression compression)
        {
            var unpacked = message.ToByteArray();
            switch (compression)
            {
                case Compression.None:
                    return new ChunkData(unpacked, unpacked.Length, compression, channelIds);
                case Compression.Brotli:
                {
                    var packed = new byte[BrotliEncoder.GetMaxCompressedLength(unpacked.Length)];
                    if (!BrotliEncoder.TryCompress(unpacked, packed, out var written))
                        throw new InvalidOperationException("Brotli compression failed");
                    return new ChunkData(new ReadOnlyMemory<byte>(packed, 0, written), unpacked.Length, compression, channelIds);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(compression), compression, "Unsupported compression");
            }
        }

        /// <summary>
        /// Unpacks and parses the message.
        /// </summary>
        public T Decode<T>(MessageParser<T> parser) where T : IMessage<T>
        {
            switch (Compression)
            {
                case Compression.None:
                    return parser.ParseFrom(Packed.Span);
                case Compression.Brotli:
                {
                    var pool = ArrayPool<byte>.Shared;
                    var unpacked = pool.Rent(UnpackedLength);
                    try
                    {
                        if (!BrotliDecoder.TryDecompress(Packed.Span, unpacked.AsSpan(0, UnpackedLength), out var written) || written != UnpackedLength)
                            throw new InvalidDataException($"Packed data does not unpack to {UnpackedLength} bytes");
                        return parser.ParseFrom(unpacked, 0, UnpackedLength);
                    }
                    finally
                    {
                        pool.Return(unpacked);
                    }
                }
                default:
                    throw new InvalidDataException($"Unknown compression {(int)Compression}");
            }
        }
    }
}
