/*
 * Sample selection modes numbered 0 to 3: First, Minimum, Mean, Maximum.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    public enum SampleModeType : int
    {
        First,
        Minimum,
        Mean,
        Maximum,
    }
}
