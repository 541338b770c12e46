using System;
using System.Collections.Concurrent;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// This class implements caching for session manager repository and provides a mechanism to
    /// register session manager repositories.
    /// This implementation is necessary if you have multiple tabs open in the client, each with a different
    /// connection string, and you need to manage the session manager repositories for each connection string
    /// separately. It's a legacy that should be retired, as the direction of travel is towards a stateless
    /// client where all connection information is provided on each call to session manager.
    /// This is a singleton class, so you should always access it through the ServiceLocator.GetInstance&lt;T&gt;() method.
    /// </summary>
    internal class SessionManagerRepositoryCache : ISessionManagerRepositoryCache
    {
        /// <summary>
        /// Keyed by the exact connection string text. Two strings that reach the same database but
        /// differ in form get separate repositories.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISessionManagerRepository> sessionManagerRepositories;

        public SessionManagerRepositoryCache()
        {
            sessionManagerRepositories = new ConcurrentDictionary<string, ISessionManagerRepository>();
        }

        public event EventHandler<SessionManagerRepositoryRegisteredEventArg> SessionManagerRepositoryRegistered;
        public event EventHandler<SessionManagerRepositoryRegisteredEventArg> SessionManagerRepositoryUnregistered;

        /// <summary>
        /// Each call unregisters every cached repository and then registers only the one it
        /// returns, so exactly one is registered when the call ends.
        /// </summary>
        public ISessionManagerRepository GetSessionManagerRepository(string connectionString)
        {
            ISessionManagerRepository sessionManagerRepository;

            // We make sure we only have a single session manager repository
            // loaded for each connection string at once by clearing any repositories
            // whenever we enter this method. This will set IsAvailable to false for any
            // session manager repositories already created for other connection strings,
            // so they know not to use them anymore.
            foreach (var rep in sessionManagerRepositories)
            {
                // This also fires for the repository about to be returned, which is registered
                // again at the end. Entries are never removed from the dictionary, so every
                // repository ever created is unregistered on every call.
                SessionManagerRepositoryUnregistered?.Invoke(this, new SessionManagerRepositoryRegisteredEventArg(rep.Value));
            }

            if (sessionManagerRepositories.TryGetValue(connectionString, out sessionManagerRepository) == false)
            {
                var connectionManager = ServiceLocator.GetInstance<IConnectionManager>();
                // Building the context queries the connection manager and the database version,
                // which only happens on a cache miss.
                var connectionContext = new DatabaseConnectionContext(connectionString, DatabaseConnectionManager.GetDatabaseVersion(connectionString), connectionManager.GetDbEngine(connectionString), connectionManager.GetDataSource(connectionString), false, connectionManager.GetRootPathForConnectionString(connectionString));

                sessionManagerRepository = ServiceLocator.GetInstance<ISessionManagerRepository>(connectionContext);

                sessionManagerRepositories[connectionString] = sessionManagerRepository;
            }

            // Raised on cache hits as well as misses.
            SessionManagerRepositoryRegistered?.Invoke(this, new SessionManagerRepositoryRegisteredEventArg(sessionManagerRepository));

            return sessionManagerRepository;
        }
    }
}
