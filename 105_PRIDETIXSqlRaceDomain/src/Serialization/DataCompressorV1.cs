using System.IO;
using System.IO.Compression;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Compresses bytes with Deflate into a new array, and inflates them back into a given one.
    /// </summary>
    internal sealed class DataCompressorV1 : IDataCompressor
    {
        public byte[] Compress(byte[] item)
        {
            using var compressed = new MemoryStream();
            using (var deflate = new DeflateStream(compressed, CompressionLevel.Fastest, true))
            {
                deflate.Write(item, 0, item.Length);
            }

            return compressed.ToArray();
        }

        /// <summary>
        /// Fills the destination with the inflated bytes; it must be at least as long as the data
        /// that was compressed.
        /// </summary>
        public void Decompress(byte[] data, byte[] destination)
        {
            using var deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress);
            var offset = 0;
            int read;
            while (offset < destination.Length && (read = deflate.Read(destination, offset, destination.Length - offset)) > 0)
            {
                offset += read;
            }
        }
    }
}
