using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Client.Presentation.Dialogs;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.Menu;
using ZenteRix.Client.Presentation.Pages;
using ZenteRix.Client.Presentation.ParameterBrowser;
using ZenteRix.Client.Presentation.Recorders;
using ZenteRix.Client.Presentation.Threading;
using ZenteRix.Client.Presentation.Toolbar;

namespace ZenteRix.Client.Presentation
{
    /// <summary>
    /// Registers the client's presentation services: the display registry and factory, the active display,
    /// the pages, the main and context menus,
    /// the toolbars, the dialogs and the UI thread's dispatcher and schedulers.
    /// </summary>
    public sealed class ClientPresentationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<DisplayRegistry>().As<IDisplayRegistry>().SingleInstance();
            builder.RegisterType<DisplayFactory>().As<IDisplayFactory>().SingleInstance();
            builder.RegisterType<ActiveDisplayManager>().As<IActiveDisplayManager>().SingleInstance();
            builder.RegisterType<PageService>().As<IPageService>().SingleInstance();
            builder.RegisterType<MenuManager>().As<IMenuRegistry, IMenuManager>().SingleInstance();
            builder.RegisterType<ToolbarRegistry>().As<IToolbarRegistry>().SingleInstance();
            builder.RegisterType<SelectedParameterPresenterRegistry>().As<ISelectedParameterPresenterRegistry>().SingleInstance();
            builder.RegisterType<RecorderEditorService>().As<IRecorderEditorService>().SingleInstance();
            builder.RegisterType<ContextMenuManager>().As<IContextMenuManager>().SingleInstance();
            builder.RegisterType<DialogProvider>().As<IDialogProvider>().SingleInstance();
            builder.RegisterType<WpfDispatcherAdapter>().As<IWpfDispatcherAdapter>().SingleInstance();
            builder.RegisterType<Windows.WindowLayoutSerializer>().As<ZenteRix.Api.Presentation.Windows.IWindowLayoutSerializer>().AsSelf().SingleInstance();
            builder.RegisterType<DispatcherSchedulerProvider>().As<IDispatcherSchedulerProvider, ISchedulerProvider>().SingleInstance();
        }
    }
}
