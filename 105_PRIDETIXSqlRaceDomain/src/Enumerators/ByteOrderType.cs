/*
 * Byte order choice; BigEndian is 0 and LittleEndian is 1.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    public enum ByteOrderType : int
    {
        BigEndian,

        LittleEndian,
    }
}
