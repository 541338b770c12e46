/*
 * Plugin sets up the F1 timeline inside the host. Initialise logs, sets the names, registers the
 * view and view model pair under "F1Timeline", builds the View menu, registers setting defaults
 * and registers the settings page. Show uses the same "F1Timeline" key to create the view through
 * the view factory and gives it to the timeline manager, so it depends on Initialise having run
 * first. Each menu entry's command only sends a new signal on the signal bus; it holds no
 * reference to the view or view model, and whatever listens on the bus reacts to it.
 */
namespace ZenteRix.Plugins.F1Timeline
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using ZenteRix.Api;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Plugins;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Menu;
    using ZenteRix.Api.Presentation.Plugins;
    using ZenteRix.Api.Presentation.Timeline;
    using ZenteRix.Api.Presentation.Views;
    using ZenteRix.Api.Signals;
    using ZenteRix.Plugins.F1Timeline.Interfaces;
    using ZenteRix.Plugins.F1Timeline.Signals;
    using ZenteRix.Platform.Properties;
    using ZenteRix.Plugins.F1Timeline.View;
    using ZenteRix.Plugins.F1Timeline.ViewModel;

    /// <summary>
    /// Plugin responsible for the initialisation and running of the F1 Timeline.
    /// </summary>
    internal sealed class Plugin : AtlasPluginBase, IAtlasTimelinePlugin
    {
        /// <summary>
        /// The name of plugin.
        /// </summary>
        private const string PluginName = "F1Timeline";

        /// <summary>
        /// The display name of plugin.
        /// </summary>
        private const string PluginDisplayName = "F1 Timeline";

        /// <summary>
        /// Logged at debug level as the first step of Initialise, before anything is registered.
        /// </summary>
        private const string PluginInitialiseDebug = "Initialising new F1 Timeline";

        /// <summary>
        /// A fixed value returned by Identifier, so every instance and every run reports the same
        /// plugin identity.
        /// </summary>
        private static readonly Guid PluginGuid = new Guid("45AB29B9-DADB-481B-86F7-DCF18D445AB9");

        private readonly ISessionDetailsDefaultsConfigurationService configurationService;
        private readonly IConfigurationViewRegister configurationViewRegister;
        private readonly ILogger logger;
        private readonly IMenuRegistry menuRegistry;
        private readonly ITimelineManager timelineManager;
        /// <summary>
        /// Passed as the source argument of every menu entry this instance registers; it is created
        /// per instance, unlike the fixed plugin identifier.
        /// </summary>
        private readonly Guid menuSource;
        private readonly ISignalBus signalBus;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;

        /// <summary>
        /// Initialises a new instance of the <see cref="Plugin"/> class.
        /// </summary>
        /// <param name="configurationService">The configuration service.</param>
        /// <param name="configurationViewRegister">The configuration view register to use.</param>
        /// <param name="logger">The logging service in which to use.</param>
        /// <param name="viewRegistry">The view registry in which to use.</param>
        /// <param name="viewFactory">The view factory to use.</param>
        /// <param name="signalBus">The signal bus to use.</param>
        /// <param name="menuRegistry">The menu registry to use.</param>
        /// <param name="pluginVersion">The plugin version to use.</param>
        /// <param name="timelineManager">The timeline manager to use.</param>
        /// <param name="assemblyInfoProvider">The assembly information provider.</param>
        public Plugin(
            ISessionDetailsDefaultsConfigurationService configurationService,
            IConfigurationViewRegister configurationViewRegister,
            ILogger logger,
            IViewRegistry viewRegistry,
            IViewFactory viewFactory,
            ISignalBus signalBus,
            IMenuRegistry menuRegistry,
            IPluginVersion pluginVersion,
            ITimelineManager timelineManager,
            IAssemblyInfoProvider assemblyInfoProvider) : base(pluginVersion, assemblyInfoProvider)
        {
            this.configurationService = configurationService;
            this.configurationViewRegister = configurationViewRegister;
            this.logger = logger;
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
            this.signalBus = signalBus;
            this.menuRegistry = menuRegistry;
            this.timelineManager = timelineManager;
            // A new value for each construction, so two Plugin instances register their menu
            // entries under different sources.
            this.menuSource = Guid.NewGuid();
        }

        /// <inheritdoc />
        public override string Name { get; protected set; }

        /// <inheritdoc />
        public override string DisplayName { get; protected set; }

        /// <inheritdoc />
        public override Guid Identifier
        {
            // Returns the static constant, not menuSource, so the identity does not change between
            // instances.
            get { return Plugin.PluginGuid; }
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public override void Initialise()
        {
            this.logger.Debug(Plugin.PluginInitialiseDebug);
            
            // Name and DisplayName stay null until this point, because the constructor does not
            // set them.
            this.Name = Plugin.PluginName;
            this.DisplayName = Plugin.PluginDisplayName;

            // Show later creates the view by this same key, so this registration has to exist
            // before Show is called.
            this.viewRegistry.RegisterView(Plugin.PluginName, typeof(IF1TimelineView), typeof(IF1TimelineViewModel));

            // The menu is built before the defaults and settings registration; each step uses
            // separate services.
            this.InitialiseMenu();

            this.InitialiseDefaultSettings();

            this.RegisterConfiguration();
        }

        /// <summary>
        /// Shows the timeline.
        /// </summary>
        public void Show()
        {
            // The key must match the one registered in Initialise, or the factory has nothing
            // registered to build.
            var view = this.viewFactory.CreateView<IF1TimelineView>(Plugin.PluginName);
            // Each call creates a new view instance and passes it to the timeline manager.
            this.timelineManager.SetTimelineView(view);
        }

        /// <summary>
        /// Initialises the plugin menu. 
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void InitialiseMenu()
        {
            // Registers the "F1 Timeline" entry under "_View" with no command; the next line adds
            // a command item below that same path. The underscores in the headers follow the WPF
            // convention for access keys.
            this.menuRegistry.Register(this.menuSource, null, 105, "_View", Plugin.PluginDisplayName);
            // The lambda creates a new signal on each click, so no signal instance is shared
            // between clicks.
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new ShowAllCompareSetsSignal())), null, true, false, 1, "_View", Plugin.PluginDisplayName, "Show All Compare Sets");
            // Registers the "_Zoom" submenu with no command; the two zoom items below are placed
            // under this path.
            this.menuRegistry.Register(this.menuSource, null, 106, "_View", "_Zoom");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new ZoomInSignal())), "+", true, false, 1, "_View", "_Zoom", "X Zoom _In");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new ZoomOutSignal())), "-", true, false, 2, "_View", "_Zoom", "X Zoom _Out");
            // Registers the "_Move" submenu with no command; the six navigation items that follow
            // are placed under this path.
            this.menuRegistry.Register(this.menuSource, null, 111, "_View", "_Move");
            // The shortcut text is passed as a string; this code does no key handling of its own.
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new TimelineMoveToNextLapSignal())), "Ctrl + Shift + Right Arrow", true, false, 1, "_View", "_Move", "Next _Lap");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new TimelineMoveToCurrentLapSignal())), "Ctrl + Shift + Space", true, false, 2, "_View", "_Move", "Current _Lap");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new TimelineMoveToPreviousLapSignal())), "Ctrl + Shift + Left Arrow", true, false, 3, "_View", "_Move", "Previous La_p");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new MoveToSessionStartSignal())), "Home", true, false, 3, "_View", "_Move", "S_tart");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new MoveToSessionEndSignal())), "End", true, false, 4, "_View", "_Move", "_End");
            this.menuRegistry.Register(this.menuSource, new DelegateCommand(() => this.signalBus.Send(new TimelineMoveToFastestLapSignal(null))), "Ctrl + F", true, false, 5, "_View", "_Move", "_Fastest Lap");
        }

        /// <summary>
        /// Initialises the default settings
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void InitialiseDefaultSettings()
        {
            // Defaults are registered before the settings page that shows them is registered on
            // the next step.
            this.configurationService.RegisterDefaults();
        }

        /// <summary>
        /// Registers the configuration.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private void RegisterConfiguration()
        {
            // Registers the session-details view and view model pair under the platform's Plugins
            // category and its F1 Timeline subcategory.
            this.configurationViewRegister.Register<SessionDetailsDefaultsConfigurationView, SessionDetailsDefaultsViewModel>(PlatformResources.ConfigurationCategoryPlugins, PlatformResources.ConfigurationSubCategoryF1Timeline);
        }
    }
}
