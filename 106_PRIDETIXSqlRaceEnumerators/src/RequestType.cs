/*
 * Byte-backed kinds valued 0 to 9 in order, with Unknown at 255.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum RequestType : byte
{
    SpecifiedTimestampData,
    PeriodicData,
    Samples,
    Statistics,
    FunctionSamples,
    GetFuture,
    GetPrevious,
    GetAbsolute,
    FixedNumber,
    SpecificNumber,
    Unknown = 255
}
