/*
 * Registers a surface map display with the host application when the plugin initialises. The
 * constructor keeps four injected registries and passes the licence option to the base class.
 * Initialise runs the base initialisation first and then RegisterDisplay. RegisterDisplay records
 * the view and view model pairs, the menu and toolbar entries, the selected parameter presenter
 * and the key handlers in those registries.
 */
using ZenteRix.Api;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
using ISelectedParameterPresenterRegistry = ZenteRix.Api.Presentation.ParameterBrowser.ISelectedParameterPresenterRegistry;
using ZenteRix.Plugins.SurfaceMapDisplay.Views;
using ZenteRix.Plugins.SurfaceMapDisplay.SurfaceMap;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.SurfaceMapDisplay.Properties;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Views;


namespace ZenteRix.Plugins.SurfaceMapDisplay;

internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
{
    /// <summary>
    /// Pack URI of an image resource compiled into this plugin's assembly; the menu entry and the
    /// toolbar entry both use it.
    /// </summary>
    private const string DisplayIconUri = "pack://application:,,,/ZenteRix.Plugins.SurfaceMapDisplay;component/Resources/Images/MetroDark/surfacemap.png";
    /// <summary>
    /// Licence option name passed to the base constructor for this plugin.
    /// </summary>
    private const string PluginLicenceOption = "Surface Map";
    private readonly IDisplayRegistry displayRegistry;
    private readonly IKeyActionService keyActionService;
    private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;
    private readonly IViewRegistry viewRegistry;

    public Plugin(IDisplayRegistry displayRegistry, IPluginVersion pluginVersion, IAssemblyInfoProvider assemblyInfoProvider, ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry, IKeyActionService keyActionService, IViewRegistry viewRegistry, ILicenceService licenceService) :
        base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
    {
        this.displayRegistry = displayRegistry;
        this.keyActionService = keyActionService;
        this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
        this.viewRegistry = viewRegistry;
    }

    public override void Initialise()
    {
        // The base initialisation completes before any display registration.
        base.Initialise();

        RegisterDisplay();
    }

    private void RegisterDisplay()
    {
        // The same Resources.DisplayViewName key is used for the toolbar and the selected
        // parameter presenter, so all three entries change together if this key changes.
        displayRegistry.Register<SurfaceMapDisplayView, SurfaceMapDisplayViewModel>(Resources.DisplayViewName);
        // The menu entry is keyed by the plugin's Name, while the toolbar is keyed by the view
        // name resource.
        displayRegistry.RegisterMenu(Name, DisplayName, DisplayName, DisplayIconUri);
        displayRegistry.RegisterToolbar(Resources.DisplayViewName, DisplayName, DisplayName, DisplayIconUri, true);

        viewRegistry.RegisterDisplayPropertiesViewModel<SurfaceMapDisplayPropertiesViewModel>(Resources.DisplayPropertiesViewName);
        // The parameter properties view is registered through the generic container interfaces,
        // closed over the surface map parameter properties view model.
        viewRegistry.RegisterView(Resources.ParameterPropertiesViewName,
            typeof(ISelectedParameterPropertiesContainerView), typeof(ISelectedParameterPropertiesContainerViewModel<SurfaceMapDisplayParameterPropertiesViewModel>));
        selectedParameterPresenterRegistry.Register(Resources.DisplayViewName,
            typeof(IDisplaySetSelectedParameterPresenterView), typeof(IDisplaySetSelectedParameterPresenterViewModel), true);
        // Both key handlers target SurfaceMapDisplayViewModel, one for the parameter browser and
        // one for the display properties.
        keyActionService.RegisterParameterBrowserKeyHandler<SurfaceMapDisplayViewModel>();
        keyActionService.RegisterDisplayPropertiesKeyHandler<SurfaceMapDisplayViewModel>();
    }
}
