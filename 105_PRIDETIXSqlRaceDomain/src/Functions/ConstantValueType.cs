/*
 * Whether a constant holds a Number (0) or a String (1).
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    public enum ConstantValueType
    {
        Number = 0,
        String = 1
    }
}
