/*
 * Registers the waveform display with the host as a licensed display plugin and supplies the
 * Autofac registrations it needs. The constructor stores the injected services and subscribes to
 * the DisplayPluginInitialised signal. When that signal arrives, the toolbar and menu option
 * managers are initialised. Initialise registers the display view, menu and toolbar entries,
 * capabilities, property and configuration views, the masked events and print option windows, and
 * the time delta function. It then merges the property grid editors into application resources.
 * PluginModule is exported through MEF as an IModule. Its Load method registers the plugin and its
 * collaborators, some as single instances, and scans the assembly for key input commands.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.Controls.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Plugins.WaveformDisplay.Views;
using ZenteRix.Api.Data;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer;
using ZenteRix.Platform.Controllers;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.Services;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using System.Reactive.Linq;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.WaveformDisplay
{
    /// <summary>
    /// Implements a waveform display plugin.
    /// </summary>
    internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
    {
        #region Constants

        /// <summary>
        /// Debug message
        /// </summary>
        private const string PluginInitialiseDebug = "Initialising new Waveform Display";

        /// <summary>
        /// The icon path used for the workspace entry for this plugin
        /// </summary>
        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.WaveformDisplay;component/Resources/Images/MetroDark/WaveformDisplay_16x16.png";
        /// <summary>
        /// Licence option name passed to the base constructor with the version, assembly info and
        /// licence service.
        /// </summary>
        private const string PluginLicenceOption = "Waveform";
        #endregion

        #region Fields

        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly IDisplayOptionsMenuManager displayOptionsMenuManager;
        private readonly IDisplayOptionsToolbarManager displayOptionsToolbarManager;
        private readonly IDisplayRegistry displayRegistry;
        private readonly IFunctionsFactory functionsFactory;
        private readonly IFunctionConstants functionConstants;
        /// <summary>
        /// Wrapped in Lazy so the function service is resolved only when
        /// InitializeTimeDeltaFunction reads Value during Initialise, not while the plugin is being
        /// constructed.
        /// </summary>
        private readonly Lazy<IFunctionService> functionService;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Holds the signal bus subscription made in SubscribeToSignals, keeping it referenced by
        /// the plugin.
        /// </summary>
        private readonly CompositeDisposable signalSubscriptions;
        private readonly IViewRegistry viewRegistry;

        #endregion

        #region (De)Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public Plugin(ILogger logger, ISignalBus signalBus, IPluginVersion pluginVersion, IDisplayRegistry displayRegistry, IViewRegistry viewRegistry, IAssemblyInfoProvider assemblyInfoProvider, IConfigurationViewRegister configurationViewRegister, IDisplayOptionsToolbarManager displayOptionsToolbarManager, IDisplayOptionsMenuManager displayOptionsMenuManager, ILicenceService licenceService, IFunctionsFactory functionsFactory, IFunctionConstants functionConstants, Lazy<IFunctionService> functionService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.displayRegistry = displayRegistry;
            this.viewRegistry = viewRegistry;
            this.configurationViewRegister = configurationViewRegister;
            this.displayOptionsToolbarManager = displayOptionsToolbarManager;
            this.displayOptionsMenuManager = displayOptionsMenuManager;
            this.functionsFactory = functionsFactory;
            this.functionConstants = functionConstants;
            this.functionService = functionService;
            // Must be created before SubscribeToSignals below, which adds to it; reversing the two
            // lines would throw a NullReferenceException.
            this.signalSubscriptions = new CompositeDisposable();

            // Subscribing in the constructor means the handler is attached before Initialise runs.
            // The handler uses the option managers, so they are assigned first.
            SubscribeToSignals();
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Initializes the ability of this plugin.
        /// </summary>
        public override void Initialise()
        {
            // Base initialisation runs before any of this plugin's registrations.
            base.Initialise();

            logger.Debug(PluginInitialiseDebug);

            // register the view for use displaying events.
            displayRegistry.Register<WaveformDisplayView, IWaveformDisplayViewModel>(Name);

            // register the menu icon
            displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, PluginIconPath);

            // register the toolbar icon
            displayRegistry.RegisterToolbar(Name, DisplayName, DisplayName, PluginIconPath, true);

            // We want all display capabilities.
            displayRegistry.RegisterCapabilities(Name, DisplayCapabilities.All);

            // register the properties view
            viewRegistry.RegisterDisplayPropertiesViewModel<WaveformDisplayPropertiesViewModel>(Properties.Resources.DisplayPropertiesViewName);

            // The parameter properties view model is registered under its resource name, next to
            // the display properties one above.
            viewRegistry.RegisterParameterPropertiesViewModel<WaveformParameterPropertiesViewModel>(Properties.Resources.ParameterPropertiesViewName);

            // Runs during Initialise, so the lazy function service is resolved here for the first
            // time.
            InitializeTimeDeltaFunction();

            // The configuration view is keyed by DisplayName, the same name used for the menu and
            // toolbar entries.
            configurationViewRegister.RegisterPlugin<WaveformConfigurationView, WaveformConfigurationViewModel>(DisplayName);

            // Registered by interface types. PluginModule maps these interfaces to single-instance
            // MaskedEventsWindow and MaskedEventsViewModel registrations.
            viewRegistry.RegisterView(Properties.Resources.MaskedEventsWindowName, typeof(IMaskedEventsWindow), typeof(IMaskedEventsViewModel));
            // Registered by concrete types, which PluginModule also registers as single instances.
            viewRegistry.RegisterView(Properties.Resources.WaveformPrintOptionsView, typeof(WaveformPrintOptionsView), typeof(WaveformPrintOptionsViewModel));

            // Merge required editors into the application's resources.
            MergeEditorsIntoApplicationResources();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Handler for the DisplayPluginInitialised signal. Defers the setup of
        /// the toolbar and menu entries until the display plugins are initialized.
        /// </summary>
        /// <param name="pluginInitialised"></param>
        private void HandleDisplayPluginInitialised(DisplayPluginInitialised pluginInitialised)
        {
            // The toolbar manager is initialised first, then the menu manager. This runs every
            // time the signal is published, not just once.
            displayOptionsToolbarManager.Initialise();
            displayOptionsMenuManager.Initialise();
        }

        /// <summary>
        /// Initialize the TimeDelta function.
        /// This Function is generated by <see cref="ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta.TimeDeltaFunctionGenerator"/>
        /// </summary>
        private void InitializeTimeDeltaFunction()
        {
            // A new generator is created on each call. It receives the logger, the factories, the
            // constants and the resolved function service.
            logger.Information("Time Delta Generator: Starting function generation.");
            var generator = new TimeDeltaFunctionGenerator();
            generator.Initialize(logger, functionsFactory, functionConstants, functionService.Value);
        }

        /// <summary>
        /// Subscribe to signals
        /// </summary>
        private void SubscribeToSignals()
        {
            this.signalSubscriptions.Add(this.signalBus.Subscribe<DisplayPluginInitialised>(HandleDisplayPluginInitialised));
        }

        /// <summary>
        /// Loads PropertyGridEditors.xaml from this assembly through a pack URI and appends it to
        /// the application's merged dictionaries, making its resources visible application-wide.
        /// This needs Application.Current to exist. Each call adds another copy of the dictionary.
        /// </summary>
        private static void MergeEditorsIntoApplicationResources()
        {
            var editors = new ResourceDictionary { Source = new Uri("pack://application:,,,/ZenteRix.Plugins.WaveformDisplay;component/Resources/PropertyGridEditors.xaml") };
            Application.Current.Resources.MergedDictionaries.Add(editors);
        }

        #endregion
    }

    // The MEF export lets the host discover this Autofac module as an IModule.
    [Export(typeof(IModule))]
#pragma warning disable S3260 // Non-derived "private" classes and records should be "sealed"
    public sealed class PluginModule : Module
    {
        /// <summary>
        /// Registrations chained with SingleInstance share one instance per container. The others
        /// get the lifetime given by their registration helpers.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // The container supplies all of the Plugin constructor's dependencies, including the
            // Lazy<IFunctionService> wrapper.
            builder.RegisterType<Plugin, IAtlasDisplayPlugin>();

            builder.RegisterSingleInstance<WaveformFactory, IWaveformFactory>();

            builder.RegisterType<WaveformDisplayView>();

            builder.RegisterType<WaveformDisplayViewModel, IWaveformDisplayViewModel>();

            builder.RegisterSingleInstance<WaveformDisplayPropertiesViewModel>();
            builder.RegisterType<WaveformParameterPropertiesViewModel>();

            builder.RegisterType<EventMarkerPopupView>();

            builder.RegisterType<EventMarkerPopupViewModel, IEventMarkerPopupViewModel>();

            RegisterKeyHandlingCommands(builder);

            builder.RegisterType<GraphicsItemFactory, IGraphicsItemFactory>();

            builder.RegisterType<GraphicsContext, IGraphicsContext>();

            builder.RegisterType<WaveformScene, IWaveformScene>();

            builder.RegisterType<WaveformSceneController, IWaveformSceneController>();

            // One GraphicsFactory is shared by everything that resolves IGraphicsFactory.
            builder.RegisterType<GraphicsFactory>()
                .As<IGraphicsFactory>()
                .SingleInstance();

            builder.RegisterType<TraceHighlighter, ITraceHighlighter>();

            builder.RegisterType<EventMarkerTooltipManager>()
                .As<IEventMarkerTooltipManager>();

            builder.RegisterType<ParameterInteractionManager>()
                .As<IParameterInteractionManager>();

            builder.RegisterSingleInstance<WaveformConfigurationService, IWaveformConfigurationService>();
            builder.RegisterSingleInstance<WaveformPrintOptionsService, IWaveformPrintOptionsService>();

            // These three single instances mean that the window and view model resolved through
            // the interfaces registered in Initialise are the same objects every time.
            builder.RegisterType<MaskedEventsViewModel>().As<IMaskedEventsViewModel>().SingleInstance();
            builder.RegisterType<MaskedEventsWindow>().As<IMaskedEventsWindow>().SingleInstance();
            builder.RegisterType<MaskedEventsViewModelFactory>().As<IMaskedEventsViewModelFactory>().SingleInstance();

            builder.RegisterType<WaveformPrintOptionsView>().SingleInstance();
            builder.RegisterType<WaveformPrintOptionsViewModel>().SingleInstance();
            // One IZoomStateManager is shared by every component that resolves it.
            builder.RegisterType<ZoomStateManager>().As<IZoomStateManager>().SingleInstance();
        }

        /// <summary>
        /// Registers Key Handling Commands in builder.
        /// </summary>
        private static void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // Reflection scan: every type in this assembly whose interface list, including
            // inherited interfaces, contains IKeyInputCommandInfo is registered as that service. A
            // new command class is picked up as soon as it implements the interface, and resolving
            // a collection of IKeyInputCommandInfo yields all of them.
            builder
                .RegisterTypes(typeof(PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo))).ToArray())
                .As<IKeyInputCommandInfo>();
        }
    }
#pragma warning restore S3260 // Non-derived "private" classes and records should be "sealed"
}
