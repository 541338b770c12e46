/*
 * Value kinds a session item can hold, from Bool (0) to ByteArray (5).
 */
namespace PRIDETIX.SqlRace.Domain
{
    public enum SessionItemType
    {
        Bool = 0,
        Long = 1,
        Double = 2,
        DateTime = 3,
        String = 4,
        ByteArray = 5
    }
}
