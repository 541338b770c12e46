using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Model;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.Timeline;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Platform.Presentation.Wpf.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Client.Presentation.Appearance;
using ZenteRix.Client.Presentation.AxisMapping;
using ZenteRix.Client.Presentation.Clipboard;
using ZenteRix.Client.Presentation.Data.Parameters;
using ZenteRix.Client.Presentation.Dialogs;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.FilterProviders;
using ZenteRix.Client.Presentation.Input;
using ZenteRix.Client.Presentation.Menu;
using ZenteRix.Client.Presentation.Model;
using ZenteRix.Client.Presentation.Pages;
using ZenteRix.Client.Presentation.ParameterProperties;
using ZenteRix.Client.Presentation.ParameterBrowser;
using ZenteRix.Client.Presentation.Recorders;
using ZenteRix.Client.Presentation.Threading;
using ZenteRix.Client.Presentation.Timeline;
using ZenteRix.Client.Presentation.Toolbar;
using ZenteRix.Client.Presentation.Workbooks;

namespace ZenteRix.Client.Presentation
{
    /// <summary>
    /// Registers the client's presentation services: the display registry and factory, the active display,
    /// the pages, the main and context menus,
    /// the toolbars, the dialogs, the UI thread's dispatcher and schedulers, the displays' parameter set providers (a new
    /// one for each display, with its parameter controllers reading through the parameter data access) and their cache,
    /// and the workbook and its model items, the display and parameter properties and their workbook-wide values
    /// (for a display type, for a parameter), the key handling and key actions, the master timeline,
    /// the clipboard, the page tabs' appearance and the displays' event and error filters.
    /// </summary>
    public sealed class ClientPresentationModule : Module
    {
        /// <summary>
        /// A type registered SingleInstance lives as long as the container. The others are created
        /// anew on every resolve.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            // Registered as the interface and as itself, and both resolve to the same single
            // instance.
            builder.RegisterType<DisplayRegistry>().As<IDisplayRegistry>().AsSelf().SingleInstance();
            builder.RegisterType<XAxisMappingSelector>().As<IXAxisMappingSelector>().SingleInstance();
            builder.RegisterType<DisplayFactory>().As<IDisplayFactory>().SingleInstance();
            builder.RegisterType<ActiveDisplayManager>().As<IActiveDisplayManager>().SingleInstance();
            builder.RegisterType<PageService>().As<IPageService>().SingleInstance();
            // One instance serves both interfaces, so menus registered through IMenuRegistry are
            // the ones IMenuManager shows.
            builder.RegisterType<MenuManager>().As<IMenuRegistry, IMenuManager>().SingleInstance();
            builder.RegisterType<ToolbarRegistry>().As<IToolbarRegistry>().SingleInstance();
            builder.RegisterType<SelectedParameterPresenterRegistry>().As<ISelectedParameterPresenterRegistry>().SingleInstance();
            // One a parameter browser: the browser's view model disposes of its controller.
            builder.RegisterType<ParameterBrowserController>().As<IParameterBrowserController>();
            builder.RegisterType<RecorderEditorService>().As<IRecorderEditorService>().SingleInstance();
            // A new view model on every resolve.
            builder.RegisterType<SqlRaceConfigurationViewModel>().As<ISqlRaceConfigurationViewModel>();
            builder.RegisterType<ContextMenuManager>().As<IContextMenuManager>().SingleInstance();
            builder.RegisterType<DialogProvider>().As<IDialogProvider>().SingleInstance();
            builder.RegisterType<WpfDispatcherAdapter>().As<IWpfDispatcherAdapter>().SingleInstance();
            builder.RegisterType<Windows.WindowLayoutSerializer>().As<ZenteRix.Api.Presentation.Windows.IWindowLayoutSerializer>().AsSelf().SingleInstance();
            // Both scheduler interfaces get the same instance.
            builder.RegisterType<DispatcherSchedulerProvider>().As<IDispatcherSchedulerProvider, ISchedulerProvider>().SingleInstance();
            builder.RegisterType<Configuration.PerformanceSettingsProvider>().As<ZenteRix.Api.Presentation.Configuration.IPerformanceSettingsProvider>().SingleInstance();
            builder.RegisterType<Appearance.ColorBarProvider>().As<ZenteRix.Api.Presentation.IColorBarProvider>().SingleInstance();
            // A new provider on every resolve, so no two displays share one; the factory and the
            // cache below are single.
            builder.RegisterType<ParameterSetProvider>().As<IParameterSetProvider>().InstancePerDependency();
            builder.RegisterType<ParameterSetProviderFactory>().As<IParameterSetProviderFactory>().SingleInstance();
            builder.RegisterType<ParameterControllerFactory>().As<IParameterControllerFactory>().SingleInstance();
            builder.RegisterType<StatisticsControllerFactory>().As<ZenteRix.Api.Data.IStatisticsControllerFactory>().SingleInstance();
            builder.RegisterType<ParameterSetControllerLinkCollectionFactory>().As<IParameterSetControllerLinkCollectionFactory>().SingleInstance();
            builder.RegisterType<ParameterSetProviderCacheService>().As<IParameterSetProviderCacheService>().SingleInstance();
            builder.RegisterType<WorkbookService>().As<IWorkbookService>().SingleInstance();
            builder.RegisterType<ModelController>().As<IModelController>().SingleInstance();
            builder.RegisterType<DisplayPropertiesController>().As<IDisplayPropertiesController>().SingleInstance();
            builder.RegisterType<DisplayPropertyService>().As<IDisplayPropertyService>().SingleInstance();
            builder.RegisterType<ParameterPropertiesController>().As<IParameterPropertiesController>().SingleInstance();
            builder.RegisterType<ParameterPropertyService>().As<IParameterPropertyService>().SingleInstance();
            // The same manager answers both interfaces and its own type, so key handling and input
            // commands share its state.
            builder.RegisterType<KeyHandlingManager>().As<IKeyHandlingServiceFactory, IInputCommandService>().AsSelf().SingleInstance();
            builder.RegisterType<KeyActionService>().As<IKeyActionService>().SingleInstance();
            // A new instance on every resolve. With several IKeyInputCommandInfo registrations,
            // Autofac gives the last one for a single resolve and all of them for an IEnumerable.
            builder.RegisterType<DisplayPropertiesKeyInputCommandInfo>().As<IKeyInputCommandInfo>();
            builder.RegisterType<TimelineManager>().As<ITimelineManager>().SingleInstance();
            builder.RegisterType<ClipboardService>().As<IClipboardService>().SingleInstance();
            // Single, so the configuration's ConfigurationSaved has exactly one subscriber from it
            // and one set of tab events.
            builder.RegisterType<AppearenceConfigurationService>().As<IAppearenceConfigurationService>().SingleInstance();
            builder.RegisterType<EventFilterProvider>().As<IEventFilterProvider>().SingleInstance();
            builder.RegisterType<ErrorFilterProvider>().As<IErrorFilterProvider>().SingleInstance();
        }
    }
}
