using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Licensing
{
    /// <summary>
    /// This is the implementation class for handling DAL side operations for <see cref="LicenceInformation"/>
    /// </summary>
    internal class LicenceDal: DataAccessBase, ILicenceDal
    {
        public LicenceDal(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Adds a new licence to the database.
        /// </summary>
        /// <param name="licence">The licence that will be added to the database.</param>
        public void Add(LicenceInformation licence)
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                dataHelper.AddParameter("pActiveTeam", System.Data.ParameterDirection.Input, System.Data.SqlDbType.NVarChar, licence.ActiveTeam);
                dataHelper.AddParameter("pLicenceData", System.Data.ParameterDirection.Input, System.Data.SqlDbType.VarBinary, licence.LicenceData);
                dataHelper.ExecuteNonQuery("prc_LicenceUpsert");
            }
        }

        /// <summary>
        /// Gets the licence information from the database
        /// </summary>
        /// <returns>
        /// Returns the available licence from the database.
        /// </returns>
        public LicenceInformation GetLicenceInformation()
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                using (DbDataReader reader = dataHelper.ExecuteDataReader("prc_LicenceGet"))
                {
                    // An empty result returns null, so callers must handle a database that has no
                    // licence.
                    if (!reader.Read())
                    {
                        return null;
                    }

                    int colActiveTeam = reader.GetOrdinal("ActiveTeam");
                    int colLicenceData = reader.GetOrdinal("LicenceData");

                    // Direct casts throw InvalidCastException if either column is DBNull.
                    return new LicenceInformation((string)reader[colActiveTeam], (byte[])reader[colLicenceData]);
                }
            }   
        }

        /// <summary>
        /// Deletes the entry from the database.
        /// </summary>
        public void DeleteLicence()
        {
            using (var dataHelper = new DataHelper(ConnectionString))
            {
                // No key is passed, so the procedure decides which entry is deleted.
                dataHelper.ExecuteNonQuery("prc_LicenceDelete");
            }
        }
    }
}
