using System.IO;
using System.IO.Compression;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// Compresses a slot's bytes with Deflate into a persistence buffer, and inflates them back
    /// into the slot.
    /// </summary>
    internal sealed class DataCompressorV2 : IDataCompressorV2
    {
        public void Compress(byte[] item, PersistenceBuffer buffer)
        {
            using var compressed = new MemoryStream();
            using (var deflate = new DeflateStream(compressed, CompressionLevel.Fastest, true))
            {
                deflate.Write(item, 0, item.Length);
            }

            var length = (int)compressed.Length;
            buffer.EnsureCapacity(length);
            compressed.Position = 0;
            compressed.Read(buffer.Data, 0, length);
            buffer.Length = length;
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
