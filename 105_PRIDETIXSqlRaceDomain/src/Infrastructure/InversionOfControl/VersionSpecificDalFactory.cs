/*
 * Maps a contract type, a database engine and a minimum database version to a delegate that builds
 * a data access object for a connection. A request parses the version string, selects the matching
 * registration with the highest version not above it, and runs its delegate with the connection
 * context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

    class VersionSpecificDalFactory : IVersionSpecificDalFactory
    {
        readonly object locker = new object();

        readonly Dictionary<DalRegistrationAttributes, object> registeredFactories =
            new Dictionary<DalRegistrationAttributes, object>();

        public T GetInstance<T>(ConnectionContextBase connectionContext)
        {
            // The Version constructor throws if the version string is null or not a valid version.
            var dbVersion = new Version(connectionContext.DatabaseVersion);

            return GetInstance<T>(dbVersion, connectionContext);
        }

        public T GetInstance<T>(ISessionContext sessionContext)
        {
            // Session lookups use the session's minimum readable version instead of the database
            // version, but the engine still comes from the connection.
            var dbVersion = new Version(sessionContext.MinimumVersionToRead);

            return GetInstance<T>(dbVersion, sessionContext.ConnectionContext);
        }

        public T GetInstance<T>(Version version, ConnectionContextBase connectionContext)
        {
            Type contract = typeof(T);

            // Keys are ordered by version first, so "last" is the highest matching version
            // regardless of registration order.
            var key = registeredFactories.Keys.OrderBy(x => x.Version).ToList()
                .LastOrDefault(x => x.Type == contract && x.Version <= version && x.DbEngine == connectionContext.DbEngine);

            // With registrations at 1.0 and 2.0 for the same contract and engine, database version
            // 1.5 runs the 1.0 delegate and 2.3 runs the 2.0 one.
            if (registeredFactories.TryGetValue(key, out var match))
            {
                var factory = (Func<ConnectionContextBase, T>)match;

                return factory(connectionContext);
            }

            throw new ArgumentException($"No entity of type {contract} suitable for version {version}");
        }


        public void RegisterFactory<T, TV>(Version version, DbEngine dbEngine, Func<ConnectionContextBase, TV> instanceFactory) where TV : T
        {
            Type contract = typeof(T);
            // The delegate is stored under the contract T, not the implementation TV, because
            // GetInstance<T> matches on T.
            registeredFactories[new DalRegistrationAttributes(version, dbEngine ,contract)] = instanceFactory;
        }
    }
}
