using Autofac;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Platform.Presentation.Wpf.Views;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// Registers the platform's presentation services: the view registry, the view factory, the window
    /// loader and the view service.
    /// </summary>
    public sealed class PresentationModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<ViewRegistry>().As<IViewRegistry>().SingleInstance();
            builder.RegisterType<ViewFactory>().As<IViewFactory>().SingleInstance();
            builder.RegisterType<WindowLoader>().As<IWindowLoader>().SingleInstance();
            builder.RegisterType<ViewService>().As<IViewService>().SingleInstance();
        }
    }
}
