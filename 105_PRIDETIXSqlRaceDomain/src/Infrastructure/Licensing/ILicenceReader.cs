/*
 * Single-method source of LicenceInformation.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal interface ILicenceReader
    {
        LicenceInformation GetLicence();
    }
}
