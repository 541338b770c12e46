/*
 * Registers the alarm plugin's factories, handlers, services, stores, view models and windows in
 * an Autofac container, and defines the plugin object that hooks them into the host. Factories
 * without SingleInstance use Autofac's default per-dependency lifetime, so each resolve builds a
 * new object; the others share one instance per container. Handlers are found by reflection and
 * auto-activated, so they are built when the container is built even though nothing asks for them.
 * Plugin receives the host registries through its constructor and uses them only in Initialise.
 * Initialise registers views, the status bar item, commands, a file serializer and the automation
 * service, then sends AlarmPluginInitialised.
 */
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Automation.Api;
using ZenteRix.Plugins.Alarm.Commands;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.Signal;
using ZenteRix.Plugins.Alarm.ViewModels;
using ZenteRix.Plugins.Alarm.Views;
using ZenteRix.Platform.Interfaces;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;

namespace ZenteRix.Plugins.Alarm
{
    /// <summary>
    /// Exported through MEF under the Autofac IModule contract, so a host that composes exports of
    /// that contract can obtain this module and run Load.
    /// </summary>
    [Export(typeof(Autofac.Core.IModule))]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class PluginModule : Autofac.Module
    {
        protected override void Load(Autofac.ContainerBuilder builder)
        {
            // Plugin is exposed only as IAtlasPlugin, with the default per-dependency lifetime.
            builder.RegisterType<Plugin>().As<IAtlasPlugin>();

            builder.RegisterType<Factories.AlarmDefinitionFactory>().As<IAlarmDefinitionFactory>();
            builder.RegisterType<Factories.AlarmGroupFactory>().As<IAlarmGroupFactory>();

            builder.RegisterType<Factories.AlarmFunctionFactory>().As<IAlarmFunctionFactory>();

            builder.RegisterType<Factories.AlarmSpeechSynthesizerServiceFactory>()
                .As<IAlarmSpeechSynthesizerServiceFactory>().SingleInstance();

            builder.RegisterType<Factories.AlarmTimedSampleDataResultFactory>()
                .As<IAlarmTimedSampleDataResultFactory>().SingleInstance();

            builder.RegisterType<Factories.AlarmRequestTimeRangeFactory>()
                .As<IAlarmRequestTimeRangeFactory>().SingleInstance();

            // The namespace test is an exact match, so types in nested namespaces are not picked
            // up. The name test is ordinal and case-sensitive: "AlarmHandler" matches but
            // "Alarmhandler" does not. Abstract classes are skipped, and so are interfaces, which
            // reflection reports as abstract.
            foreach (var type in ThisAssembly.GetTypes()
                .Where(x => x.Namespace == "ZenteRix.Plugins.Alarm.Handlers"
                         && x.Name.EndsWith("Handler", StringComparison.Ordinal)
                         && !x.IsAbstract))
            {
                // Each handler is registered only as its own type, not as any interface.
                // AutoActivate makes Autofac construct it when the container is built, and
                // SingleInstance keeps that one instance for later resolves.
                builder.RegisterType(type).SingleInstance().AutoActivate();
            }

            builder.RegisterType<Repositories.AlarmRepository>().As<IAlarmRepository>().SingleInstance();

            builder.RegisterType<Services.AudioService>().As<IAudioService>().SingleInstance();
            builder.RegisterType<Services.AlarmBuildService>().As<IAlarmBuildService>().SingleInstance();

            builder.RegisterType<Services.AlarmConfigurationService>().As<IAlarmConfigurationService>().SingleInstance();
            builder.RegisterType<Services.AlarmDataProcessorService>().As<IAlarmDataProcessorService>().SingleInstance();
            builder.RegisterType<Services.AlarmLoadService>().As<IAlarmLoadService>().SingleInstance();
            builder.RegisterType<Services.AlarmLogService>().As<IAlarmLogService>().SingleInstance();
            builder.RegisterType<Services.AlarmParameterService>().As<IAlarmParameterService>().SingleInstance();
            builder.RegisterType<Services.AlarmPersistenceService>().As<IAlarmPersistenceService>().SingleInstance();
            builder.RegisterType<Services.AlarmService>().As<IAlarmService>().SingleInstance();
            builder.RegisterType<Services.AlarmSessionEventService>().As<IAlarmSessionEventService>().SingleInstance();
            builder.RegisterType<Services.AlarmSetMarkerService>().As<IAlarmSetMarkerService>().SingleInstance();
            // The summary service is exposed under two services. Because it is SingleInstance,
            // IAlarmSummaryService and IInitialise resolve to the same object.
            builder.RegisterType<Services.AlarmSummaryService>().As<IAlarmSummaryService>().As<Api.Initialisation.IInitialise>().SingleInstance();
            builder.RegisterType<Services.AlarmUIService>().As<IAlarmUIService>().SingleInstance();
            builder.RegisterType<Services.AlarmPopUpService>().As<IAlarmPopUpService>().SingleInstance();
            // No SingleInstance here, so every resolve of IAlarmWorkbookConfigurationFactory
            // yields a new factory.
            builder.RegisterType<Factories.AlarmWorkbookConfigurationFactory>().As<IAlarmWorkbookConfigurationFactory>();
            builder.RegisterType<Services.AlarmsConfigurationService>().As<IAlarmsConfigurationService>().SingleInstance();
            builder.RegisterType<Services.AlarmsAutomationServices>().As<IAlarmsAutomationServices>().SingleInstance();
            builder.RegisterType<Services.AlarmInfosProvider>().As<IAlarmInfosProvider>().SingleInstance();
            builder.RegisterType<Services.RunOnLoadFeature>().As<IRunOnLoadFeature>().SingleInstance();

            builder.RegisterType<Stores.AlarmDefinitionStore>().As<IAlarmDefinitionStore>().SingleInstance();

            builder.RegisterType<Stores.AlarmGroupStore>().As<IAlarmGroupStore>().SingleInstance();

            builder.RegisterType<Stores.AlarmInfoStore>().As<IAlarmInfoStore>().SingleInstance();

            builder.RegisterType<Stores.AlarmParameterSetControllerStore>().As<IAlarmParameterSetControllerStore>().SingleInstance();

            builder.RegisterType<Stores.AlarmParameterSetProviderStore>().As<IAlarmParameterSetProviderStore>().SingleInstance();

            builder.RegisterType<Stores.AlarmParameterStore>().As<IAlarmParameterStore>().SingleInstance();

            builder.RegisterType<Stores.AlarmSessionStore>().As<IAlarmSessionStore>().SingleInstance();

            builder.RegisterType<Stores.LoadedCompositeSessionStore>().As<ILoadedCompositeSessionStore>().SingleInstance();

            // The editor window and its model are single instances, so every resolve returns the
            // same Window. AlarmEditorWindow hides instead of closing, which keeps that shared
            // instance reusable.
            builder.RegisterType<AlarmEditorWindow>().As<IAlarmEditorWindow>().SingleInstance();
            builder.RegisterType<AlarmEditorWindowModel>().As<IAlarmEditorWindowModel>().SingleInstance();
            builder.RegisterType<AlarmEditorViewModel>().As<IAlarmEditorViewModel>().SingleInstance();
            builder.RegisterType<AlarmSummaryViewModel>().As<IAlarmSummaryViewModel>().SingleInstance();

            builder.RegisterType<AlarmPropertiesViewModel>().As<IAlarmPropertiesViewModel>().SingleInstance();
            builder.RegisterType<AlarmPropertiesWindow>().As<IAlarmPropertiesWindow>().SingleInstance();

            builder.RegisterType<GroupPropertiesViewModel>().As<IGroupPropertiesViewModel>().SingleInstance();
            builder.RegisterType<GroupPropertiesWindow>().As<IGroupPropertiesWindow>().SingleInstance();

            builder.RegisterType<AlarmStatusBarViewModel>().As<IAlarmStatusBarViewModel>().SingleInstance();
            // Registered only as its concrete type. This is the same type handed to the status bar
            // registry in RegisterStatusBarItem.
            builder.RegisterType<AlarmStatusBarView>();
        }
    }

    /// <summary>
    /// The base class takes the licence option below along with version and assembly information.
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase
    {
        private const string PluginInitialiseDebug = "Initialising Alarm Plugin";
        /// <summary>
        /// Pack URI of an image compiled into this assembly, used as the toolbar icon for the
        /// editor command.
        /// </summary>
        private const string ToolBarIconResourcePath = "pack://application:,,,/ZenteRix.Plugins.Alarm;component/Resources/Images/MetroDark/AlarmEditor16x16.png";
        /// <summary>
        /// Handed to the base constructor as the licence option name.
        /// </summary>
        private const string PluginLicenceOption = "Alarms/Checks";
        private readonly IComponentResolver componentResolver;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly IFileSerializer fileSerializer;
        private readonly ILogger logger;
        private readonly IMenuRegistry menuRegistry;
        private readonly ISignalBus signalBus;
        private readonly IStatusBarRegistry statusBarRegistry;
        private readonly IToolbarRegistry toolbarRegistry;
        private readonly IViewRegistry viewRegistry;
        private readonly IAutomationServicesRegistry automationServiceRegistry;

        /// <summary>
        /// The constructor only stores dependencies. No registration happens until Initialise runs.
        /// </summary>
        public Plugin(
            ILogger logger,
            IPluginVersion pluginVersion,
            IAssemblyInfoProvider assemblyInfoProvider,
            IViewRegistry viewRegistry,
            IStatusBarRegistry statusBarRegistry,
            IToolbarRegistry toolbarRegistry,
            IMenuRegistry menuRegistry,
            IConfigurationViewRegister configurationViewRegister,
            ISignalBus signalBus,
            IFileSerializer fileSerializer,
            IComponentResolver componentResolver,
            ILicenceService licenceService,
            IAutomationServicesRegistry automationServiceRegistry)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.logger = logger;
            this.viewRegistry = viewRegistry;
            this.statusBarRegistry = statusBarRegistry;
            this.toolbarRegistry = toolbarRegistry;
            this.menuRegistry = menuRegistry;
            this.configurationViewRegister = configurationViewRegister;
            this.signalBus = signalBus;
            this.fileSerializer = fileSerializer;
            this.componentResolver = componentResolver;
            this.automationServiceRegistry=automationServiceRegistry;
        }

        /// <summary>
        /// base.Initialise runs before any registration. The AlarmPluginInitialised signal is sent
        /// only after every registration call has returned.
        /// </summary>
        public override void Initialise()
        {
            base.Initialise();

            logger.Debug(PluginInitialiseDebug);

            RegisterViews();
            RegisterStatusBarItem();
            RegisterMenuItems();
            RegisterFileSerializers();
            RegisterAutomationService();

            signalBus.Send(new AlarmPluginInitialised());
        }

        private void RegisterFileSerializers()
        {
            // The lambda defers resolving the adapter until the serializer invokes it. Each
            // invocation resolves again through componentResolver.
            fileSerializer.Register(Resources.A10AlarmFileExtension, () => componentResolver.Resolve<IJsonFormatAdapter>());
        }

        private void RegisterAutomationService()
        {
            // Resolves the single IAlarmsAutomationServices instance from PluginModule and offers
            // it to the host under its interface type. The TryRegister result is not checked, so
            // Initialise carries on either way.
            var alarmsAutomationServices = componentResolver.Resolve<IAlarmsAutomationServices>();
            automationServiceRegistry.TryRegister(typeof(IAlarmsAutomationServices), alarmsAutomationServices);
        }

        private void RegisterMenuItems()
        {
            // The same command type is registered on both the toolbar and the menu under this
            // plugin's Identifier. Either entry therefore opens the editor through
            // ShowAlarmEditorWindowCommand.
            toolbarRegistry.Register<ShowAlarmEditorWindowCommand>(
                Identifier,
                new Uri(ToolBarIconResourcePath),
                @"DataSource",
                string.Empty,
                Resources.ShowAlarmEditor);

            menuRegistry.Register<ShowAlarmEditorWindowCommand>(
                Identifier,
                289,
                Resources.MenuItemTools,
                Resources.MenuItemAlarmEditor);

            // Pairs the configuration view with its view model under the options menu name from
            // the resources.
            configurationViewRegister.RegisterPlugin<AlarmConfigurationView, AlarmConfigurationViewModel>(Resources.AlarmOptionsMenuName);
        }

        private void RegisterStatusBarItem()
        {
            // Passes the view's concrete type and the view model's interface type. The view model
            // interface is a single instance in PluginModule, so it is shared.
            statusBarRegistry.Register(typeof(AlarmStatusBarView), typeof(IAlarmStatusBarViewModel));
        }

        private void RegisterViews()
        {
            // Each identity maps a window interface to its view-model interface. Both members of
            // each pair are registered SingleInstance in PluginModule.
            viewRegistry.RegisterView(Resources.AlarmEditorWindowIdentity, typeof(IAlarmEditorWindow), typeof(IAlarmEditorWindowModel));
            viewRegistry.RegisterView(Resources.AlarmPropertiesWindowIdentity, typeof(IAlarmPropertiesWindow), typeof(IAlarmPropertiesViewModel));
            viewRegistry.RegisterView(Resources.GroupPropertiesWindowIdentity, typeof(IGroupPropertiesWindow), typeof(IGroupPropertiesViewModel));
        }
    }
}
