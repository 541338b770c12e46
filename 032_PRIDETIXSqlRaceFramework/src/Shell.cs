/*
 * Sets up MEF composition once per process. It registers core types, then gathers part catalogs
 * from the core assemblies, the executable's bin folder and the extension folders, filtered by
 * extension type. It then builds a container that backs the common service locator, marks stale
 * metrics sessions as historic and initialises the registered data services. A static flag stops
 * repeat setup. The overloads that take a caller's catalog only fill that catalog and build no
 * container. TearDown disposes the metrics service and the data service manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.IoC;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.DataServices;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Domain.Remoting.Server;
using PRIDETIX.SqlRace.Framework.Composition;
using PRIDETIX.SqlRace.UI;
using PRIDETIX.SqlRace.UI.Services.Dialog;
using MefComposition = PRIDETIX.SqlRace.Framework.Composition.MefComposition;
using ServiceLocator = PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl.ServiceLocator;

namespace PRIDETIX.SqlRace.Framework
{
    public sealed class Shell
    {
        /// <summary>
        /// Folder names under the bin path that are searched for extension assemblies; Compose
        /// resolves both to full paths.
        /// </summary>
        private const string ExtensionsPath = "Extensions";
        private const string PluginsPath = "Plugins";
        /// <summary>
        /// Assemblies that are always added to the catalog directly, before any directory is
        /// scanned.
        /// </summary>
        private readonly List<Assembly> coreAssemblies;
        /// <summary>
        /// File-name patterns derived from the requested extension types, used for every extension
        /// folder scanned.
        /// </summary>
        private readonly List<string> assemblyPatternsToMatch;
        /// <summary>
        /// Process-wide guard, set only at the end of ConfigureCatalog, so an exception during
        /// catalog setup leaves it false and a later call tries again.
        /// </summary>
        private static bool isInitialized;

        internal Shell(List<Assembly> assembliesToLoad, ExtensionType assemblyPatterns)
        {
            coreAssemblies = assembliesToLoad;
            assemblyPatternsToMatch = GetAssemblyPatterns(assemblyPatterns);
        }

        /// <summary>
        /// Run this method if you want the application to load extensions 
        /// You can make a call to Configure afterwards to modify the extensions loaded
        /// </summary>
        public static void Initialize()
        {
            // Only this overload checks the flag before logging; the four-argument one checks it
            // after logging, and the catalog ones reach ConfigureCatalog, which returns early.
            if (isInitialized)
            {
                Log.Info("Shell.Initialize - already initialised");
                return;
            }

            Log.Info("Shell.Initialize called with no arguments");

            // Loads every extension type from this assembly's folder with a default configuration
            // and no extra assemblies, through the full path that also builds the service locator.
            Initialize(
                extensionsToLoad: ExtensionType.All,
                binPath: Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                configurationContainer: new ConfigurationContainer(),
                additionalAssemblies: new List<Assembly>());
        }

        /// <summary>
        /// Fills the caller's catalog using an instance-named configuration; unlike the
        /// four-argument overload, it builds no container, cleans no metrics sessions and starts no
        /// data services.
        /// </summary>
        internal static void Initialize(AggregateCatalog catalog, string instanceName)
        {
            Log.Info("Shell.Initialize called with catalog argument");

            ConfigureCatalog(
                extensionsToLoad: ExtensionType.All,
                binPath: Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                configurationContainer: new ConfigurationContainer(instanceName),
                additionalAssemblies: new List<Assembly>(),
                catalog: catalog);
        }

        /// <summary>
        /// Same as the overload above, but with a caller-supplied configuration and the process's
        /// current directory as the bin path, which need not be this assembly's folder.
        /// </summary>
        internal static void Initialize(AggregateCatalog catalog, IConfigurationContainer configurationContainer)
        {
            Log.Info("Shell.Initialize called with catalog argument and ConfigurationContainer with following arguments");
            Log.Info(" - settings file: " + configurationContainer.SettingsFileFullName);
            Log.Info(" - config file: " + configurationContainer.ConfigurationFileFullName);

            ConfigureCatalog(
                extensionsToLoad: ExtensionType.All,
                binPath: Environment.CurrentDirectory,
                configurationContainer: configurationContainer,
                additionalAssemblies: new List<Assembly>(),
                catalog: catalog);
        }

        /// <summary>
        /// Full setup whose steps must run in this order: the container needs the completed
        /// catalog, and data service start-up resolves the manager from the locator configured just
        /// before it.
        /// </summary>
        internal static void Initialize(ExtensionType extensionsToLoad, string binPath, IConfigurationContainer configurationContainer, IEnumerable<Assembly> additionalAssemblies)
        {
            Log.Info("Shell.Initialize called with following arguments");
            Log.Info(" - extensionsToLoad: " + extensionsToLoad.ToString());
            Log.Info(" - binPath: " + binPath);
            Log.Info(" - settings file: " + configurationContainer.SettingsFileFullName);
            Log.Info(" - config file: " + configurationContainer.ConfigurationFileFullName);

            if (isInitialized)
            {
                Log.Info("Shell.Initialize - already initialised");
                return;
            }

            // A fresh catalog is created here, and only this call's container uses it.
            AggregateCatalog catalog = new AggregateCatalog();

            ConfigureCatalog(extensionsToLoad, binPath, configurationContainer, additionalAssemblies, catalog);

            ConfigureServiceLocator(catalog);

            // This always runs after ConfigureServiceLocator.
            CleanupMetricsSessions();

            InitialiseDataServices();
        }

        private static void ConfigureServiceLocator(AggregateCatalog catalog)
        {
            var compositionContainer = new CompositionContainer(catalog);
            // Registers the container as an export named "CompositionContainer" so parts can
            // import the container that created them.
            compositionContainer.ComposeExportedValue("CompositionContainer", compositionContainer);

            var serviceLocator = new MefServiceLocator(compositionContainer);
            // The provider lambda returns the same locator instance on every call.
            Common.IoC.ServiceLocator.SetLocatorProvider(() => serviceLocator);
        }

        private static void ConfigureCatalog(ExtensionType extensionsToLoad, string binPath, IConfigurationContainer configurationContainer, IEnumerable<Assembly> additionalAssemblies, AggregateCatalog catalog)
        {
            // Returns early once any overload has completed, so a catalog passed in a repeat call
            // is left untouched.
            if (isInitialized)
            {
                return;
            }

            // Licensing and core configuration are set up, and two types are registered, before
            // any catalog is built.
            Core.LicenceProgramName = "SQLRace";
            Core.Initialize(configurationContainer);
            ContainerProvider.RegisterType<Domain.Interfaces.IConnectionManager, ConnectionManager>();
            ContainerProvider.RegisterType<Common.Services.IFileSystemService, Common.Services.FileSystemService>();

            // The Framework, UI and Common assemblies are always composed; caller assemblies are
            // appended after them.
            List<Assembly> coreAssemblies = new List<Assembly>
                                            {
                                                typeof(Shell).Assembly,                 // Framework
                                                typeof(IDialogService).Assembly,        // UI
                                                typeof(ISettingsStore).Assembly         // Common
                                            };

            coreAssemblies.AddRange(additionalAssemblies);

            Shell shell = new Shell(coreAssemblies, extensionsToLoad);
            shell.Compose(binPath, catalog);

            isInitialized = true;
        }

        private List<string> GetAssemblyPatterns(ExtensionType extensionsToLoad)
        {
            List<string> assemblyPatterns = new List<string>();

            // A flag counts only when all its bits are present in the argument. For example,
            // passing DataServices adds the two data service patterns, and the other pairs are
            // added only if their bits are also set. An empty result makes every extension scan
            // add nothing.
            if ((extensionsToLoad & ExtensionType.Recorders) == ExtensionType.Recorders)
            {
                assemblyPatterns.Add("*Recorder.UI.dll");
                assemblyPatterns.Add("*Recorder.dll");
            }

            if ((extensionsToLoad & ExtensionType.DataServices) == ExtensionType.DataServices)
            {
                assemblyPatterns.Add("*DataService.UI.dll");
                assemblyPatterns.Add("*DataService.dll");
            }

            if ((extensionsToLoad & ExtensionType.ManagementStudioPlugins) == ExtensionType.ManagementStudioPlugins)
            {
                assemblyPatterns.Add("*ManagementStudio.Plugins.*.dll");
                assemblyPatterns.Add("*ManagementStudio.Plugin.dll");
            }

            return assemblyPatterns;
        }

        private void LogAssemblies(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies)
            {
                Log.Info("Shell: Composing {0}", assembly.FullName);
            }
        }

        /// <summary>
        /// Adds catalogs in a fixed order: core assemblies, then the executable-specific bin
        /// catalog, then the extension folders; each pattern and core assembly is logged first.
        /// </summary>
        internal void Compose(string binPath, AggregateCatalog catalog)
        {
            assemblyPatternsToMatch.ForEach(x => Log.Info("Pattern: {0}", x));

            LogAssemblies(this.coreAssemblies);

            MefComposition composition = new MefComposition(catalog);
            composition.Compose(this.coreAssemblies);

            // With no entry assembly the name is empty; that name matches no case in
            // SqlRacePartCatalog, so that catalog stays empty.
            string executableName = (Assembly.GetEntryAssembly() == null ? string.Empty : Assembly.GetEntryAssembly().GetName().Name);

            Log.Info("Shell: Composing {0}", executableName);

            composition.Compose(binPath, executableName);

            // Both paths are made absolute; e.g. a bin path of C:\App gives C:\App\Extensions and
            // C:\App\Plugins.
            string extensionsPath = GetCompositionPath(binPath, ExtensionsPath);
            string pluginsPath = GetCompositionPath(binPath, PluginsPath);

            Log.Info("Extensions path {0}", extensionsPath);
            Log.Info("Plugins path {0}", pluginsPath);

            // Records whether either folder existed; when neither does, the bin folder itself is
            // scanned with the same patterns instead.
            bool foundExtensionsPath = false;

            if (Directory.Exists(extensionsPath))
            {
                composition.ComposeExtensions(extensionsPath, this.assemblyPatternsToMatch);

                foundExtensionsPath = true;

                // Iterate through all of the sub-directories of the Extensions directory
                foreach (string extensionsSubDirectoryPath in Directory.GetDirectories(extensionsPath))
                {
                    // Only the immediate subfolders are scanned, not deeper levels.
                    composition.ComposeExtensions(extensionsSubDirectoryPath, this.assemblyPatternsToMatch);
                }
            }

            if (Directory.Exists(pluginsPath))
            {
                composition.ComposeExtensions(pluginsPath, this.assemblyPatternsToMatch);

                foundExtensionsPath = true;
            }

            if (!foundExtensionsPath)
            {
                // Fall-back mechanism so that any small utilities can use the Shell.Initialize method phrase
                composition.ComposeExtensions(binPath, this.assemblyPatternsToMatch);
            }
        }

        private string GetCompositionPath(string binPath, string extensionsPath)
        {
            return Path.GetFullPath(Path.Combine(binPath, extensionsPath));
        }

        public static void TearDown()
        {
            try
            {
                // Each disposal is guarded separately, so a missing or failing metrics service
                // does not stop the data service manager from being disposed; errors are only
                // logged.
                Common.IoC.ServiceLocator.Current.GetInstance<IMetricsService2>().SafeDispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Shell.TearDown exception: {0}", ex.Message);
            }

            try
            {
                DataServiceManager.CreateDataServiceManager().SafeDispose();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Shell.TearDown exception: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Reads the metrics connection string from the settings store. With none set it only
        /// warns; otherwise it marks expired live metrics sessions as historic through the cleanup
        /// service.
        /// </summary>
        private static void CleanupMetricsSessions()
        {
            ISessionManager sessionManager = ServiceLocator.GetInstance<ISessionManager>();

            var settingsStore = ServiceLocator.GetInstance<ISettingsStore>();
            var metricSettings = new MetricsSettings(settingsStore.GetSettings("MetricsOptions", "55955B08-13AE-4A75-B5F1-23012208ACE8"));
            string connectionString = metricSettings.ConnectionString;

            if (string.IsNullOrEmpty(connectionString))
            {
                Log.Warn("Unable to cleanup live metrics sessions as no connection has been specified for metrics.");
            }
            else
            {
                var connectionInformation = new DatabaseConnectionInformation(connectionString);
                var connectionManager = ServiceLocator.GetConnectionManager(connectionInformation);

                // Only the context lookup and the cleanup call sit inside the try; their failures
                // are logged, so Initialize still goes on to start data services.
                try
                {
                    var connectionContext = connectionManager.GetConnectionContext(connectionInformation);
                    ILiveSessionCleanupService liveSessionCleanupService = ServiceLocator.GetInstance<ILiveSessionCleanupService>();
                    liveSessionCleanupService.MarkExpiredMetricsSessionsAsHistoric(sessionManager, connectionInformation, connectionContext);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to cleanup expired metrics sessions: {0}", ex.Message);
                }
            }
        }

        private static void InitialiseDataServices()
        {
            // The cast yields null when the resolved manager is not the concrete
            // DataServiceManager, and registered data services are then not initialised here.
            DataServiceManager dataServiceManager = Common.IoC.ServiceLocator.Current.GetInstance<PRIDETIX.SqlRace.DataServices.Interfaces.IDataServiceManager>() as DataServiceManager;
            if (dataServiceManager != null)
            {
                dataServiceManager.InitializeRegisteredDataServices();
            }
        }
    }
}
