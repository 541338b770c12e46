using System;
using System.Buffers;
using System.IO.Compression;
using Google.Protobuf;
using SELNEVO.RTA.Model.Data;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// Common part of the protobuf parsers: unpacks a payload as its compression says and parses
	/// one message from it.
	/// </summary>
	internal abstract class ProtobufStreamParserBase<T> where T : IMessage<T>
	{
		private readonly MessageParser<T> parser;
		private readonly ArrayPool<byte> pool;

		protected ProtobufStreamParserBase(MessageParser<T> parser, ArrayPool<byte> pool)
		{
			this.parser = parser ?? throw new ArgumentNullException(nameof(parser));
			this.pool = pool ?? throw new ArgumentNullException(nameof(pool));
		}

		/// <summary>
		/// Parses the message held in the first <paramref name="packedLength"/> bytes of
		/// <paramref name="buffer"/>; the buffer may be reused once this returns.
		/// </summary>
		protected T ParsePacked(byte[] buffer, int packedLength, int unpackedLength, Compression compression)
		{
			try
			{
				switch (compression)
				{
					case Compression.None:
						return parser.ParseFrom(buffer, 0, packedLength);
					case Compression.Brotli:
					{
						var unpacked = pool.Rent(unpackedLength);
						try
						{
							if (!BrotliDecoder.TryDecompress(buffer.AsSpan(0, packedLength), unpacked.AsSpan(0, unpackedLength), out var written) || written != unpackedLength)
								throw new RTADataException($"Response chunk does not unpack to the {unpackedLength} bytes indicated in the chunk header");

							return parser.ParseFrom(unpacked, 0, unpackedLength);
						}
						finally
						{
							pool.Return(unpacked);
						}
					}
					default:
						throw new RTADataException($"Response chunk uses unknown compression {(int)compression}");
				}
			}
			catch (InvalidProtocolBufferException ex)
			{
				throw new RTADataException($"Response message ({packedLength} bytes) cannot be parsed", ex);
			}
		}
	}
}
