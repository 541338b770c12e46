/*
 * Like ISerializer, except that Serialize writes into a PersistenceBuffer rather than returning
 * bytes.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISerializerV2<T>
    {
        T Deserialize(byte[] data);
        void Serialize(T item, PersistenceBuffer buffer);
    }
}
