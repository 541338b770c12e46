/*
 * Byte codes for linear and bilinear maps, plain or per lap.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal enum MapType : byte
    {
        Linear = 0,
        Bilinear = 1,
        LapLinear = 2,
        LapBilinear = 3
    }
}
