using System.Data;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    internal class VersionDal : DataAccessBase, IVersionDal
    {
        #region Constructors

        /// <summary>
        /// A data access class responsible for providing database version information
        /// </summary>
        /// <param name="connectionString">
        /// The connection to the database containing the version information
        /// </param>
        public VersionDal(string connectionString) : base(connectionString)
        {
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Retrieves the database version
        /// </summary>
        /// <returns>
        /// A string containing the current database version
        /// </returns>
        public string GetVersion()
        {
            using (var dataHelper = new SqlServerDataHelper(ConnectionString, 5))
            {
                const string StoredProcedure = "prc_VersionGet";

                // Size 23 must match the stored procedure's output declaration, or the value is
                // cut short.
                var outputParameter = dataHelper.AddParameter(
                    "pVersion",
                    ParameterDirection.Output,
                    SqlDbType.NChar,
                    23,
                    null);

                dataHelper.ExecuteNonQuery(StoredProcedure);


                // NChar pads the value with trailing spaces to 23 characters, so they are trimmed;
                // a DBNull value would become an empty string.
                return outputParameter.Value.ToString().TrimEnd();
            }
        }

        #endregion
    }
}
