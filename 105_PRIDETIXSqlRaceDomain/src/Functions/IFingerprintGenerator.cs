/*
 * Produces string fingerprints either for any object or for a string value.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFingerprintGenerator
    {
        string GenerateFingerprintFor(object obj);
        string GenerateFingerprintForString(string value);
    }
}
