/*
 * Wires the load map display into the host. The constructor stores the injected services and
 * subscribes to the display-plugin-initialised signal, and licensing is delegated to the base
 * class with a fixed option name. Initialise registers the display's view, view model, menu and
 * toolbar entries, property view models and selected-parameter presenter under the plugin's Name.
 * It then merges the property-grid editor dictionary into application resources. When the signal
 * arrives, the display-options toolbar and menu managers are initialised.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;

using SciChart.Charting;

using ZenteRix.Api;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Controls.Interfaces;
using ZenteRix.Plugins.LoadmapDisplay.Loadmap;
using ZenteRix.Plugins.LoadmapDisplay.Properties;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

using Autofac;

namespace ZenteRix.Plugins.LoadmapDisplay
{
    internal sealed class Plugin
        : AtlasLicencedPluginBase,
        Api.Presentation.Plugins.IAtlasDisplayPlugin
    {
        #region Constants

        private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.LoadmapDisplay;component/Resources/MetroDark/LoadmapDisplay16x16.png";

        /// <summary>
        /// Passed to the licensed base class as this plugin's licence option.
        /// </summary>
        private const string PluginLicenceOption = "Load Map";

        #endregion


        #region Fields

        private readonly IDisplayOptionsMenuManager displayOptionsMenuManager;

        private readonly IDisplayOptionsToolbarManager displayOptionsToolbarManager;

        private readonly IDisplayRegistry displayRegistry;

        private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;

        private readonly ISignalBus signalBus;

        /// <summary>
        /// Collects the signal-bus subscriptions so they can be disposed together as one object.
        /// </summary>
        private readonly CompositeDisposable signalSubscriptions;

        #endregion


        #region Constructors

        public Plugin(
            ISignalBus signalBus,
            IPluginVersion pluginVersion,
            IDisplayRegistry displayRegistry,
            IAssemblyInfoProvider assemblyInfoProvider,
            ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,           
            IDisplayOptionsToolbarManager displayOptionsToolbarManager,
            IDisplayOptionsMenuManager displayOptionsMenuManager,
            ILicenceService licenceService)
            : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
        {
            this.displayRegistry = displayRegistry;
            this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
            this.displayOptionsToolbarManager = displayOptionsToolbarManager;
            this.displayOptionsMenuManager= displayOptionsMenuManager;
            this.signalBus = signalBus;
            
            // Must be created before SubscribeToSignals, which adds to it; subscribing here lets
            // the signal be handled even before Initialise runs.
            signalSubscriptions = new CompositeDisposable();           
            SubscribeToSignals();
        }

        #endregion


        #region 'atlasPlugin' Methods

        public override void Initialise()
        {
            base.Initialise();

            // Every registry call uses the plugin's Name as the key, so the view, menu, toolbar,
            // properties and presenter registrations all refer to the same display.
            RegisterDisplay();
            MergeEditorsIntoApplicationResources();
        }

        #endregion


        #region Signal Handing Methods

        /// <summary>
        /// The signal's payload is ignored; it only triggers initialising both managers, which
        /// PluginModule registers as single instances so every display shares them.
        /// </summary>
        private void HandleDisplayPluginInitialised(DisplayPluginInitialised pluginInitialised)
        {
            displayOptionsToolbarManager.Initialise();
            displayOptionsMenuManager.Initialise();
        }

        #endregion


        #region Private Methods

        private void RegisterDisplay()
        {
            displayRegistry.Register<Loadmap.LoadmapDisplayView, LoadmapDisplayViewModel>(Name);
            displayRegistry.RegisterMenu(Name, DisplayName, Resources.LoadmapDisplayName, PluginIconPath);
            displayRegistry.RegisterToolbar(Name, DisplayName, Resources.LoadmapDisplayName, PluginIconPath, true);
            displayRegistry.RegisterDisplayProperties<LoadmapDisplayPropertiesViewModel>(Name);
            displayRegistry.RegisterParameterProperties<LoadmapParameterPropertiesViewModel>(Name);

            // Interface types are passed rather than instances; PluginModule maps both to single
            // instances, so one presenter view and view model pair is shared.
            selectedParameterPresenterRegistry.Register(
                Name,
                typeof(IDisplaySetSelectedParameterPresenterView),
                typeof(IDisplaySetSelectedParameterPresenterViewModel),
                true);
        }
        
        private void SubscribeToSignals()
        {
            signalSubscriptions.Add(signalBus.Subscribe<DisplayPluginInitialised>(HandleDisplayPluginInitialised));
          
        }

        private void MergeEditorsIntoApplicationResources()
        {
            ResourceDictionary r = new ResourceDictionary { Source = new Uri("pack://application:,,,/ZenteRix.Plugins.LoadmapDisplay;component/Resources/PropertyGridEditors.xaml") };
            // Merging into the application-wide dictionaries makes the editor resources resolvable
            // from any window; Application.Current must be non-null, so this only works inside a
            // running WPF application.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(r);
        }

        #endregion

    }
}
