using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.BestFit;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Exceptions;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Search;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Timers;
using ZenteRix.Api.Work;

namespace ZenteRix.Api.Initialisation
{
    /// <summary>
    /// Starts the program: builds the container (modules, then singletons, then transient types, each
    /// step an override point), then runs start-up: the start-up progress initialisers are told that it
    /// begins, every plug-in is initialised through the plug-in manager, the initialisers run by
    /// priority, the progress initialisers are told that it is complete, and <see cref="SystemInitialised"/> is sent.
    /// </summary>
    public abstract class Bootstrapper
    {
        /// <summary>
        /// Plug-in assemblies are found by name in <see cref="PluginDirectory"/>.
        /// </summary>
        public const string PluginAssemblySearchPattern = "ZenteRix.Plugins.*.dll";

        private const string LoggerClassNameParameter = "className";

        public IContainer Container { get; private set; }

        /// <summary>
        /// True when Run was asked to register the program's core services (signal bus, resolver,
        /// logger, plug-in manager, licence) before the overrides add theirs.
        /// </summary>
        protected bool RunWithDefaultConfiguration { get; private set; }

        /// <summary>
        /// The folder searched for plug-in assemblies: the program's own folder.
        /// </summary>
        protected virtual string PluginDirectory => AppContext.BaseDirectory;

        public void Run(bool runWithDefaultConfiguration)
        {
            RunWithDefaultConfiguration = runWithDefaultConfiguration;

            var containerBuilder = new ContainerBuilder();
            OnRegisterModules(containerBuilder);
            OnRegisterSingletons(containerBuilder);
            OnRegisterTransientTypes(containerBuilder);

            Container = containerBuilder.Build();
            AtlasAutofacModule.Initialise(Container);
            OnConfigurationComplete();

            RunStartup();
        }

        /// <summary>
        /// Registers the Autofac module of every plug-in assembly in the plug-in folder: each module a
        /// plug-in exports through MEF as <see cref="IModule"/>.
        /// </summary>
        protected virtual void OnRegisterModules(ContainerBuilder containerBuilder)
        {
            foreach (var module in FindPluginModules())
            {
                containerBuilder.RegisterModule(module);
            }
        }

        protected virtual void OnRegisterSingletons(ContainerBuilder containerBuilder)
        {
            if (!RunWithDefaultConfiguration)
            {
                return;
            }

            containerBuilder.RegisterSingleInstance<SignalBus, ISignalBus>();
            containerBuilder.RegisterSingleInstance<ComponentResolver, IComponentResolver>();
            containerBuilder.RegisterSingleInstance<AtlasPluginManager, IAtlasPluginManager>();
            // The licence service is found in this assembly by its interface.
            containerBuilder.RegisterAssemblyTypes(typeof(ILicenceService).Assembly)
                .AssignableTo<ILicenceService>()
                .As<ILicenceService>()
                .SingleInstance();
            containerBuilder.RegisterSingleInstance<AssemblyInfoProvider, IAssemblyInfoProvider>();
            containerBuilder.RegisterSingleInstance<PluginVersion, IPluginVersion>();
            containerBuilder.RegisterSingleInstance<ConfigurationService, IConfigurationService>();
            containerBuilder.RegisterSingleInstance<LegacyConfigurationService, ILegacyConfigurationService>();
            containerBuilder.RegisterSingleInstance<SqlRaceConfigurationService, ISqlRaceConfigurationService>();
            containerBuilder.RegisterSingleInstance<AtlasEnvironmentInfoProvider, IAtlasEnvironmentInfoProvider>();
            containerBuilder.RegisterSingleInstance<FileSystemProvider, IFileSystemProvider>();
            containerBuilder.RegisterSingleInstance<FileService, IFileService>();
            containerBuilder.RegisterSingleInstance<SystemEnvironmentInfoProvider, ISystemEnvironmentInfoProvider>();
            containerBuilder.RegisterSingleInstance<ShutdownProcessRegistry, IShutdownProcessRegistry>();
            containerBuilder.RegisterSingleInstance<AtlasMetrics, IAtlasMetrics>();
            containerBuilder.RegisterSingleInstance<UpdateLoop, IUpdateLoop>();
            containerBuilder.RegisterSingleInstance<WorkThrottlerFactory, IWorkThrottlerFactory>();
            containerBuilder.RegisterSingleInstance<TimerFactory, ITimerFactory>();
            containerBuilder.RegisterSingleInstance<AtlasFileWatcherFactory, IAtlasFileWatcherFactory>();
            containerBuilder.RegisterSingleInstance<InvalidateThrottleFactory, IInvalidateThrottleFactory>();
            containerBuilder.RegisterSingleInstance<ParameterFilterService, IParameterFilterService>();
            containerBuilder.RegisterSingleInstance<XAxisMappingRegister, IXAxisMappingRegister>();
            containerBuilder.RegisterSingleInstance<BestFitFactory, IBestFitFactory>();
            containerBuilder.RegisterSingleInstance<FunctionConstants, IFunctionConstants>();
            containerBuilder.RegisterSingleInstance<FunctionsFactory, IFunctionsFactory>();
            containerBuilder.RegisterSingleInstance<SystemTimeProvider, ITimeProvider>();
            containerBuilder.RegisterSingleInstance<SignalQueueFactory, ISignalQueueFactory>();
            containerBuilder.RegisterSingleInstance<RecorderConfigurationService, IRecorderConfigurationService>();
            containerBuilder.RegisterSingleInstance<RecorderBaseDependencies, IRecorderBaseDependencies>();
        }

        protected virtual void OnRegisterTransientTypes(ContainerBuilder containerBuilder)
        {
            if (!RunWithDefaultConfiguration)
            {
                return;
            }

            // A logger is named after the class that asks for it by name; others log under the program's name.
            containerBuilder.Register((c, p) => new Logger(
                    p.OfType<NamedParameter>().FirstOrDefault(n => n.Name == LoggerClassNameParameter)?.Value as string))
                .As<ILogger>();

            // Each user of the registry adapter sets its own key.
            containerBuilder.RegisterType<RegistryAdapter, IRegistryAdapter>();
        }

        protected virtual void OnConfigurationComplete()
        {
        }

        private IEnumerable<IModule> FindPluginModules()
        {
            var directory = PluginDirectory;
            if (!Directory.Exists(directory))
            {
                return Enumerable.Empty<IModule>();
            }

            using (var catalog = new DirectoryCatalog(directory, PluginAssemblySearchPattern))
            using (var compositionContainer = new CompositionContainer(catalog))
            {
                return compositionContainer.GetExportedValues<IModule>().ToList();
            }
        }

        private void RunStartup()
        {
            // Initialisers are registered as IInitialise; those that also follow start-up progress are told
            // when it begins and ends.
            var initialisers = Container.Resolve<IEnumerable<IInitialise>>().ToList();
            var progressInitialisers = initialisers.OfType<IStartupProgressInitialiser>().ToList();
            foreach (var progressInitialiser in progressInitialisers)
            {
                progressInitialiser.OnStartupBegin();
            }

            if (Container.IsRegistered<IAtlasPluginManager>())
            {
                Container.Resolve<IAtlasPluginManager>().InitialisePlugins();
            }

            // OrderByDescending is stable: initialisers of one priority run in registration order.
            foreach (var initialiser in initialisers.OrderByDescending(i => i.InitialisationPriority))
            {
                var result = initialiser.Initialise();
                if (result.Status != InitialisationStatus.Success)
                {
                    throw new FatalInitialisationException(result);
                }
            }

            foreach (var progressInitialiser in progressInitialisers)
            {
                progressInitialiser.OnStartupComplete();
            }

            if (Container.IsRegistered<ISignalBus>())
            {
                Container.Resolve<ISignalBus>().Send(new SystemInitialised());
            }
        }
    }
}
