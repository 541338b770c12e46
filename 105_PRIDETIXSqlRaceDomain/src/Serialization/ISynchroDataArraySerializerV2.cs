/*
 * Variant whose Serialize writes data and deltas into two PersistenceBuffers instead of out
 * arrays; Deserialize has the same signature as in ISynchroDataArraySerializer.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Synchro;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISynchroDataArraySerializerV2
    {
        void Deserialize(byte[] data, int uncompressedDataLength, byte[] deltas, DataType dataType, SynchroDataArray array);
        void Serialize(SynchroDataArray array, PersistenceBuffer data, PersistenceBuffer deltas);
    }
}
