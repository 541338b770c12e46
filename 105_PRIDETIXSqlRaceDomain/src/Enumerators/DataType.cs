/*
 * Numeric encodings for a sample, numbered from 0 in declaration order.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    public enum DataType : byte
    {
        Unsigned8Bit = 0,
        Signed8Bit,
        Unsigned16Bit,
        Signed16Bit,
        Unsigned32Bit,
        Signed32Bit,
        FloatingPoint32Bit,
    }
}
