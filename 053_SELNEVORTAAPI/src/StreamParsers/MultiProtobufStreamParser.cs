using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using SELNEVO.RTA.Model.Data;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// A stream parser for a series of varint length-delimited protobuf messages.
	/// </summary>
	internal sealed class MultiProtobufStreamParser<T> : ProtobufStreamParserBase<T>, IMultiResultStreamParser<T> where T : IMessage<T>
	{
		/// <summary>
		/// Kept as well as passed to the base, so the reader rents and returns its message buffers
		/// from the same pool.
		/// </summary>
		private readonly ArrayPool<byte> pool;

		public IEnumerable<string> MediaTypes
		{
			get
			{
				yield return Model.Net.MediaTypes.DelimitedProtobuf;
			}
		}

		public static MultiProtobufStreamParser<T> Of(MessageParser<T> parser)
		{
			return new MultiProtobufStreamParser<T>(parser, ArrayPool<byte>.Shared);
		}

		public MultiProtobufStreamParser(MessageParser<T> parser, ArrayPool<byte> pool) : base(parser, pool)
		{
			this.pool = pool;
		}

		/// <summary>
		/// Returns at once without reading. Messages are read later through the reader, which takes
		/// ownership of the stream.
		/// </summary>
		public IRTADataReader<T> ReadStream(Stream stream, string mediaType, CancellationToken cancellationToken)
		{
			return new StreamDataReader(this, stream);
		}

		private sealed class StreamDataReader : IRTADataReader<T>
		{
			private readonly MultiProtobufStreamParser<T> owner;
			private readonly Stream stream;
			/// <summary>
			/// The prefix is read one byte at a time through this buffer, so no byte past the
			/// prefix is consumed.
			/// </summary>
			private readonly byte[] oneByte = new byte[1];

			public StreamDataReader(MultiProtobufStreamParser<T> owner, Stream stream)
			{
				this.owner = owner;
				this.stream = stream;
			}

			public void Dispose()
			{
				stream.Dispose();
			}

			/// <summary>
			/// Returns null at a clean end of stream (between messages).
			/// </summary>
			public async Task<T> ReadAsync(CancellationToken cancellationToken)
			{
				// Varint length prefix, at most 5 bytes for a 32-bit length.
				int length = 0;
				// Each byte adds 7 bits, low group first; for example bytes 0xAC 0x02 give 0x2C |
				// (2 << 7) = 300.
				for (int shift = 0; ; shift += 7)
				{
					// Shifts 0, 7, 14, 21 and 28 allow five bytes; a sixth continuation byte is
					// rejected.
					if (shift > 28)
						throw new RTADataException("Response message length prefix is malformed");

					var read = await stream.ReadAsync(oneByte, 0, 1, cancellationToken).ConfigureAwait(false);
					// End of stream before the first prefix byte is the normal end; inside a
					// prefix it means truncation.
					if (read == 0)
					{
						if (shift == 0)
							return default;

						throw new RTADataException("Response is truncated (within a message length prefix)");
					}

					length |= (oneByte[0] & 0x7f) << shift;
					if ((oneByte[0] & 0x80) == 0)
						break;
				}

				SerializationUtils.SanityCheckChunkLengths(length, length);

				// Rent may return a larger array; only the first length bytes are filled and
				// parsed.
				var buffer = owner.pool.Rent(length);
				try
				{
					int offset = 0;
					// A stream read may return fewer bytes than asked for, so the loop continues
					// until the whole message is in.
					while (offset < length)
					{
						var read = await stream.ReadAsync(buffer, offset, length - offset, cancellationToken).ConfigureAwait(false);
						if (read == 0)
							throw new RTADataException($"Response message is shorter ({offset} bytes) than its prefixed length ({length} bytes)");

						offset += read;
					}

					return owner.ParsePacked(buffer, length, length, Compression.None);
				}
				finally
				{
					// Returned only after ParsePacked has finished, and also when reading or
					// parsing throws.
					owner.pool.Return(buffer);
				}
			}
		}
	}
}
