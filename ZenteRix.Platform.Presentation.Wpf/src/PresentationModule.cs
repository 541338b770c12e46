using Autofac;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Platform.Data;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Platform.Services;
using ZenteRix.Platform.Presentation.Wpf.AxisMapping;
using ZenteRix.Platform.Presentation.Wpf.CommandSignalHandlers;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AxisMapping;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation;
using ZenteRix.Platform.Presentation.Wpf.Navigation;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.FolderBrowser;
using ZenteRix.Platform.Presentation.Wpf.Views;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// Registers the platform's presentation services: the view registry, the configuration page register, the view factory, the window
    /// loader, the view service, the page navigation, the data source presenters, the parameter properties container view model,
    /// the x-axis mapping view model factory, the C-style format string converter, the queue processors, the
    /// system process service, the print handlers and the folder browser control;
    /// hands the built container to the <see cref="ServiceLocator"/>.
    /// </summary>
    public sealed class PresentationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ViewRegistry>().As<IViewRegistry>().SingleInstance();
            builder.RegisterType<ConfigurationViewRegister>().As<IConfigurationViewRegister>().SingleInstance();
            builder.RegisterType<ViewFactory>().As<IViewFactory>().SingleInstance();
            builder.RegisterType<WindowLoader>().As<IWindowLoader>().SingleInstance();
            builder.RegisterType<ViewService>().As<IViewService>().SingleInstance();
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
            builder.RegisterType<DataSourcePresenterService>().As<IDataSourcePresenterService>().SingleInstance();
            builder.RegisterGeneric(typeof(SelectedParameterPropertiesContainerViewModel<>)).As(typeof(ISelectedParameterPropertiesContainerViewModel<>));
            builder.RegisterType<XAxisMappingAdapterViewModelFactory>().As<IXAxisMappingAdapterViewModelFactory>().SingleInstance();
            builder.RegisterType<CStyleStringFormatConverter>().As<ICStyleStringFormatConverter>().SingleInstance();
            builder.RegisterGeneric(typeof(QueueProcessor<>)).As(typeof(IQueueProcessor<>));
            builder.RegisterType<SystemProcessService>().As<ISystemProcessService>().SingleInstance();
            builder.RegisterType<ViewModels.StatusBar.StatusBarViewModel>().As<Interfaces.StatusBar.IStatusBarViewModel>();
            builder.RegisterType<HandlePrintPreviewDisplay>().AsSelf();
            builder.RegisterType<HandleSystemPrintDisplay>().AsSelf();
            builder.RegisterType<FolderBrowserControl>().As<IFolderBrowserControl>();
            builder.RegisterType<FolderBrowserControlViewModel>().As<IFolderBrowserControlViewModel>();
            builder.RegisterType<PrintOptions.SessionDetailsPrintOptionView>().AsSelf();
            builder.RegisterType<PrintOptions.SessionDetailsPrintOptionViewModel>().AsSelf();
            builder.RegisterBuildCallback(ServiceLocator.SetLifetimeScope);
        }
    }
}
