/*
 * Stream counterpart of ISerializer, reading and writing T directly.
 */
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface IStreamSerializer2<T>
    {
        T Deserialize(Stream stream);
        void Serialize(T item, Stream stream);
    }
}
