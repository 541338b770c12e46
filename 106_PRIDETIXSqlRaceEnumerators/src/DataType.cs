namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Stored as a byte; the member order fixes each underlying value, so new members go at the end.
/// </summary>
public enum DataType : byte
{
    Unsigned8Bit,
    Signed8Bit,
    Unsigned16Bit,
    Signed16Bit,
    Unsigned32Bit,
    Signed32Bit,
    FloatingPoint32Bit,
    TripleFloatingPoint32Bit,
    Double64Bit,
    // Name that 105's file loader and 019 use, with the stored value of Double64Bit.
    Double = Double64Bit
}
