using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autofac;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Interfaces;
using PRIDETIX.SqlRace.Domain.Repositories;
using RENVINIX.SqlRace.Profiler;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Entry point of the engine: Initialize builds the service containers and the serializer
    /// and data access factories once per process; ConfigureServer sets where this process serves
    /// its sessions; the RDA settings are kept in the settings store.
    /// </summary>
    public static class Core
    {
        private static readonly object InitializeLock = new object();

        /// <summary>
        /// Name of the licensed program the engine runs for; set before Initialize.
        /// </summary>
        public static string LicenceProgramName { get; set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Where the configuration and settings files are; null for the defaults.
        /// </summary>
        public static IConfigurationContainer ConfigurationContainer { get; private set; }

        /// <summary>
        /// Whether this process serves its sessions to remote clients, and where.
        /// </summary>
        public static bool ServerEnabled { get; private set; }

        public static IPEndPoint ServerEndPoint { get; private set; }

        public static void Initialize()
        {
            Initialize(null);
        }

        /// <summary>
        /// Builds the engine's services once; later calls do nothing.
        /// </summary>
        public static void Initialize(IConfigurationContainer configurationContainer)
        {
            lock (InitializeLock)
            {
                if (IsInitialized)
                {
                    return;
                }

                ConfigurationContainer = configurationContainer;
                DataAccessFactory.Initialize();
                SerializerFactory.Initialize();
                ImportExportSerializerFactory.Initialize();
                ServiceLocator.Initialize(BuildContainer(false, configurationContainer), BuildContainer(true, configurationContainer));
                IsInitialized = true;
            }
        }

        /// <summary>
        /// Throws when Initialize has not been called.
        /// </summary>
        public static void CheckInitialized()
        {
            if (!IsInitialized)
            {
                throw new InvalidOperationException("SQL Race has not been initialised: call Core.Initialize first.");
            }
        }

        /// <summary>
        /// Sets whether and where this process serves its sessions to remote clients; the
        /// server listener uses it when started.
        /// </summary>
        public static void ConfigureServer(bool startServer, IPEndPoint serverEndPoint)
        {
            ServerEnabled = startServer;
            ServerEndPoint = serverEndPoint;
        }

        public static void CreateOrUpdateRDASetting(string key, string value, SettingsType settingsType = default)
        {
            CheckInitialized();
            ServiceLocator.GetInstance<ISettingsStore>().CreateOrUpdateSetting(RdaSettings.Name, RdaSettings.EncryptionKey, key, value, settingsType);
        }

        public static bool TryGetRDASetting(string key, out string value)
        {
            CheckInitialized();
            return ServiceLocator.GetInstance<ISettingsStore>().TryGetSetting(RdaSettings.Name, RdaSettings.EncryptionKey, key, out value);
        }

        /// <summary>
        /// The services of this assembly. Services made per session or per connection (those
        /// implementing ISessionSpecific or IConnectionSpecific) are registered in the local
        /// container under the connection's data persistence: classes named Transient*, Null*,
        /// Dummy* or InMemory* serve connections without a database, the others connections with
        /// one (and connections without, where no in-memory class exists). The remote container
        /// takes the Remote* classes for them. Other services are single instances, the Remote*
        /// ones preferred in the remote container and left out of the local one.
        /// </summary>
        private static IContainer BuildContainer(bool remote, IConfigurationContainer configurationContainer)
        {
            var builder = new ContainerBuilder();
            RegisterGenericServices(builder, remote);

            var types = typeof(Core).Assembly.GetTypes()
                .Where(x => x.IsClass && !x.IsAbstract && !x.IsGenericTypeDefinition && !x.IsNested && !typeof(Delegate).IsAssignableFrom(x)
                            && x.GetCustomAttribute<CompilerGeneratedAttribute>() == null
                            && x.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0)
                .OrderByDescending(x => remote && IsRemoteImplementation(x))
                .ToList();

            var persistentOnly = new Dictionary<Type, Type>();
            var transientServices = new HashSet<Type>();

            foreach (var type in types)
            {
                var scopedInterfaces = type.GetInterfaces()
                    .Where(x => x != typeof(ISessionSpecific) && x != typeof(IConnectionSpecific)
                                && (typeof(ISessionSpecific).IsAssignableFrom(x) || typeof(IConnectionSpecific).IsAssignableFrom(x)))
                    .ToList();

                if (scopedInterfaces.Count > 0)
                {
                    if (remote)
                    {
                        if (IsRemoteImplementation(type))
                        {
                            builder.RegisterType(type).As(scopedInterfaces.ToArray()).PreserveExistingDefaults();
                        }

                        continue;
                    }

                    if (IsRemoteImplementation(type))
                    {
                        continue;
                    }

                    var persistence = IsTransientImplementation(type) ? DataPersistence.Transient : DataPersistence.Persistent;
                    foreach (var service in scopedInterfaces)
                    {
                        builder.RegisterType(type).Keyed(persistence, service).PreserveExistingDefaults();
                        if (persistence == DataPersistence.Transient)
                        {
                            transientServices.Add(service);
                        }
                        else if (!persistentOnly.ContainsKey(service))
                        {
                            persistentOnly[service] = type;
                        }
                    }

                    continue;
                }

                if (!remote && IsRemoteImplementation(type))
                {
                    continue;
                }

                var services = type.GetInterfaces().Where(x => x.Assembly == typeof(Core).Assembly).ToArray();
                if (services.Length > 0)
                {
                    builder.RegisterType(type).As(services).AsSelf().SingleInstance().PreserveExistingDefaults();
                }
                else if (type.Namespace != null && type.Namespace.StartsWith(typeof(Core).Namespace + ".Infrastructure", StringComparison.Ordinal))
                {
                    builder.RegisterType(type).AsSelf().SingleInstance().PreserveExistingDefaults();
                }
            }

            foreach (var service in persistentOnly.Where(x => !transientServices.Contains(x.Key)))
            {
                builder.RegisterType(service.Value).Keyed(DataPersistence.Transient, service.Key).PreserveExistingDefaults();
            }

            // Also by type alone, for services that take another as a dependency: the one of the
            // data persistence of the connection in scope (the session's, or the connection given).
            foreach (var service in persistentOnly.Keys.Union(transientServices).Where(x => x != typeof(ISessionContext)))
            {
                builder.Register((c, p) => c.ResolveKeyed(PersistenceInScope(c, p), service, p)).As(service);
            }

            RegisterCommonServices(builder);
            builder.RegisterType<EventAggregator>().As<IEventAggregator>().SingleInstance().PreserveExistingDefaults();
            builder.Register(_ => SessionManager.CreateSessionManager()).As<ISessionManager>().SingleInstance().PreserveExistingDefaults();
            builder.Register(_ => new SettingsStore(new XmlSettingsRepository(configurationContainer ?? new ConfigurationContainer()))).As<ISettingsStore>().SingleInstance().PreserveExistingDefaults();
            if (configurationContainer != null)
            {
                builder.RegisterInstance(configurationContainer).As<IConfigurationContainer>().PreserveExistingDefaults();
                builder.RegisterType<Common.Services.LoggingConfigurationService>().As<Common.Services.ILoggingConfigurationService>().SingleInstance().PreserveExistingDefaults();
            }

            return builder.Build();
        }

        /// <summary>
        /// The services of the common and profiler assemblies that this assembly resolves (file
        /// system adapters, wait events, schedulers, the profiler, the environment, the metrics
        /// service with metrics off), and the process-wide recorders configuration.
        /// </summary>
        private static void RegisterCommonServices(ContainerBuilder builder)
        {
            builder.RegisterType<DirectoryInfoFactory>().As<IDirectoryInfoFactory>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<DirectoryAdapter>().As<IDirectoryAdapter>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<FileAdapter>().As<IFileAdapter>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<PathAdapter>().As<IPathAdapter>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<AssemblyInfoProvider>().As<IAssemblyInfoProvider>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<AutoResetEventAdapterFactory>().As<IAutoResetEventAdapterFactory>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<SchedulerProvider>().As<ISchedulerProvider>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<SqlRaceProfiling>().As<ISqlRaceProfiling>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterInstance(SqlRaceEnvironmentInfoProvider.Instance).As<ISqlRaceEnvironmentInfoProvider>().PreserveExistingDefaults();
            builder.Register(_ => new MetricsService(false)).As<IMetricsService2>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterInstance(RecordersConfiguration.GetRecordersConfiguration()).As<IRecordersConfiguration>().PreserveExistingDefaults();
            builder.RegisterGeneric(typeof(MefCompositionFactory<>)).As(typeof(IMefCompositionFactory<>)).SingleInstance();
            builder.RegisterType<FileDrivers.FileDriverModule>().SingleInstance().PreserveExistingDefaults();
            builder.RegisterType<Remoting.RemoteConnectionManager>().As<Remoting.IRemoteConnectionManager>().SingleInstance().PreserveExistingDefaults();
            builder.Register(c => c.TryResolve<ISettingsStore>(out var store) ? new CacheSettings(store.GetSettings(CacheSettings.Name, CacheSettings.EncryptionKey)) : new CacheSettings()).SingleInstance().PreserveExistingDefaults();
        }

        /// <summary>
        /// Generic session or connection services (a repository for any item type) are registered
        /// open, under the same keys as the other services.
        /// </summary>
        private static void RegisterGenericServices(ContainerBuilder builder, bool remote)
        {
            var genericTypes = typeof(Core).Assembly.GetTypes()
                .Where(x => x.IsClass && !x.IsAbstract && x.IsGenericTypeDefinition && !x.IsNested
                            && x.GetCustomAttribute<CompilerGeneratedAttribute>() == null
                            && x.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0
                            && IsRemoteImplementation(x) == remote);

            foreach (var type in genericTypes)
            {
                var parameters = type.GetGenericArguments();
                var services = type.GetInterfaces()
                    .Where(x => x.IsGenericType && x.GetGenericArguments().SequenceEqual(parameters)
                                && (typeof(ISessionSpecific).IsAssignableFrom(x) || typeof(IConnectionSpecific).IsAssignableFrom(x)))
                    .Select(x => x.GetGenericTypeDefinition())
                    .ToArray();

                foreach (var service in services)
                {
                    if (remote)
                    {
                        builder.RegisterGeneric(type).As(service);
                    }
                    else
                    {
                        var persistence = IsTransientImplementation(type) ? DataPersistence.Transient : DataPersistence.Persistent;
                        builder.RegisterGeneric(type).Keyed(persistence, service);
                        builder.RegisterGeneric(type).As(service);
                        if (persistence == DataPersistence.Persistent)
                        {
                            builder.RegisterGeneric(type).Keyed(DataPersistence.Transient, service);
                        }
                    }
                }
            }
        }

        private static DataPersistence PersistenceInScope(IComponentContext context, IEnumerable<Autofac.Core.Parameter> parameters)
        {
            var connection = parameters.OfType<TypedParameter>().Select(x => x.Value).OfType<ConnectionContextBase>().FirstOrDefault()
                             ?? (context.TryResolve<ISessionContext>(out var sessionContext) ? sessionContext.ConnectionContext : null);
            return connection?.DataPersistence ?? DataPersistence.Persistent;
        }

        private static bool IsRemoteImplementation(Type type)
        {
            return type.Name.StartsWith("Remote", StringComparison.Ordinal);
        }

        private static bool IsTransientImplementation(Type type)
        {
            return type.Name.StartsWith("Transient", StringComparison.Ordinal)
                   || type.Name.StartsWith("Null", StringComparison.Ordinal)
                   || type.Name.StartsWith("Dummy", StringComparison.Ordinal)
                   || type.Name.StartsWith("InMemory", StringComparison.Ordinal);
        }
    }
}
