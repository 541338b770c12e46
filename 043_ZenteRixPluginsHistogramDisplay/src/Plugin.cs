/*
 * Adds a histogram display to the host application, tied through its licenced base class to the
 * licence option "Histogram". Load in the MEF-exported Autofac module registers the plugin, its
 * view and view model, its chart and label factories and services, and the key-input command types
 * found in this assembly. Initialise then records the display under the plugin's Name in the
 * display, menu, toolbar, properties, selected-parameter and key-handler registries.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Plugins.HistogramDisplay.Factories;
using ZenteRix.Plugins.HistogramDisplay.Properties;
using ZenteRix.Plugins.HistogramDisplay.PropertyPanels;
using ZenteRix.Plugins.HistogramDisplay.Services;
using ZenteRix.Plugins.HistogramDisplay.Views;

namespace ZenteRix.Plugins.HistogramDisplay
{
  /// <summary>
  /// Version, assembly info and licence service go straight to the licenced base class together
  /// with the licence option; the three registries kept here are used only in Initialise.
  /// </summary>
  internal sealed class Plugin : AtlasLicencedPluginBase, IAtlasDisplayPlugin
  {
    private const string PluginIconPath = "pack://application:,,,/ZenteRix.Plugins.HistogramDisplay;component/Resources/Images/MetroDark/HistogramDisplay_16x16.png";
    private const string PluginLicenceOption = "Histogram";
    private readonly IDisplayRegistry displayRegistry;
    private readonly IKeyActionService keyActionService;
    private readonly ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry;

    public Plugin(IDisplayRegistry displayRegistry,
      IPluginVersion pluginVersion,
      IAssemblyInfoProvider assemblyInfoProvider,
      ISelectedParameterPresenterRegistry selectedParameterPresenterRegistry,
      IKeyActionService keyActionService,
      ILicenceService licenceService)
      : base(pluginVersion, assemblyInfoProvider, licenceService, PluginLicenceOption)
    {
      this.displayRegistry = displayRegistry;
      this.keyActionService = keyActionService;
      this.selectedParameterPresenterRegistry = selectedParameterPresenterRegistry;
    }

    public override void Initialise()
    {
      // base.Initialise runs before any registration, so the base class finishes its own setup
      // first. Every registration after it uses the same Name as its key, which ties the view,
      // menu and toolbar entries, property panels, presenter and key handlers to this one display.
      base.Initialise();
      displayRegistry.Register<HistogramDisplayView, ViewModels.HistogramDisplayViewModel>(Name);
      displayRegistry.RegisterMenu(Name, Resources.PluginDescription, Resources.PluginDescription, PluginIconPath);
      displayRegistry.RegisterToolbar(Name, Resources.PluginDescription, Resources.PluginDescription, PluginIconPath, visible: true);
      displayRegistry.RegisterDisplayProperties<HistogramDisplayPropertiesViewModel>(Name);
      displayRegistry.RegisterParameterProperties<HistogramDisplayParameterPropertiesViewModel>(Name);
      // The presenter uses the default selected-parameter view and view model interfaces, not
      // types defined in this plugin.
      selectedParameterPresenterRegistry.Register(Name, typeof(IDefaultSelectedParameterPresenterView), typeof(IDefaultSelectedParameterPresenterViewModel), true);
      keyActionService.RegisterParameterBrowserKeyHandler<ViewModels.HistogramDisplayViewModel>();
      keyActionService.RegisterDisplayPropertiesKeyHandler<ViewModels.HistogramDisplayViewModel>();
    }
  }

  /// <summary>
  /// The MEF export as IModule lets composition find this module; Load then adds the plugin's types
  /// to the Autofac container.
  /// </summary>
  [ExcludeFromCodeCoverage]
  [Export(typeof(IModule))]
  public class PluginModule : Module
  {
    protected override void Load(ContainerBuilder builder)
    {
      builder
        .RegisterType<Plugin, IAtlasDisplayPlugin>();
      // Scans this assembly by reflection and registers each type that lists IKeyInputCommandInfo
      // among its interfaces as that service, so a new command class is picked up without editing
      // this module.
      builder
        .RegisterTypes(typeof(PluginModule).Assembly.GetTypes()
          .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
          .ToArray())
        .As<IKeyInputCommandInfo>();
      // Views.
      builder
        .RegisterType(typeof(HistogramDisplayView));
      // ViewModels.
      builder
        .RegisterType(typeof(ViewModels.HistogramDisplayViewModel));

      builder
        .RegisterSingleInstance<HistogramChartViewModelFactory, IHistogramChartViewModelFactory>();
      builder
        .RegisterSingleInstance<StackedColumnRenderableSeriesViewModelFactory, IStackedColumnRenderableSeriesViewModelFactory>();
      builder
        .RegisterSingleInstance<SeriesViewModelFactory, ISeriesViewModelFactory>();
      builder
        .RegisterSingleInstance<HistogramLabelViewModelProcessor, IHistogramLabelViewModelProcessor>();
      builder
        .RegisterSingleInstance<HistogramLabelViewModelFactory, IHistogramLabelViewModelFactory>();
      builder
        .RegisterSingleInstance<HistogramCopyToClipboardService, IHistogramCopyToClipboardService>();
      // Registered with plain RegisterType, so under Autofac's default each resolve gets a new
      // processor rather than a shared one.
      builder
        .RegisterType<HistogramSeriesProcessor>()
        .As<IHistogramSeriesProcessor>();
      // Display properties.
      builder
        .RegisterSingleInstance<HistogramDisplayPropertiesViewModel>();

      //Parameter properties
      builder
        .RegisterType<HistogramDisplayParameterPropertiesViewModel>();
    }
  }
}
