/*
 * Converts values of T to and from whole byte arrays.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISerializer<T>
    {
        T Deserialize(byte[] data);
        byte[] Serialize(T item);
    }
}
