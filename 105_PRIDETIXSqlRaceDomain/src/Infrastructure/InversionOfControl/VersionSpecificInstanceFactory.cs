/*
 * Keeps version-keyed delegates for each contract type and builds an instance from the
 * registration with the highest version not above the requested one. A delegate either takes no
 * argument or receives the requested version.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class VersionSpecificInstanceFactory : IVersionSpecificInstanceFactory
    {
        private readonly Dictionary<KeyValuePair<Version, Type>, object> registeredFactories = new Dictionary<KeyValuePair<Version, Type>, object>();

        public void RegisterFactory<T, TV>(Version version, Func<T> instanceFactory) where TV : T
        {
            var contract = typeof(T);
            // The key is the version and contract pair, so registering again at the same pair
            // replaces the delegate, whichever overload is used.
            registeredFactories[new KeyValuePair<Version, Type>(version, contract)] = instanceFactory;
        }

        public void RegisterFactory<T, TV>(Version version, Func<Version, T> instanceFactory) where TV : T
        {
            var contract = typeof(T);
            registeredFactories[new KeyValuePair<Version, Type>(version, contract)] = instanceFactory;
        }

        public T GetInstance<T>(Version version)
        {
            Type contract = typeof(T);
            // The chosen key is the matching registration with the highest version not above the
            // requested one. With no match the default pair has a null version
            // and the lookup fails.
            var key = registeredFactories.Keys
                .Where(x => x.Value == contract && x.Key <= version)
                .OrderBy(x => x.Key)
                .LastOrDefault();

            if (registeredFactories.TryGetValue(key, out var match))
            {
                // Parameterless delegates are tried first. Otherwise the delegate gets the
                // requested version, not the registered one: a request for 1.2 served by a 1.0
                // registration passes 1.2.
                if (match is Func<T> simpleFactory)
                {
                    return simpleFactory();
                }

                var versionFactory = (Func<Version, T>)match;
                return versionFactory(version);
            }

            throw new ArgumentException($"No entity of type {contract} suitable for version {version}");
        }

        public Version GetLatestSerializationVersion()
        {
            // Returns the highest version across every contract, or null when nothing is
            // registered, because Version is a class.
            return registeredFactories.Keys.OrderBy(item => item.Key).Select(item => item.Key).LastOrDefault();
        }
    }
}
