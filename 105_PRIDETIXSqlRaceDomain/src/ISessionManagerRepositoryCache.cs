/*
 * Internal cache that returns the ISessionManagerRepository for a connection string. It raises
 * events when a repository is registered or unregistered, and both events carry
 * SessionManagerRepositoryRegisteredEventArg.
 */
using System;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Diagnostics;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Cache of SesionManager Repositories
    /// </summary>
    internal interface ISessionManagerRepositoryCache
    {
        event EventHandler<SessionManagerRepositoryRegisteredEventArg> SessionManagerRepositoryRegistered;
        event EventHandler<SessionManagerRepositoryRegisteredEventArg> SessionManagerRepositoryUnregistered;
        /// <summary>
        /// Looks up the repository by the connection string alone.
        /// </summary>
        ISessionManagerRepository GetSessionManagerRepository(string connectionString);
    }
}
