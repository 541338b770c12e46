/*
 * Reads licence information from the database named by the stored connection string, using a new
 * DAL from DataAccessFactory on each call and returning its result unchanged.
 */
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    internal class DatabaseLicenceReader : ILicenceReader
    {
        private readonly string connectionString;

        public DatabaseLicenceReader(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public LicenceInformation GetLicence()
        {
            var licenceDal = DataAccessFactory.CreateLicenceDal(this.connectionString);
            return licenceDal.GetLicenceInformation();
        }
    }
}
