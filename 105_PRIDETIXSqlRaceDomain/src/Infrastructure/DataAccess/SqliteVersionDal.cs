using PRIDETIX.SqlRace.Domain.Repositories;
using PRIDETIX.SqlRace.Domain.Repositories.Database.SQLiteMigrations;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess
{
    internal class SqliteVersionDal : DataAccessBase, IVersionDal
    {
        #region Constructors

        /// <summary>
        /// A data access class responsible for providing database version information
        /// </summary>
        /// <param name="connectionString">
        /// The connection to the database containing the version information
        /// </param>
        public SqliteVersionDal(string connectionString)
            : base(connectionString)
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
            // Uses a 5 second busy timeout and creates the database file if it is missing.
            using (var dataHelper = new SQLiteDataHelper(ConnectionString, 5, true))
            {
                // Reads the newest VersionInfo row by id.
                const string Sql = @"SELECT [Version] 
    FROM [VersionInfo]
    ORDER BY id DESC LIMIT 1";

                // The direct cast throws when the table is empty (null) or when the column value
                // is not stored as an integer.
                var version = (long)dataHelper.ExecuteScalar(Sql);
                return SQLiteMigrationTools.LongToStringVersionConvert(version);
            }
        }
        #endregion
    }
}
