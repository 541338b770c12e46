/*
 * Request kinds stored as bytes; Unknown and SpecifiedTimestampData both equal 0, so they compare
 * equal.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    internal enum RequestType : byte 
    {
        Unknown = 0,
        #pragma warning disable 1591
        SpecifiedTimestampData = 0,
        #pragma warning restore 1591
        PeriodicData = 1,
        Samples = 2,
        Statistics = 3,
    }
}
