/*
 * Compressor variant that writes compressed output into a PersistenceBuffer instead of returning a
 * new array.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface IDataCompressorV2
    {
        void Decompress(byte[] data, byte[] destination);
        void Compress(byte[] item, PersistenceBuffer buffer);
    }
}
