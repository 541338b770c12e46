/*
 * Registers the scatterplot display with the platform registries, under a licence option passed to
 * the base class. The registrations cover its dialogs, configuration view, property view models,
 * selected-parameter presenter and print options view. The constructor stores the injected
 * services and subscribes to DisplayPluginInitialised on the signal bus. When that signal arrives,
 * the display options toolbar and menu managers are initialised. Initialise runs the base
 * initialisation first, then registers the dialogs and configuration view, and ends with
 * RegisterDisplay, which ties view, view model, menu, toolbar, icon and capabilities to the
 * plugin's Name.
 */
using System;
using System.Reactive.Disposables;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Controls.Interfaces;
using ZenteRix.Plugins.Scatterplot.Dialogs;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Properties;
using ZenteRix.Plugins.Scatterplot.Scatterplot;
using ZenteRix.Plugins.Scatterplot.ViewModels;
using ZenteRix.Plugins.Scatterplot.Views;

namespace ZenteRix.Plugins.Scatterplot
{
	/// <summary>
	/// This is the starting point for your Plugin.  It is called to register any components, views etc. with the core platform.
	/// </summary>
	internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
	{
		/// <summary>
		/// Pack URI of the 16x16 icon in this assembly's resources, used by both the menu and the
		/// toolbar entries registered in RegisterDisplay.
		/// </summary>
		private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.Scatterplot;component/Resources/MetroDark/ScatterDisplay16x16.png";
		/// <summary>
		/// Licence option name handed to the base class constructor.
		/// </summary>
		private const string PluginLicenseOption = "Scatterplot";

		private readonly IViewRegistry viewRegistry;
		private readonly IViewService viewService;
		private readonly IDisplayRegistry displayRegistry;
		private readonly IConfigurationViewRegister configurationViewRegister;
		private readonly IScatterplotConfigurationService scatterplotConfigurationService;

		private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;

		private readonly IDisplayOptionsToolbarManager displayOptionsToolbarManager;

		private readonly IDisplayOptionsMenuManager displayOptionsMenuManager;

		private readonly ISignalBus signalBus;
		/// <summary>
		/// Collects the subscription returned by the signal bus so the subscriptions can be
		/// disposed as one group.
		/// </summary>
		private readonly CompositeDisposable signalSubscriptions;

		public Plugin(
			ISignalBus signalBus,
			IPluginVersion pluginVersion,
			IDisplayRegistry displayRegistry,
			IViewRegistry viewRegistry,
			IViewService viewService,
			IAssemblyInfoProvider assemblyInfoProvider,
			ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
			IDisplayOptionsToolbarManager displayOptionsToolbarManager,
			IDisplayOptionsMenuManager displayOptionsMenuManager,
			IConfigurationViewRegister configurationViewRegister,
			IScatterplotConfigurationService scatterplotConfigurationService,
			ZenteRix.Api.ILicenceService licenseService)
			: base(pluginVersion, assemblyInfoProvider, licenseService, PluginLicenseOption)
		{
			this.displayRegistry = displayRegistry;
			this.displayOptionsToolbarManager = displayOptionsToolbarManager;
			this.displayOptionsMenuManager = displayOptionsMenuManager;
			this.signalBus = signalBus;
			this.viewRegistry = viewRegistry;
			this.viewService = viewService;
			this.configurationViewRegister = configurationViewRegister;
			this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
			this.scatterplotConfigurationService = scatterplotConfigurationService;

			// Must be created before SubscribeToSignals, which adds to it; swapping these two
			// lines would call Add on a null field.
			signalSubscriptions = new CompositeDisposable();
			SubscribeToSignals();
		}

		public override void Initialise()
		{
			base.Initialise();

			// Pairs the best-fit lines editor dialog with its view model in the view service,
			// keyed by a resource string.
			viewService.Register<BestFitLinesEditorDialog, BestFitLinesEditorDialogViewModel>(Resources.BestFitLinesEditorDialog);

			configurationViewRegister.RegisterPlugin<ScatterplotConfigurationView, ScatterplotConfigurationViewModel>(DisplayName);

			viewRegistry.RegisterView(Resources.BestFitLineParameterSetDialog, typeof(BestFitLineParameterSetDialog), typeof(BestFitLineParameterSetDialogViewModel));

			RegisterDisplay();
		}

		/// <summary>
		/// The signal's content is not read; its arrival only triggers toolbar and menu setup.
		/// </summary>
		private void HandleDisplayPluginInitialised(DisplayPluginInitialised pluginInitialised)
		{
			displayOptionsToolbarManager.Initialise();
			displayOptionsMenuManager.Initialise();
		}

		/// <summary>
		/// Every display registration here uses the plugin's Name as key, so the view, menu and
		/// toolbar entries, presenter and capabilities all refer to the same display.
		/// </summary>
		private void RegisterDisplay()
		{
			displayRegistry.Register<ScatterplotView, ScatterplotViewModel>(Name);
			displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, PluginIconPath);
			displayRegistry.RegisterToolbar(Name, DisplayName, DisplayName, PluginIconPath, true);

			viewRegistry.RegisterDisplayPropertiesViewModel<ScatterplotDisplayPropertiesViewModel>(Resources.ScatterplotDisplayPropertiesViewName);
			viewRegistry.RegisterParameterPropertiesViewModel<ScatterplotParameterPropertiesViewModel>(Resources.ScatterplotParameterPropertiesViewName);

			// Registered by interface; PluginModule binds both interfaces to single instances.
			selectedParameterPresenterRegistry.Register(Name, typeof(IScatterplotSelectedParameterPresenterView), typeof(IScatterplotSelectedParameterPresenterViewModel), true);
			
			viewRegistry.RegisterView(Resources.ScatterplotPrintOptionsView, typeof(ScatterplotPrintOptionsView), typeof(ScatterplotPrintOptionsViewModel));

			// The capability flags are combined with bitwise OR into one value.
			displayRegistry.RegisterCapabilities(Name, DisplayCapabilities.PlaybackSlaving | DisplayCapabilities.Syncable | DisplayCapabilities.EditableParameterProperties | DisplayCapabilities.SelectedParameterPresenter);
		}

		private void SubscribeToSignals()
		{
			signalSubscriptions.Add(signalBus.Subscribe<DisplayPluginInitialised>(HandleDisplayPluginInitialised));
		}
	}
}
