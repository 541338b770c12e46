/*
 * Serialize splits a SynchroDataArray into data and delta bytes; Deserialize fills a given array
 * from both, and needs the uncompressed length and DataType.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Synchro;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISynchroDataArraySerializer
    {
        void Deserialize(byte[] data, int uncompressedDataLength, byte[] deltas, DataType dataType, SynchroDataArray array);
        void Serialize(SynchroDataArray array, out byte[] data, out byte[] deltas);
    }
}
