using System.Buffers.Binary;

namespace SELNEVO.RTA.API.StreamParsers
{
	/// <summary>
	/// Helpers for the length-prefixed chunk framing: a 4-byte little-endian header length, the
	/// chunk header, then the packed payload.
	/// </summary>
	internal static class SerializationUtils
	{
		/// <summary>
		/// Chunk headers hold a few numbers and the channel ids of one chunk.
		/// </summary>
		private const int MaxHeaderLength = 1024 * 1024;

		/// <summary>
		/// Same cap as the stream messages of the web socket session.
		/// </summary>
		private const int MaxChunkLength = 64 * 1024 * 1024;

		public static int ReadFixedLength(byte[] prefix)
		{
			return BinaryPrimitives.ReadInt32LittleEndian(prefix);
		}

		public static void SanityCheckHeaderLength(int lengthOfHeader)
		{
			if (lengthOfHeader < 0 || lengthOfHeader > MaxHeaderLength)
				throw new RTADataException($"Response chunk header length {lengthOfHeader} is out of range (0..{MaxHeaderLength})");
		}

		public static void SanityCheckChunkLengths(int packedLength, int unpackedLength)
		{
			if (packedLength < 0 || packedLength > MaxChunkLength)
				throw new RTADataException($"Response chunk packed length {packedLength} is out of range (0..{MaxChunkLength})");

			if (unpackedLength < 0 || unpackedLength > MaxChunkLength)
				throw new RTADataException($"Response chunk unpacked length {unpackedLength} is out of range (0..{MaxChunkLength})");
		}
	}
}
