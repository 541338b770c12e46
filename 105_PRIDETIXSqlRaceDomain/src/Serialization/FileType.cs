/*
 * Ushort file type code; Session, 0x02, is the only value defined.
 */
namespace PRIDETIX.SqlRace.Domain.Serialization
{
    public enum FileType : ushort
    {
        Session = 0x02
    }
}
