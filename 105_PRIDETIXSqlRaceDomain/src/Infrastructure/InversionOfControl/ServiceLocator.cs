/*
 * Resolves services from two static Autofac containers, one for local data access and one for
 * remote connections, and picks between them by the connection's IsRemote flag. Local services are
 * resolved by the connection's data persistence key. Remote ones are resolved unkeyed, with the
 * context passed as a typed constructor parameter. Initialize must run before any resolve, because
 * every path reads the static containers.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using Autofac;
    using Autofac.Features.OwnedInstances;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
    using PRIDETIX.SqlRace.Domain.Interfaces;

    internal static class ServiceLocator
    {
        private static ILifetimeScope localContainer;
        private static IContainer remoteContainer;

        /// <summary>
        /// Only the first call takes effect: once either container is set, later calls are ignored.
        /// </summary>
        internal static void Initialize(IContainer local, IContainer remote)
        {
            if (IsInitialized())
            {
                return;
            }

            localContainer = local;
            remoteContainer = remote;
        }

        /// <summary>
        /// Overwrites both containers with the same container whether or not they are already set,
        /// so local and remote requests hit one set of registrations.
        /// </summary>
        internal static void Initialize(IContainer testContainer)
        {
            localContainer = testContainer;
            remoteContainer = testContainer;
        }

        private static bool IsInitialized()
        {
            return localContainer != null || remoteContainer != null;
        }

        /// <summary>
        /// Resolves unkeyed from the local container only, which after RegisterInstance is the
        /// newest child scope.
        /// </summary>
        public static T GetInstance<T>()
        {
            return localContainer.Resolve<T>();
        }

        public static T GetInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            return sessionContext.ConnectionContext.IsRemote ? GetRemoteInstance<T>(sessionContext) : GetLocalInstance<T>(sessionContext);
        }

        /// <summary>
        /// The Owned wrapper makes the caller responsible for disposing the instance and its
        /// dependencies.
        /// </summary>
        public static Owned<T> GetOwnedInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            return sessionContext.ConnectionContext.IsRemote ? GetOwnedRemoteInstance<T>(sessionContext) : GetOwnedLocalInstance<T>(sessionContext);
        }

        /// <summary>
        /// Always uses the local container and the persistence key, even when the connection is
        /// remote.
        /// </summary>
        public static Owned<T> GetLocalOwnedInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            return GetOwnedLocalInstance<T>(sessionContext);
        }

        public static Domain.IConnectionManager GetConnectionManager(ConnectionInformationBase connectionInformation)
        {
            return connectionInformation.IsRemote ? remoteContainer.Resolve<Domain.IConnectionManager>() : localContainer.Resolve<Domain.IConnectionManager>();
        }

        private static T GetLocalInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            var persistence = sessionContext.ConnectionContext.DataPersistence;
            // Local services are keyed by the connection's data persistence, so a service needs a
            // registration under each key it is used with. The session context is given to the
            // service's own dependencies too (a scope holding it), not only to its constructor.
            return SessionScope(sessionContext).ResolveKeyed<T>(persistence);
        }

        private static Owned<T> GetOwnedLocalInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            var persistence = sessionContext.ConnectionContext.DataPersistence;
            return SessionScope(sessionContext).ResolveKeyed<Owned<T>>(persistence);
        }

        private static ILifetimeScope SessionScope(ISessionContext sessionContext)
        {
            // Each call opens a new child scope that holds the session context, so services
            // resolved in it receive that context as a dependency.
            return localContainer.BeginLifetimeScope(builder => builder.RegisterInstance(sessionContext).As<ISessionContext>());
        }

        private static T GetRemoteInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            return remoteContainer.Resolve<T>(new TypedParameter(typeof(ISessionContext), sessionContext));
        }


        private static Owned<T> GetOwnedRemoteInstance<T>(ISessionContext sessionContext) where T : ISessionSpecific
        {
            return remoteContainer.Resolve<Owned<T>>(new TypedParameter(typeof(ISessionContext), sessionContext));
        }

        /// <summary>
        /// Here strickly in place to support the SessionContext creation (which is based on this class). Otherwise this service locator will bypass 
        /// DDD object creation
        /// </summary>
        public static void RegisterInstance<T>(T instance) where T : class
        {
            // The registration goes into a child scope that replaces the local container (Autofac
            // containers are immutable once built); the remote container does not get it.
            localContainer = localContainer.BeginLifetimeScope(builder => builder.RegisterInstance(instance).As<T>());
        }

        /// <summary>
        /// A remote connection gets a new context built from its address, port and connection
        /// string. A local one gets its context from the connection manager in the local container.
        /// </summary>
        public static T GetInstance<T>(ConnectionInformationBase connectionInformation) where T : IConnectionSpecific
        {
            if (connectionInformation.IsRemote)
            {
                var context = new RemoteConnectionContext(connectionInformation.RemoteIpAddress, connectionInformation.PortNumber, connectionInformation.ConnectionString);
                return GetRemoteInstance<T>(context);
            }
            var connectionContext = GetConnectionManager(connectionInformation).GetConnectionContext(connectionInformation);

            return GetLocalInstance<T>(connectionContext);
        }

        public static T GetInstance<T>(ConnectionContextBase connectionContext) where T : IConnectionSpecific
        {
            return connectionContext.IsRemote ? GetRemoteInstance<T>(connectionContext) : GetLocalInstance<T>(connectionContext);
        }


        private static T GetLocalInstance<T>(ConnectionContextBase context) where T : IConnectionSpecific
        {
            var persistence = context.DataPersistence;
            // Unlike session-specific services, connection-specific ones resolve straight from the
            // local container, with the context passed as a typed parameter instead of through a
            // child scope.
            return localContainer.ResolveKeyed<T>(persistence, new TypedParameter(typeof(ConnectionContextBase), context));
        }

        private static T GetRemoteInstance<T>(ConnectionContextBase connectionContext) where T : IConnectionSpecific
        {
            // Remote registrations are not keyed, so one registration per contract serves every
            // persistence type.
            return remoteContainer.Resolve<T>(new TypedParameter(typeof(ConnectionContextBase), connectionContext));
        }
    }
}
