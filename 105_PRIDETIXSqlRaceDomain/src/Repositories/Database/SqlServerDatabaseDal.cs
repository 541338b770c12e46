namespace PRIDETIX.SqlRace.Domain.Repositories.Database
{
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataAccess;

    /// <summary>
    /// SQL Server variant of the database access object, where the database already exists and only
    /// a data helper is supplied.
    /// </summary>
    internal class SqlServerDatabaseDal : DataAccessBase, IDatabaseDal
    {
        public SqlServerDatabaseDal(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Stub method for Sql Server implementation of IDatabaseDal interface
        /// Not used for SQL Server
        /// </summary>
        public void CreateDatabase(string file)
        {
        }

        /// <summary>
        /// Gets a SqlServer specific data helper.
        /// </summary>
        /// <returns>A data helper instance.</returns>
        public IDataHelper GetDataHelper()
        {
            // A new helper is created on every call, and the caller owns it and disposes of it.
            return new SqlServerDataHelper(this.ConnectionString);
        }
    }
}
