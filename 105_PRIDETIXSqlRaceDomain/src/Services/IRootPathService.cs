using System;

namespace PRIDETIX.SqlRace.Domain.Services
{
    /// <summary>
    /// Root Path Service interface.
    /// </summary>
    public interface IRootPathService
    {
        /// <summary>
        /// Adds or updates the root path setting for the specified connection string in the database.
        /// </summary>
        /// <param name="connectionString">The database connection string (key).</param>
        /// <param name="rootPath">The root path to store.</param>
        /// <returns>True if a new record was inserted, false if an existing record was updated.</returns>
        /// <exception cref="ArgumentException">Thrown when connectionString or rootPath is null or whitespace.</exception>
        bool AddUpdateRootPathSetting(string connectionString, string rootPath);

        /// <summary>
        /// Deletes the root path setting for the specified connection string.
        /// </summary>
        /// <param name="connectionString">The database connection string (key).</param>
        /// <returns>True if a record was deleted, false if no record existed.</returns>
        /// <exception cref="ArgumentException">Thrown when connectionString is null or whitespace.</exception>
        bool DeleteRootPathSetting(string connectionString);

        /// <summary>
        /// Gets the stored root path for the specified connection string.
        /// </summary>
        /// <param name="connectionString">The database connection string (key).</param>
        /// <returns>The root path, or null if not found.</returns>
        /// <exception cref="ArgumentException">Thrown when connectionString is null or whitespace.</exception>
        string GetRootPathStoredInDb(string connectionString);
    }
}
