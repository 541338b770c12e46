/*
 * Validates a UTC string and returns the resulting string through an out parameter.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal interface IUtcValidator
    {
        bool Validate(string inputUtcString, out string utcString);
    }
}
