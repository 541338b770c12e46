/*
 * Adds, fetches and deletes licence data; the getter returns a single LicenceInformation.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal interface ILicenceDal
    {
        void Add(LicenceInformation licence);
        LicenceInformation GetLicenceInformation();
        void DeleteLicence();
    }
}
