/*
 * Registers this plugin's recorder types, settings, configuration views and a shutdown hook with
 * the host, and starts and stops the interop Recorders module. Initialise drives everything in a
 * fixed order: the shutdown callback is registered first, then the recorder types, then default
 * settings and views. After that it reads the settings and starts the interop module, copies two
 * legacy values into the sqlRaceConfigurationService store, and registers the unit definition
 * window. The connection fields and isRecorderConfigLoaded are shared by RefreshSettings at
 * start-up and by HandleConfigurationSaved on every later save. recordersInitialised is set once
 * at start-up and decides whether recorders are disposed at shutdown.
 */
using System;
using System.Linq;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.Properties;
using ZenteRix.Plugins.Recorders.FileTelemetry;
using ZenteRix.Plugins.Recorders.EthernetTelemetry;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.DSTRecorder;
using ZenteRix.Api.Extensions;
using ZenteRix.Platform.Properties;
using SELNEVO.ATLAS.Recording;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.Recorders.Configuration;
using AtlasPlatformResources = ZenteRix.Api.Properties.Resources;
using EthernetMultiSessionOffloadRecorder = ZenteRix.Plugins.Recorders.EthernetTelemetry.EthernetMultiSessionOffloadRecorder;
using EthernetOffloadRecorder = ZenteRix.Plugins.Recorders.EthernetTelemetry.EthernetOffloadRecorder;
using EthernetTelemetryRecorder = ZenteRix.Plugins.Recorders.EthernetTelemetry.EthernetTelemetryRecorder;
using FileTelemetryRecorder = ZenteRix.Plugins.Recorders.FileTelemetry.FileTelemetryRecorder;

namespace ZenteRix.Plugins.Recorders
{
    using ZenteRix.Api.Presentation.ViewModels;
    using System.Windows;

    internal sealed class Plugin : AtlasAssemblyPluginBase, IAtlasRecorderPlugin
    {
        /// <summary>
        /// Option names passed to ValidateLicenceOption in RegisterRecorders. Each one gates a
        /// group of recorder types, and the offload option gates two types at once.
        /// </summary>
        private const string TelemetryLicenceOptionName = "Telemetry File Recorder & Replay";
        private const string EthernetLicenceOptionName = "Ethernet Recorder";
        private const string OffloadLicenceOptionName = "Offload Recorder";

        private readonly IConfigurationService configurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly ILogger logger;
        private readonly IRecorderEditorService recorderEditorService;
        private readonly IRecordersService recordersService;
        private readonly ILegacyConfigurationService legacyConfigurationService;
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private readonly IViewRegistry viewRegistry;

        /// <summary>
        /// Last-read copies of the recorder settings. RefreshSettings fills them at start-up.
        /// HandleConfigurationSaved replaces the five connection values only when every read
        /// succeeds and at least one of them differs.
        /// </summary>
        private bool areMetricsEnabled;
        private string connectionIdentifier;
        private string dataSource;
        private string dbEngine;
        /// <summary>
        /// True only when all five connection reads in the latest RefreshSettings or
        /// HandleConfigurationSaved pass succeeded. At start-up it decides whether
        /// Recorders.Initialise is called at all.
        /// </summary>
        private bool isRecorderConfigLoaded;
        private int port;
        /// <summary>
        /// Holds the result of Recorders.Initialise and stays false if that call was skipped.
        /// ShutdownRecorderPlugin disposes recorders only when it is true.
        /// </summary>
        private bool recordersInitialised;
        private string serverId;
        private readonly ISqlRaceConfigurationService sqlRaceConfigurationService;
        private readonly ILicenceService licenceSerive;
        private readonly IDecodeDllPathsConfigurationService decodeDllPathsConfigurationService;

        /// <summary>
        /// Only stores dependencies; pluginVersion and assemblyInfoProvider go to the base class.
        /// No registration or setting access happens until Initialise.
        /// </summary>
        public Plugin(
            ILogger logger,
            IConfigurationService configurationService,
            IConfigurationViewRegister configurationViewRegister,
            IViewRegistry viewRegistry,
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            IShutdownProcessRegistry shutdownProcessRegistry,
            ISignalBus signalBus,
            IRecordersService recordersService,
            IRecorderEditorService recorderEditorService,
            ILegacyConfigurationService legacyConfigurationService,
            ISqlRaceConfigurationService sqlRaceConfigurationService,
            ILicenceService licenceSerive,
            IDecodeDllPathsConfigurationService decodeDllPathsConfigurationService) :
            base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.configurationService = configurationService;
            this.configurationViewRegister = configurationViewRegister;
            this.viewRegistry = viewRegistry;
            this.shutdownProcessRegistry = shutdownProcessRegistry;
            this.signalBus = signalBus;

            this.recordersService = recordersService;
            this.recorderEditorService = recorderEditorService;
            this.legacyConfigurationService = legacyConfigurationService;
            this.sqlRaceConfigurationService = sqlRaceConfigurationService;
            this.licenceSerive = licenceSerive;
            this.decodeDllPathsConfigurationService = decodeDllPathsConfigurationService;
        }

        /// <summary>
        /// The order matters: defaults are registered before any setting is read, and views are
        /// registered before the configuration-saved handler can fire. If
        /// InitialiseInteropRecordersModule rethrows, the later steps do not run.
        /// </summary>
        public override void Initialise()
        {
            // This is registered before any step that can throw, so the shutdown callback is
            // already in place if starting the interop module fails.
            this.shutdownProcessRegistry.Register(this.Identifier, ShutdownRecorderPlugin);

            // Recorder registration depends only on licence checks, not on settings, so it can run
            // before defaults exist.
            this.RegisterRecorders();

            this.InitialiseDefaultSettings();

            this.RegisterConfiguration();

            // Reads the settings into fields, pushes the metrics flag, starts the interop module
            // when the connection settings loaded, and then subscribes to ConfigurationSaved.
            this.InitialiseInteropRecordersModule();

            // Both sync steps run on every start, so the stored values follow the legacy
            // configuration each time the plugin loads.
            this.UpdateSqlRaceUnlockListSearchPathSetting();

            this.UpdateSqlRaceWidebandMinLapTimeSetting();

            // The window and view-model types are resolved through their interfaces. PluginModule
            // registers both as single instances.
            this.viewRegistry.RegisterView(
                Resources.UnitDefinitionConfigurationWindowIdentity,
                typeof(IUnitDefinitionConfigurationWindow),
                typeof(IUnitDefinitionConfigurationViewModel));
        }

        /// <summary>
        /// Copies the legacy unlock list directory into an RDA setting. It writes only when the
        /// setting is absent or differs. For example, legacy "D:\Pul" against stored "D:\Pul" makes
        /// no write, while a missing setting or stored "C:\Pul" is overwritten with "D:\Pul".
        /// </summary>
        private void UpdateSqlRaceUnlockListSearchPathSetting()
        {
            string newUnlockListSearchPath;
            this.legacyConfigurationService.GetValue("ATLAS\\9.0\\Preferences", Common.Properties.Resources.Atlas9ParameterUnlockListDir, out newUnlockListSearchPath, false);

            string existingUnlockListSearchPath;
            // When TryGetRDASetting returns false, the || short-circuits and the comparison is
            // never evaluated, so the setting is created.
            if (!this.sqlRaceConfigurationService.TryGetRDASetting<string>(
                Resources.UnlockListSearchPathSetting,
                out existingUnlockListSearchPath)
            || existingUnlockListSearchPath != newUnlockListSearchPath)
            {
                this.sqlRaceConfigurationService.CreateOrUpdateRDASetting(
                    Resources.UnlockListSearchPathSetting,
                    newUnlockListSearchPath);
            }
        }

        /// <summary>
        /// Uses the same compare-then-write pattern for an integer application setting. For
        /// example, legacy 90 with stored 90 makes no call, and stored 60 is updated to 90.
        /// </summary>
        private void UpdateSqlRaceWidebandMinLapTimeSetting()
        {
            int newWidebandMinLapTime;
            this.legacyConfigurationService.GetValue(RecorderConstants.AtlasAdvRecSettingsPath, "WidebandMinLapTime", out newWidebandMinLapTime, false);

            int existingWidebandMinLapTime;
            if (!this.sqlRaceConfigurationService.TryGetApplicationSetting<int>(
                PlatformResources.WidebandMinLapTime,
                out existingWidebandMinLapTime)
            || existingWidebandMinLapTime != newWidebandMinLapTime)
            {
                this.sqlRaceConfigurationService.CreateOrUpdateApplicationSetting(
                    PlatformResources.WidebandMinLapTime,
                    newWidebandMinLapTime);
            }
        }

        /// <summary>
        /// Runs on every configuration save. It pushes a changed metrics flag to the interop module
        /// at once. The five connection values are stored only when all of them read successfully
        /// and at least one differs from the held copy.
        /// </summary>
        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            // This only writes a log line; the settings below are still read and stored while
            // initialisation is incomplete.
            if (!recordersInitialised)
            {
                this.logger.Information("Unable to update recorder configuration until initialisation complete.");
            }

            bool newAreMetricsEnabled;
            this.configurationService.TryGetBooleanValue(
                Resources.SettingsCategoryDiagnostics,
                Resources.SettingsSubCategoryMetrics,
                "Enabled",
                out newAreMetricsEnabled);

            // Pushes the flag only when it flips. Saving twice with metrics on calls
            // SetPerformanceStatsEnabled(true) once and makes no call the second time.
            if (this.areMetricsEnabled != newAreMetricsEnabled)
            {
                this.areMetricsEnabled = newAreMetricsEnabled;
                this.RefreshMetricsState();
            }

            string newConnectionIdentifier, newServerId;
            int newPort;
            string newDbEngine, newDataSource;

            // The &= chain lets a single failed read of the five make isRecorderConfigLoaded
            // false, while every read is still attempted.
            var configLoaded = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationConnectionIdentifier, out newConnectionIdentifier);
            this.isRecorderConfigLoaded = configLoaded;
            configLoaded = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationServerListenerIP, out newServerId);
            this.isRecorderConfigLoaded &= configLoaded;
            configLoaded = this.configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationServerListenerPort, out newPort);
            this.isRecorderConfigLoaded &= configLoaded;
            configLoaded = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, AtlasPlatformResources.RecordersConfigurationDbEngine, out newDbEngine);
            this.isRecorderConfigLoaded &= configLoaded;
            configLoaded = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationDataSource, out newDataSource);
            this.isRecorderConfigLoaded &= configLoaded;

            // On a failed read, the held fields keep their previous values and
            // isRecorderConfigLoaded stays false until a later save reads all five.
            if (!this.isRecorderConfigLoaded)
            {
                return;
            }

            // Determine whether the actual database-related settings have changed.
            if (newConnectionIdentifier == this.connectionIdentifier &&
                newServerId == this.serverId &&
                newPort == this.port &&
                newDbEngine == this.dbEngine &&
                newDataSource == this.dataSource)
            {
                return;
            }

            // All five values are replaced together, so the held copy always comes from a single
            // save.
            this.connectionIdentifier = newConnectionIdentifier;
            this.serverId = newServerId;
            this.port = newPort;
            this.dbEngine = newDbEngine;
            this.dataSource = newDataSource;
        }

        /// <summary>
        /// Registers fallback values for the connection settings, folder and disk-space settings,
        /// and placeholder name/value pairs in several subcategories. The final argument is false
        /// in every call. It must run before RefreshSettings reads these keys.
        /// </summary>
        private void InitialiseDefaultSettings()
        {
            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders,
                Resources.SettingsSubCategorySQLRace,
                AtlasPlatformResources.RecordersConfigurationConnectionString,
                "server=localhost;Initial Catalog=SQLEXPRESS\\SQLRACE01;Trusted_Connection=True;",
                false);

            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders, 
                Resources.SettingsSubCategorySQLRace, 
                Resources.RecordersConfigurationConnectionIdentifier, 
                ".\\SQLEXPRESS\\SQLRACE01", 
                false);

            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders, 
                Resources.SettingsSubCategorySQLRace, 
                Resources.RecordersConfigurationServerListenerIP, 
                "127.0.0.1", 
                false);
            
            // Port 7381 pairs with the loopback listener address registered above. Both are later
            // passed to Recorders.Initialise.
            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders, 
                Resources.SettingsSubCategorySQLRace, 
                Resources.RecordersConfigurationServerListenerPort, 
                7381, 
                false);

            this.configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders,
                Resources.SettingsSubCategorySQLRace,
                AtlasPlatformResources.RecordersConfigurationDbEngine,
                AtlasPlatformResources.SQLiteDbEngineIdentifier,
                false);

            configurationService.RegisterDefaultValue(
                PlatformResources.SettingsCategoryRecorders,
                Resources.SettingsSubCategorySQLRace,
                Resources.RecordersConfigurationDataSource,
                string.Empty,
                false);
                
            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, Resources.RecorderDummySettingName, Resources.RecorderDummySettingValue, false);

            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingSubCategorySysMonFolders, Resources.RecorderDummySettingName, Resources.RecorderDummySettingValue, false);

            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingFolders, Resources.RecordersConfigurationFolders, string.Empty, false);

            // Disk Space settings. 
            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, PlatformResources.RecorderConfigLowDiskSpaceThresholdSettingName, 1024, false);

            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryRecorders, PlatformResources.SettingsSubCategoryRecording, PlatformResources.RecorderConfigLowDiskSpacePollingFrequencySettingName, 60, false);

            this.configurationService.RegisterDefaultValue(PlatformResources.SettingsCategoryRecorders, Resources.DecodeDllPaths, Resources.RecorderDummySettingName, Resources.RecorderDummySettingValue, false);
            // The decode DLL paths service then sets its own defaults after the placeholder in its
            // subcategory is registered.
            decodeDllPathsConfigurationService.SetDefaultValues();
        }

        /// <summary>
        /// The handler is subscribed only after initialisation succeeds or is skipped. If
        /// Initialise throws, the exception is rethrown and no ConfigurationSaved handler is
        /// attached.
        /// </summary>
        private void InitialiseInteropRecordersModule()
        {
            this.RefreshSettings();
            // The metrics flag is pushed on every start, whether or not the connection settings
            // loaded.
            this.RefreshMetricsState();
            if (this.isRecorderConfigLoaded)
            {
                // Initialise the RecorderConfig module.
                try
                {
                    // Only the listener address and port are passed. The connection identifier,
                    // database engine and data source are read but not used here.
                    this.recordersInitialised = SELNEVO.ATLAS.Recording.Recorders.Initialise(this.serverId, this.port);
                }
                catch (Exception e)
                {
                    this.logger.Error("Failed to initialize recorders - please check the recorders log file in [Documents]\\DorroTor Electronic Systems\\ATLAS 9\\Log", e);
                    // The rethrow aborts Initialise. The legacy-setting copies and the unit
                    // definition window registration do not run.
                    throw;
                }
            }

            this.configurationService.ConfigurationSaved += HandleConfigurationSaved;
        }

        private void RefreshMetricsState()
        {
            SELNEVO.ATLAS.Recording.Recorders.SetPerformanceStatsEnabled(this.areMetricsEnabled);
        }

        /// <summary>
        /// Writes the Try results straight into the fields through out parameters. Each of the five
        /// connection reads narrows isRecorderConfigLoaded with &amp;=.
        /// </summary>
        private void RefreshSettings()
        {
            var ret = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationConnectionIdentifier, out this.connectionIdentifier);
            this.isRecorderConfigLoaded = ret;
            ret = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationServerListenerIP, out this.serverId);
            this.isRecorderConfigLoaded &= ret;
            ret = this.configurationService.TryGetInt32Value(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationServerListenerPort, out this.port);
            this.isRecorderConfigLoaded &= ret;
            ret = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, AtlasPlatformResources.RecordersConfigurationDbEngine, out this.dbEngine);
            this.isRecorderConfigLoaded &= ret;
            ret = this.configurationService.TryGetStringValue(PlatformResources.SettingsCategoryRecorders, Resources.SettingsSubCategorySQLRace, Resources.RecordersConfigurationDataSource, out this.dataSource);
            this.isRecorderConfigLoaded &= ret;
            // The metrics read is not part of isRecorderConfigLoaded. Its success or failure does
            // not affect whether recorders start.
            this.configurationService.TryGetBooleanValue(Resources.SettingsCategoryDiagnostics, Resources.SettingsSubCategoryMetrics, "Enabled", out this.areMetricsEnabled);
        }

        /// <summary>
        /// Registers the listener view by identity in viewRegistry and five configuration pages
        /// under one recorders category. Each page is keyed by its subcategory.
        /// </summary>
        private void RegisterConfiguration()
        {
            this.viewRegistry.RegisterView(Resources.SqlRaceListenerConfigurationView, typeof(ISqlRaceListenerConfigurationView), typeof(ISqlRaceListenerConfigurationViewModel));

            this.configurationViewRegister.Register<RecorderConfigurationView, RecorderConfigurationViewModel>(AtlasPlatformResources.RecordersConfigurationCategory, Resources.RecordersConfigurationSubCategoryRecording);
            this.configurationViewRegister.Register<SqlRaceListenerConfigurationView, SqlRaceListenerConfigurationViewModel>(AtlasPlatformResources.RecordersConfigurationCategory, AtlasPlatformResources.RecordersConfigurationSubCategorySQLRace);
            this.configurationViewRegister.Register<SysMonFolderConfigurationView, SysMonFolderConfigurationViewModel>(AtlasPlatformResources.RecordersConfigurationCategory, Resources.RecordersConfigurationSubCategorySysMonFolders);

            this.configurationViewRegister.Register<FoldersView, FoldersViewModel>(AtlasPlatformResources.RecordersConfigurationCategory, Resources.RecordersConfigurationFolders);
            this.configurationViewRegister.Register<DecodeDllPathsView, DecodeDllPathsViewModel>(AtlasPlatformResources.RecordersConfigurationCategory, Resources.DecodeDllPaths);
        }

        /// <summary>
        /// Uses one id for both services, which links a recorder type to its editor. The long name
        /// goes to recordersService and the short name to recorderEditorService.
        /// </summary>
        private void RegisterRecorder<TRecorder, TView, TViewModel>(Guid id, string name, string shortName)
            where TRecorder : IRecorder
            where TView : FrameworkElement
            where TViewModel : RecorderViewModelBase
        {
            this.recordersService.Register<TRecorder>(id, name);
            this.recorderEditorService.Register<TView, TViewModel>(id, shortName);
        }

        private void RegisterRecorders()
        {
            // DST is registered with no licence check, so at least this one type is always
            // available.
            this.RegisterRecorder<DSTRecorder.DSTRecorder, DSTRecorderView, DSTRecorderViewModel>(DSTRecorder.DSTRecorder.UniqueId, Resources.RecorderTypeNameDST, "DST");

            if (licenceSerive.ValidateLicenceOption(TelemetryLicenceOptionName))
            {
                this.RegisterRecorder<FileTelemetryRecorder, FileTelemetryRecorderView, FileTelemetryRecorderViewModel>(FileTelemetryRecorder.UniqueId, Resources.RecorderTypeNameFile, "FTR");
            }

            if (licenceSerive.ValidateLicenceOption(EthernetLicenceOptionName))
            {
                this.RegisterRecorder<EthernetTelemetryRecorder, EthernetTelemetryRecorderView, EthernetTelemetryRecorderViewModel>(EthernetTelemetryRecorder.UniqueId, Resources.RecorderTypeNameEthernet, "ETN");
            }

            // A single licence option enables both offload recorder types.
            if (licenceSerive.ValidateLicenceOption(OffloadLicenceOptionName))
            {
                this.RegisterRecorder<EthernetMultiSessionOffloadRecorder, EthernetMultiSessionOffloadRecorderView, EthernetMultiSessionOffloadRecorderViewModel>(EthernetMultiSessionOffloadRecorder.UniqueId, Resources.RecorderTypeNameEthernetMultiSessionOffload, "MSO");

                this.RegisterRecorder<EthernetOffloadRecorder, EthernetOffloadRecorderView, EthernetOffloadRecorderViewModel>(EthernetOffloadRecorder.UniqueId, Resources.RecorderTypeNameEthernetOffload, "EOF");
            }
        }

        /// <summary>
        /// Sends a status message first. It then disposes every IDisposable recorder across all
        /// type controllers. Recorders.Shutdown runs in finally, so it is called even when a
        /// Dispose throws or the recorders never initialised.
        /// </summary>
        private void ShutdownRecorderPlugin()
        {
            signalBus.SendStatusMessage(Resources.ShuttingDownRecorder, StatusMessageState.Success);

            try
            {
                var typeControllers = this.recordersService.RecorderTypeControllers;
                // The null check comes before Any() so that Any() is never called on null. When
                // recordersInitialised is false, disposal is skipped entirely.
                if (typeControllers != null && this.recordersInitialised && typeControllers.Any())
                {
                    // Dispose the recorders.
                    foreach (var recorderType in typeControllers.SelectMany(x => x.Recorders).OfType<IDisposable>())
                    {
                        recorderType.Dispose();
                    }
                }
            }
            finally
            {
                SELNEVO.ATLAS.Recording.Recorders.Shutdown();
            }
        }
    }
}
