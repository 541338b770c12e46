using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// Defines the service to produce version specific instances.
    /// </summary>
    internal interface IVersionSpecificInstanceFactory
    {
        /// <summary>
        /// Registers the factory that produces an instance for the corresponding version.
        /// </summary>
        /// <typeparam name="T">The T.</typeparam>
        /// <typeparam name="TV">The T version.</typeparam>
        /// <param name="version">The version.</param>
        /// <param name="instanceFactory">The instance factory.</param>
        void RegisterFactory<T, TV>(Version version, Func<T> instanceFactory) where TV : T;

        /// <summary>
        /// Gets the instance for the corresponding version.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="version">The version.</param>
        /// <returns></returns>
        T GetInstance<T>(Version version);

        /// <summary>
        /// Newest version that has a registered serializer.
        /// </summary>
        Version GetLatestSerializationVersion();

        /// <summary>
        /// Here the factory receives the version that was requested.
        /// </summary>
        void RegisterFactory<T, TV>(Version version, Func<Version, T> instanceFactory)
            where TV : T;
    }
}
