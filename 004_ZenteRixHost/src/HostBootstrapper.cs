/*
 * Configures the host's Autofac container by overriding the base bootstrapper's registration
 * hooks. It adds modules; singletons for windows, view models, controllers and services; and
 * transient dialogs, initialisers and key commands found by scanning assemblies. When
 * configuration completes, it hands key services to the App object, resolves the component
 * resolver and a logger for itself, initialises LoggerFactory with that resolver, and registers
 * the main and splash windows with the view registry. Each hook calls its base version first, so
 * base registrations come before the host's.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Autofac;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Initialisation;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Host.Controllers;
using ZenteRix.Host.Docking;
using ZenteRix.Host.Factories;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Interfaces.Docking;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Host.StatusBar;
using ZenteRix.Host.ViewModels;
using ZenteRix.Host.Views;
using ZenteRix.Platform;
using ZenteRix.Platform.Diagnostics.AppInsights;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Dialogs;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
using ZenteRix.Client.Platform;
using ZenteRix.Client.Presentation;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Host
{
    [ExcludeFromCodeCoverage]
    internal sealed class HostBootstrapper : Bootstrapper
    {
        public IComponentResolver ComponentResolver { get; private set; }

        public ILogger Logger { get; private set; }

        /// <summary>
        /// Order matters here: PropertiesInitialize sets ComponentResolver, which
        /// LoggerFactory.Initialise needs on the next line.
        /// </summary>
        protected override void OnConfigurationComplete()
        {
            base.OnConfigurationComplete();

            ApplicationInitialize();
            PropertiesInitialize();
            LoggerFactory.Initialise(ComponentResolver);

            RegisterHostWindows();
        }

        protected override void OnRegisterModules(
            ContainerBuilder containerBuilder)
        {
            base.OnRegisterModules(containerBuilder);

            containerBuilder.RegisterModule(new PresentationModule());
            containerBuilder.RegisterModule(new ClientPlatformModule());
            containerBuilder.RegisterModule(new ClientPresentationModule());
        }

        protected override void OnRegisterSingletons(
            ContainerBuilder containerBuilder)
        {
            base.OnRegisterSingletons(containerBuilder);

            containerBuilder.RegisterType<MainWindow>().As<IMainWindow>().SingleInstance();
            // PropertiesAutowired makes Autofac also fill the view model's public settable
            // properties from the container, not only its constructor arguments.
            containerBuilder.RegisterType<MainWindowViewModel>().As<IMainWindowViewModel>().PropertiesAutowired()
                .SingleInstance();
            containerBuilder.RegisterType<SplashScreenWindow>().As<ISplashScreenWindow>().SingleInstance();
            containerBuilder.RegisterType<SplashScreenViewModel>().As<ISplashScreenViewModel>().SingleInstance();
            containerBuilder.RegisterType<AtlasStatusBarViewModel>().As<IAtlasStatusBarViewModel>().SingleInstance();
            containerBuilder.RegisterType<AboutWindow>().As<IAboutWindow>().SingleInstance();
            containerBuilder.RegisterType<AboutWindowViewModel>().As<IAboutWindowViewModel>().SingleInstance();

            containerBuilder.RegisterSingleInstance<ResetParameterModelViewModel, IResetParameterModelViewModel>();

            // Miscellaneous host projects
            containerBuilder.RegisterType<CommandLineInterface>().As<ICommandLineInterface>().SingleInstance();
            // A single shared instance serves both interfaces; StatusBarRegistry below works the
            // same way.
            containerBuilder.RegisterType<AtlasDockSiteManager>().As<IAtlasDockSiteManager, ISerialisedLayoutProvider>()
                .SingleInstance();
            containerBuilder.RegisterType<AtlasPluginViewModelFactory>().As<IAtlasPluginViewModelFactory>()
                .SingleInstance();
            containerBuilder.RegisterType<PageViewModel>().As<IPageViewModel>().SingleInstance();
            containerBuilder.RegisterType<PageViewModelFactory>().As<IPageViewModelFactory>().SingleInstance();
            containerBuilder.RegisterType<PageGroupManager>().As<IPageGroupManager>().SingleInstance();
            containerBuilder.RegisterType<PageGroupsViewModelFactory>().As<IPageGroupsViewModelFactory>()
                .SingleInstance();
            containerBuilder.RegisterType<ToolWindowViewModelFactory>().As<IToolWindowViewModelFactory>()
                .SingleInstance();
            containerBuilder.RegisterType<HostModelController>().As<IHostModelController>().SingleInstance();
            containerBuilder.RegisterType<RecentWorkbookController>().As<IRecentWorkbookController>().SingleInstance();
            containerBuilder.RegisterType<WorkbookController>().As<IWorkbookController>().SingleInstance();
            containerBuilder.RegisterType<RecorderLowDiskSpaceSignalHandler>().As<IRecorderLowDiskSpaceSignalHandler>()
                .SingleInstance();
            containerBuilder.RegisterType<GcAdapter>().As<IGarbageCollector>().SingleInstance();
            // Receives a one-hour interval through its TimeSpan constructor parameter.
            // AutoActivate makes Autofac create it when the container is built, since it is
            // registered only as its own type and nothing asks for it by interface.
            containerBuilder.RegisterType<MemoryMaintenance>()
                .WithParameter(new TypedParameter(typeof(TimeSpan), TimeSpan.FromHours(1)))
                .AutoActivate()
                .SingleInstance();
            containerBuilder.RegisterType<StatusBarRegistry>()
                .As<IStatusBarRegistry, IInternalStatusBarRegistry>()
                .SingleInstance();
            containerBuilder.RegisterType<StatusBarFactory>().As<IStatusBarFactory>().SingleInstance();
            // Registered as its own concrete type only, so it must be resolved by that class.
            containerBuilder.RegisterType<AutomationServiceHost>().SingleInstance();
            containerBuilder.RegisterType<ApplicationShutDownDoer>().As<IApplicationShutDownDoer>().SingleInstance();
            
            // Graphics
            containerBuilder.Register(
                    c =>
                    {
                        var graphicsFactory = c.Resolve<IGraphicsFactory>();
                        return graphicsFactory.CreateUpdateLoopPresenter(ComponentResolver);
                    })
                .As<IGraphicsPresenter>()
                .SingleInstance();
        }

        protected override void OnRegisterTransientTypes(
            ContainerBuilder containerBuilder)
        {
            base.OnRegisterTransientTypes(containerBuilder);

            // Dialogs
            containerBuilder.RegisterType<ResetParameterModelWindow, IResetParameterModelWindow>();

            RegisterInitialisers(containerBuilder);
            RegisterKeyHandlingCommands(containerBuilder);
        }

        private void ApplicationInitialize()
        {
            // Throws InvalidCastException if the running application is not the host's App class.
            var app = (App)Application.Current;
            app.SignalBus = Container.Resolve<ISignalBus>();
            app.DisplayFactory = Container.Resolve<IDisplayFactory>();
            app.AtlasDockSiteManager = Container.Resolve<IAtlasDockSiteManager>();
            app.AppInsightsTelemetryClient = Container.Resolve<ITelemetryClient>();
        }

        private void PropertiesInitialize()
        {
            ComponentResolver = Container.Resolve<IComponentResolver>();
            // The "className" value is passed by name to the logger's constructor.
            Logger = Container.Resolve<ILogger>(new NamedParameter("className", "ZenteRix.Host.HostBootstrapper"));
        }

        private void RegisterHostWindows()
        {
            var viewRegistry = Container.Resolve<IViewRegistry>();
            viewRegistry.RegisterView("MainWindow", typeof(IMainWindow),
                typeof(IMainWindowViewModel));
            viewRegistry.RegisterView("SplashScreenWindow", typeof(ISplashScreenWindow),
                typeof(ISplashScreenViewModel));
        }

        /// <summary>
        /// Registers every type in each scanned assembly that implements the interface, directly or
        /// through inheritance. These types get Autofac's default per-dependency lifetime, and
        /// resolving an IEnumerable of the interface returns all of them.
        /// </summary>
        private static void RegisterInitialisers(
            ContainerBuilder containerBuilder)
        {
            // Core Host Initialisers
            containerBuilder
                .RegisterTypes(
                    typeof(StartupProgressInitialiser).Assembly.GetTypes()
                        .Where(t => t.GetInterfaces().Contains(typeof(IInitialise)))
                        .ToArray())
                .As<IInitialise>();

            // Host visual registration
            containerBuilder.RegisterTypes(
                    typeof(ViewRegistrationInitialiser).Assembly.GetTypes()
                        .Where(t => t.GetInterfaces().Contains(typeof(IViewRegistrationInitialiser)))
                        .ToArray())
                .As<IViewRegistrationInitialiser>();

            // Platform visual registration
            containerBuilder.RegisterTypes(
                    typeof(PresentationModule).Assembly.GetTypes()
                        .Where(t => t.GetInterfaces().Contains(typeof(IViewRegistrationInitialiser)))
                        .ToArray())
                .As<IViewRegistrationInitialiser>();
        }

        /// <summary>
        /// Runs the same kind of scan over this host's own assembly, this time for key input
        /// commands.
        /// </summary>
        private static void RegisterKeyHandlingCommands(
            ContainerBuilder containerBuilder)
        {
            containerBuilder
                .RegisterTypes(
                    typeof(HostBootstrapper).Assembly.GetTypes()
                        .Where(t => t.GetInterfaces().Contains(typeof(IKeyInputCommandInfo)))
                        .ToArray())
                .As<IKeyInputCommandInfo>();
        }
    }
}
