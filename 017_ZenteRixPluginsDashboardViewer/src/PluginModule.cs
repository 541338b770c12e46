/*
 * Declares the plugin's Autofac registrations, and the Export attribute lets MEF discover the
 * module as an IModule. Load maps each concrete class to its interface. Most registrations are
 * marked SingleInstance, so one object is shared across the container. Plugin, the data-logging
 * interval window and view model, the key commands and the session loaders get a new instance on
 * each resolve. The last two steps scan this assembly with reflection, so any class implementing
 * IKeyInputCommandInfo or ISessionLoader is registered without being listed here.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Plugins.Dashboard.Viewer.Commands;
using ZenteRix.Plugins.Dashboard.Viewer.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Controls;
using ZenteRix.Plugins.Dashboard.Viewer.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Communication;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Metrics;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Views;
using ZenteRix.Plugins.Dashboard.Viewer.Metrics;
using ZenteRix.Plugins.Dashboard.Viewer.RunMonitor;
using ZenteRix.Plugins.Dashboard.Viewer.Services;
using ZenteRix.Plugins.Dashboard.Viewer.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Views;
using Module = Autofac.Module;

namespace ZenteRix.Plugins.Dashboard.Viewer
{
    [Export(typeof(IModule))]
    public sealed class PluginModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<Plugin>().As<IAtlasPlugin>();
            builder.RegisterType<DashboardService>().As<IDashboardService>().SingleInstance();
            builder.RegisterType<DashboardConfigurationService>().As<IDashboardConfigurationService>().SingleInstance();
            builder.RegisterType<ClientProtocol>().As<IClientProtocol>().SingleInstance();
            // Dependencies are assigned through public properties after construction, with
            // circular references allowed. A cycle that passes through MessageHandler can
            // therefore be resolved, where constructor injection alone would fail.
            builder.RegisterType<MessageHandler>().As<IMessageHandler>().SingleInstance().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);
            builder.RegisterType<DashboardIconService>().As<IDashboardIconService>().SingleInstance();
            builder.RegisterType<SessionLoaderService>().As<ISessionLoaderService>().SingleInstance();
            builder.RegisterType<ProcessService>().As<IProcessService>().SingleInstance();
            builder.RegisterType<RunMonitorController>().As<IRunMonitorController>().SingleInstance();
            // The window, view and view model are each single instances, so every resolve returns
            // the same objects, and their state lasts as long as the container.
            builder.RegisterType<DashboardWindow>().As<IDashboardWindow>().SingleInstance();
            builder.RegisterType<DashboardView>().As<IDashboardView>().SingleInstance();
            builder.RegisterType<DashboardViewModel>().As<IDashboardViewModel>().SingleInstance();
            // No SingleInstance on this or the next line: each resolve creates a fresh interval
            // view model and window, so nothing carries over between resolves.
            builder.RegisterType<SetDataLoggingIntervalViewModel>().As<ISetDataLoggingIntervalViewModel>();
            builder.RegisterType<SetDataLoggingIntervalWindow>().As<ISetDataLoggingIntervalWindow>();
            builder.RegisterType<PageViewModelFactory>().As<IPageViewModelFactory>().SingleInstance();
            builder.RegisterType<ColumnDefinitionFactory>().As<IColumnDefinitionFactory>().SingleInstance();
            builder.RegisterType<DashboardParameterViewModelFactory>().As<IDashboardParameterViewModelFactory>().SingleInstance();
            builder.RegisterType<LiveSessionViewModelFactory>().As<ILiveSessionViewModelFactory>().SingleInstance();
            builder.RegisterType<ServerConnectionFactory>().As<IServerConnectionFactory>().SingleInstance();
            builder.RegisterType<LiveSessionFactory>().As<ILiveSessionFactory>().SingleInstance();
            builder.RegisterType<ParameterDataFactory>().As<IParameterDataFactory>().SingleInstance();
            builder.RegisterType<ParameterDataViewModelFactory>().As<IParameterDataViewModelFactory>().SingleInstance();
            builder.RegisterType<RunMonitorRequestFactory>().As<IRunMonitorRequestFactory>().SingleInstance();
            builder.RegisterType<HttpClient>().As<IHttpClient>().SingleInstance();
            builder.RegisterType<MetricPerSecondTimers>().As<IMetricPerSecondTimers>().SingleInstance();
            builder.RegisterType<ThemeManagerAdapter>().As<IThemeManager>().SingleInstance();
            builder.RegisterType<DataLoggingServiceFactory>().As<IDataLoggingServiceFactory>().SingleInstance();
            builder.RegisterType<TextWriterFactory>().As<ITextWriterFactory>().SingleInstance();
            // Both scans run after the explicit registrations. Each type found is exposed only as
            // the interface it was matched on, not as its own class.
            RegisterKeyHandlingCommands(builder);
            RegisterSessionLoaders(builder);
        }

        private static void RegisterKeyHandlingCommands(ContainerBuilder builder)
        {
            // GetInterfaces also returns interfaces inherited through base classes or other
            // interfaces, so indirect implementers match as well. Consumers can resolve every
            // match together as a collection of IKeyInputCommandInfo.
            builder.RegisterTypes(typeof (PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof (IKeyInputCommandInfo))).ToArray()).As<IKeyInputCommandInfo>();
        }

        private static void RegisterSessionLoaders(ContainerBuilder builder)
        {
            // Same scan as above for ISessionLoader. Adding a class that implements it to this
            // assembly registers it with no change here.
            builder.RegisterTypes(typeof (PluginModule).Assembly.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(ISessionLoader))).ToArray()).As<ISessionLoader>();
        }
    }
}
