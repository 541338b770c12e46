using System;
using PRIDETIX.SqlRace.Domain.Repositories;

namespace PRIDETIX.SqlRace.Domain.Services
{
    /// <summary>
    /// The root path setting of a database, kept in that database's settings (the settings data
    /// access of its engine).
    /// </summary>
    public class RootPathService : IRootPathService
    {
        public bool AddUpdateRootPathSetting(string connectionString, string rootPath)
        {
            // Both arguments are checked before any settings data access is created, so a blank
            // connection string or root path never reaches the database.
            CheckArgument(connectionString, nameof(connectionString));
            CheckArgument(rootPath, nameof(rootPath));
            return DataAccessFactory.CreateSettingsDal(connectionString).AddUpdateRootPath(rootPath);
        }

        public bool DeleteRootPathSetting(string connectionString)
        {
            CheckArgument(connectionString, nameof(connectionString));
            return DataAccessFactory.CreateSettingsDal(connectionString).DeleteRootPath();
        }

        public string GetRootPathStoredInDb(string connectionString)
        {
            CheckArgument(connectionString, nameof(connectionString));
            return DataAccessFactory.CreateSettingsDal(connectionString).GetRootPath();
        }

        /// <summary>
        /// Null, empty and all-whitespace values are rejected alike. The exception's parameter name
        /// is the caller's argument name.
        /// </summary>
        private static void CheckArgument(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException($"{name} cannot be null or whitespace.", name);
            }
        }
    }
}
