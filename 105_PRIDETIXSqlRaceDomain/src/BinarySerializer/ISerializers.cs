/*
 * Declares the serializer contracts. Writers take an object and an IBinaryWriterEx, and readers
 * take an IBinaryReaderEx and hand back the object through an out parameter.
 */
namespace PRIDETIX.SqlRace.Domain.BinarySerializer
{
    internal interface ISerializer<T>
    {
        void WriteValues(T obj, IBinaryWriterEx rdr);
    }

    internal interface IBinarySerializer<T> : ISerializer<T>
    {
        T Deserialize(IBinaryReaderEx rdr);
        void Serialize(T obj, IBinaryWriterEx wrt);
    }

    internal interface IDeserializer<T>
    {
        void ReadValues(out T obj, IBinaryReaderEx rdr);
    }

    /// <summary>
    /// The class constraint on TArgs means only reference types can be passed as extra arguments.
    /// </summary>
    internal interface IDeserializer2<T, TArgs> where TArgs : class
    {
        void ReadValues(out T obj, IBinaryReaderEx reader, TArgs args);
    }
}
