/*
 * Compress returns a new array; Decompress fills a caller-sized destination array.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface IDataCompressor
    {
        void Decompress(byte[] data, byte[] destination);
        byte[] Compress(byte[] item);
    }
}
