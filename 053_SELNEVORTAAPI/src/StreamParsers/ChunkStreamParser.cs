using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SELNEVO.RTA.Model.Data;
using SELNEVO.RTA.Model.Net.Chunks;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// A stream parser that returns the chunks of a chunked protobuf response still packed, with
	/// their time span and channels, so they can be kept without being decoded.
	/// </summary>
	internal sealed class ChunkStreamParser : IMultiResultStreamParser<Chunk>
	{
		/// <summary>
		/// May be null: the packed bytes of each chunk are then held in a new array.
		/// </summary>
		private readonly MemoryPool<byte> chunkPool;

		public static ChunkStreamParser Create(MemoryPool<byte> chunkPool)
		{
			return new ChunkStreamParser(chunkPool);
		}

		private ChunkStreamParser(MemoryPool<byte> chunkPool)
		{
			this.chunkPool = chunkPool;
		}

		public IEnumerable<string> MediaTypes
		{
			get
			{
				yield return Model.Net.MediaTypes.ChunkedProtobuf;
			}
		}

		public IRTADataReader<Chunk> ReadStream(Stream stream, string mediaType, CancellationToken cancellationToken)
		{
			return new ChunkReader(chunkPool, stream);
		}

		private sealed class ChunkReader : IRTADataReader<Chunk>
		{
			private readonly MemoryPool<byte> chunkPool;
			private readonly Stream stream;

			/// <summary>
			/// Chunk headers carry changes, not values: each chunk's start time is the previous
			/// chunk's start plus its delta, its duration the previous duration plus its delta, and
			/// its compression the previous compression plus its delta; all start at 0.
			/// </summary>
			private long startTime;
			private long duration;
			private int compression;

			public ChunkReader(MemoryPool<byte> chunkPool, Stream stream)
			{
				this.chunkPool = chunkPool;
				this.stream = stream;
			}

			public void Dispose()
			{
				stream.Dispose();
			}

			/// <summary>
			/// Returns null at a clean end of stream (between chunks).
			/// </summary>
			public async Task<Chunk> ReadAsync(CancellationToken cancellationToken)
			{
				var prefix = new byte[4];
				if (!await ReadFullyAsync(prefix, 4, true, cancellationToken).ConfigureAwait(false))
					return null;

				var lengthOfHeader = SerializationUtils.ReadFixedLength(prefix);
				SerializationUtils.SanityCheckHeaderLength(lengthOfHeader);

				var headerBuffer = new byte[lengthOfHeader];
				await ReadFullyAsync(headerBuffer, lengthOfHeader, false, cancellationToken).ConfigureAwait(false);

				ChunkTransferHeader header;
				try
				{
					header = ChunkTransferHeader.Parser.ParseFrom(headerBuffer);
				}
				catch (InvalidProtocolBufferException ex)
				{
					throw new RTADataException($"Response chunk header ({lengthOfHeader} bytes) cannot be parsed", ex);
				}

				var pack = header.PackedLength;
				var unpack = header.UnpackedLength;
				SerializationUtils.SanityCheckChunkLengths(pack, unpack);

				Memory<byte> packed;
				if (chunkPool != null)
				{
					packed = chunkPool.Rent(pack).Memory.Slice(0, pack);
				}
				else
				{
					packed = new byte[pack];
				}

				var offset = 0;
				while (offset < pack)
				{
					var read = await stream.ReadAsync(packed.Slice(offset), cancellationToken).ConfigureAwait(false);
					if (read == 0)
						throw new RTADataException($"Response chunk packed data is shorter ({offset} bytes) than indicated in the chunk header ({pack} bytes); likely to be a serialization error or server error during the response");

					offset += read;
				}

				startTime += header.ChunkStartTimeDelta;
				duration += header.ChunkDurationDelta;
				compression += header.CompressionDelta;

				var data = new ChunkData(packed, unpack, (Compression)compression, header.ChannelIds.ToArray());
				return new Chunk(startTime, startTime + duration, data);
			}

			/// <summary>
			/// Reads exactly <paramref name="length"/> bytes; returns false if the stream ends before
			/// the first byte and that is allowed.
			/// </summary>
			private async Task<bool> ReadFullyAsync(byte[] buffer, int length, bool endAllowed, CancellationToken cancellationToken)
			{
				var offset = 0;
				while (offset < length)
				{
					var read = await stream.ReadAsync(buffer, offset, length - offset, cancellationToken).ConfigureAwait(false);
					if (read == 0)
					{
						if (offset == 0 && endAllowed)
							return false;

						throw new RTADataException($"Response is truncated or malformed (expected {length} bytes of chunk framing, got {offset})");
					}

					offset += read;
				}

				return true;
			}
		}
	}
}
