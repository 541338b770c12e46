/*
 * Boots the WPF host process. The constructor sets cultures, startup JIT profiling, the splash
 * screen and chart settings. OnStartup then enforces one instance per user, builds the component
 * container, hooks unhandled-exception logging, connects to the crash watchdog, and starts a
 * generic host that serves automation endpoints over Kestrel and NetTcp. Services resolved in
 * ContainerInitialize are kept in fields that later steps read, so that method must run first.
 * Command-line arguments are handled only after the host has started, and may open a dialog or
 * request shutdown through the signal bus.
 */
using ActiproSoftware.Products;
using ActiproSoftware.Windows.Themes;
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Exceptions;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Server;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Diagnostics;
using ZenteRix.Platform.Diagnostics.AppInsights;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Views;
using ZenteRix.Host.Properties;
using ZenteRix.Platform.Properties;
using ZenteRix.Api.Presentation.ViewModels;
using CoreWCF.Configuration;
using ZenteRix.Platform.Presentation.Wpf.Dialogs;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SciChart.Charting.Common.MarkupExtensions;
using SciChart.Charting.Visuals;
using ShutdownMode = System.Windows.ShutdownMode;

namespace ZenteRix.Host
{
    internal partial class App : Application
    {
        private const string UnhandledExceptionDescription = "Unhandled exception";

        private const string UnobservedTaskExceptionDescription = "Unobserved task exception";

        private const string WerRegistryDumpFolderValue = "DumpFolder";

        private const string WerRegistryKey = @"SOFTWARE\Microsoft\Windows\Windows Error Reporting\LocalDumps\ZenteRix.Host.exe";

        /// <summary>
        /// Named per user by appending the user name, so the single-instance check only sees
        /// instances started under the same account; it is created with initial ownership when the
        /// type is first used.
        /// </summary>
        private static readonly Mutex Mutex = new Mutex(true, "{8F6F0AC4-B9A1-45fd-A8CF-72F04E6BDE8F}" + Environment.UserName);

        /// <summary>
        /// Cancelled in OnExit; the same token goes to host.StartAsync, so a start still in
        /// progress is abandoned on exit.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        private IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private IConfigurationService configurationService;

        /// <summary>
        /// Once a dump path is recorded here, later terminating exceptions reuse it instead of
        /// writing another dump.
        /// </summary>
        private string crashDumpPath;
        private IFileSystemProvider fileSystemProvider;
        private ILicenceService licenceService;
        private ILogger logger;
        private IRegistryAdapter registryAdapter;
        /// <summary>
        /// Filled from configuration in InitialiseWatchdog and later used as the target folder for
        /// crash dumps; it is still null if an exception arrives before that method runs.
        /// </summary>
        private string logFileFolderPath;
        private IHost host;

        public App()
        {
            Cultures.SetDefaultCultures();
            ProfileOptimization.SetProfileRoot(System.IO.Path.GetTempPath());

            // SetProfileRoot must run before StartProfile, which records JIT activity to a profile
            // in the temp folder so later launches can compile those methods in the background.
            ProfileOptimization.StartProfile("ATLAS.Startup.Profile");

            // Shown from the constructor so it appears before the container and host are built;
            // the first argument closes it automatically once the application has loaded, and the
            // second keeps it from being topmost.
            OpenSplashScreen();

            InitialiseSciCharts();
        }

        public ITelemetryClient AppInsightsTelemetryClient { get; internal set; }

        public IAtlasDockSiteManager AtlasDockSiteManager { get; internal set; }

        public IDisplayFactory DisplayFactory { get; internal set; }

        /// <summary>
        /// Assigned from outside this class; ContainerInitialize, OnUnhandledException and
        /// ShutdownIfRequestedByCli all send through it, so it must be set before any of them runs.
        /// </summary>
        internal ISignalBus SignalBus { private get; set; }

        /// <summary>
        /// Static so the connection made in InitialiseWatchdog can be reached without an App
        /// instance; it is null until that method runs.
        /// </summary>
        internal static IWatchdogService WatchdogService { get; private set; }

        public static void SetTheme(string themeName)
        {
            ThemeManager.AreNativeThemesEnabled = true;
            ThemeManager.CurrentTheme = themeName;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Cancel first so a host start still awaiting the token stops, then dispose the host,
            // which is null when startup ended before it was built.
            cts.Cancel();
            host?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// Because this is async void, exceptions after the first await have no caller to return
        /// to; the await lets the dispatcher keep running while the host starts.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            // A second instance has already requested shutdown inside CheckSingleInstance, so it
            // returns before licensing, the container or the host are touched.
            if (!CheckSingleInstance())
                return;

            ActiproLicenseManager.RegisterLicense("LICENSEE_PLACEHOLDER", "ACTIPRO_LICENSE_KEY_PLACEHOLDER");

            SetTheme(((ThemeName)7).ToString());
            NativeMethods.SetBaseDllDirectory();
            base.OnStartup(e);

            // Closing the splash screen or the CLI dialog must not end the process; from here on
            // it ends only through an explicit Shutdown call.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Null means initialisation failed in a handled way, and the error has already been
            // shown and a forced shutdown signalled.
            var container = ContainerInitialize();

            if (container != null)
            {
                // Hooked only after the container exists, because the handlers write through the
                // logger field that ContainerInitialize sets.
                ConfigureUnhandledExceptionLogging();
                InitialiseHelpFile();
                InitialiseWatchdog();

                // The host receives the services resolved above and the container itself, so the
                // automation endpoints use the same instances as the UI.
                host = CreateHostBuilder(e.Args, container, logger, configurationService, licenceService)
                    .Build();

                // StartAsync completes once the automation endpoints are serving; the host is
                // disposed in OnExit. Command-line requests are handled after this await returns.
                await host.StartAsync(cts.Token);

                var commandLineInterface = container.Resolve<ICommandLineInterface>();
                // SetArgs takes the arguments and reports whether a display upload was requested;
                // the CLI window is considered only in that case.
                var requiresDisplayUpload = commandLineInterface.SetArgs(e.Args);

                commandLineInterface.ExecuteCommandLineRequests();
                if (requiresDisplayUpload)
                {
                    ShowCliWindowIfRequired(commandLineInterface);
                }

                // Runs last, so any requested exit happens after the command-line requests and the
                // dialog have finished.
                ShutdownIfRequestedByCli(commandLineInterface);
            }
            else
            {
                // Exit code -1 marks a failed start.
                Current.Shutdown(-1);
            }
        }

        private static bool CheckSingleInstance()
        {
            // Under a debugger the check is skipped, so a second instance can run beside one
            // already running.
            if (Debugger.IsAttached)
                return true;

            // A zero timeout makes this a non-blocking test: it returns false at once when another
            // process owns the mutex. On success the count taken here is released again straight
            // away.
            if (Mutex.WaitOne(TimeSpan.Zero, true))
            {
                Mutex.ReleaseMutex();
                return true;
            }

            // Hands focus to the instance already running, then this one shuts down with -1.
            NativeMethods.SwitchToPrimaryInstance();
            Current.Shutdown(-1);

            return false;
        }

        private void ConfigureUnhandledExceptionLogging()
        {
            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
            TaskScheduler.UnobservedTaskException += HandleTaskSchedulerOnUnobservedTaskException;
        }

        /// <summary>
        /// Runs the bootstrapper and copies the services later steps need into fields. It returns
        /// null after reporting a fatal initialisation error or a malformed user config, and
        /// rethrows anything else. If a Resolve throws partway, the fields assigned before it keep
        /// their values.
        /// </summary>
        private IComponentResolver ContainerInitialize()
        {
            var hostBootstrapper = new HostBootstrapper();

            try
            {
                hostBootstrapper.Run(true);
                atlasEnvironmentInfoProvider = hostBootstrapper.ComponentResolver.Resolve<IAtlasEnvironmentInfoProvider>();
                configurationService = hostBootstrapper.ComponentResolver.Resolve<IConfigurationService>();
                licenceService = hostBootstrapper.ComponentResolver.Resolve<ILicenceService>();
                fileSystemProvider = hostBootstrapper.ComponentResolver.Resolve<IFileSystemProvider>();
                registryAdapter = hostBootstrapper.ComponentResolver.Resolve<IRegistryAdapter>();
                logger = hostBootstrapper.Logger;

                return hostBootstrapper.ComponentResolver;
            }
            catch (FatalInitialisationException fie)
            {
                // ReSharper disable once ExceptionNotDocumented
                SignalBus.Send(new FatalInitialisationError());

                var errorMessage = fie.InitialisationResult.ErrorMessage;

                ShowErrorMessageBox(errorMessage);

                // ReSharper disable once ExceptionNotDocumented
                SignalBus.Send(new SystemShutdownForced(false, null, fie));

                return null;
            }
            catch (Exception ex)
            {
                // Only a ConfigurationErrorsException wrapped one level deep counts as a broken
                // user config file; its message is formatted into the resource text shown to the
                // user.
                if (ex.InnerException is ConfigurationErrorsException configEx)
                {
                    var errorMessage = string.Format(ZenteRix.Host.Properties.Resources.ErrorMesssageMalformedUserConfigFile,
                        configEx.Message);

                    ShowErrorMessageBox(errorMessage);

                    // ReSharper disable once ExceptionNotDocumented
                    SignalBus.Send(new SystemShutdownForced(false, null, ex));

                    return null;
                }

                // Any other failure is rethrown before the exception handlers are hooked.
                throw;
            }
        }

        private void HandleTaskSchedulerOnUnobservedTaskException(object sender,
            UnobservedTaskExceptionEventArgs eventArgs)
        {
            // Marking the exception observed first stops the runtime from escalating it; the
            // handler then only logs, since isTerminating is passed as false.
            eventArgs.SetObserved();

            // The event wraps faults in an AggregateException, whose InnerException is the first
            // inner fault; the wrapper itself is used when there is no inner fault.
            var exception =
                eventArgs.Exception.InnerException ??
                    eventArgs.Exception;

            TrackUnhandledException(exception, UnobservedTaskExceptionDescription);

            OnUnhandledException(UnobservedTaskExceptionDescription, exception, false);
        }

        private void HandleUnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
        {
            // ExceptionObject is typed as object and can hold something that is not an Exception;
            // in that case null is passed on for tracking and logging.
            var exception =
                eventArgs.ExceptionObject as Exception;

            TrackUnhandledException(exception, UnhandledExceptionDescription);

            OnUnhandledException(UnhandledExceptionDescription, exception, eventArgs.IsTerminating);
        }

        private static void InitialiseHelpFile()
        {
            // Plain concatenation adds no separator, so the file name is taken to sit directly
            // under the application base directory.
            var helpFile =
                AppDomain.CurrentDomain.BaseDirectory +
                    ZenteRix.Host.Properties.Resources.HelpFileName;

            HelpProvider.Initialise(helpFile);
        }

        private static void InitialiseSciCharts()
        {
            SciChartSurface.SetRuntimeLicenseKey("SCICHART_RUNTIME_LICENSE_KEY_PLACEHOLDER");

            EffectManager.EnableDropShadows = false;
        }

        private void InitialiseWatchdog()
        {
            // Defaults are registered before the reads below so each read finds a value when the
            // user config has none. Those defaults are the environment's crash-report folder, a
            // limit of 10 reports and watchdog TCP port 9857.
            configurationService.RegisterDefaultValue(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsFolderPath,
                atlasEnvironmentInfoProvider.CrashReportsFolderPath);

            configurationService.RegisterDefaultValue(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsLimit,
                10);

            configurationService.RegisterDefaultValue(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsWatchdogTcpPort,
                9857);

            // The Try results are ignored; a failed lookup leaves the out variable at null or 0,
            // and that value is passed to the watchdog unchanged.
            configurationService.TryGetStringValue(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsFolderPath,
                out var crashReportsFolderPath);

            configurationService.TryGetInt32Value(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsLimit,
                out var crashReportLimit);

            // No default is registered for the log folder here, and the value goes into a field
            // because OnUnhandledException writes crash dumps there.
            configurationService.TryGetStringValue(
                PlatformResources.ConfigurationDiagnostics,
                PlatformResources.ConfigurationLogging,
                PlatformResources.ConfigurationLogFolderPath,
                out logFileFolderPath);

            configurationService.TryGetInt32Value(
                PlatformResources.ConfigurationCategoryGeneral,
                PlatformResources.ConfigurationSubCategoryCrashReports,
                PlatformResources.ConfigurationCrashReportsWatchdogTcpPort,
                out var watchdogTcpPort);

            // The readme goes in the environment's crash-report folder, not the configured one
            // read above, and is written only when absent, so an existing file is kept.
            var readMeWarningFilePath = fileSystemProvider.CombinePaths(atlasEnvironmentInfoProvider.CrashReportsFolderPath, "readme.txt");

            if (!fileSystemProvider.FileExists(readMeWarningFilePath))
            {
                fileSystemProvider.CreateTextFileWithContent(readMeWarningFilePath, PlatformResources.CrashReportsWarningMessage);
            }

            // Reads the DumpFolder value of the Windows Error Reporting LocalDumps key for this
            // executable under HKLM, which is where Windows writes local crash dumps for this
            // process.
            registryAdapter.BaseRegistryKey = RegistryKeyType.LocalMachine;
            registryAdapter.SubKey = WerRegistryKey;
            registryAdapter.ReadValue(WerRegistryDumpFolderValue, out string dumpFolderPath);

            var watchdogCallbackService = new WatchdogCallbackService();
            // A new callback service is handed over together with the settings gathered above, and
            // the resulting connection is kept in the static WatchdogService.
            WatchdogService = Watchdog.ConnectToWatchdogServer(
                            watchdogCallbackService,
                            watchdogTcpPort,
                            ZenteRix.Host.Properties.Resources.ApplicationTitle,
                            logFileFolderPath,
                            atlasEnvironmentInfoProvider.RecordersLogFolderPath,
                            crashReportsFolderPath,
                            crashReportLimit,
                            dumpFolderPath);
        }

        private static bool IsExceptionDialogDisabled() => Environment.GetCommandLineArgs().Contains("-noexceptiondialog");

        private void OnUnhandledException(string message, Exception exception, bool isTerminating)
        {
            // The dump is taken on the faulting thread, before any marshalling to the UI thread,
            // and only while no dump path is recorded. A failure leaves the path empty, so the
            // re-entry through Dispatcher.Invoke tries once more.
            if (isTerminating && string.IsNullOrEmpty(crashDumpPath))
            {
                try
                {
                    crashDumpPath = Watchdog.GenerateDumpFile(logFileFolderPath, false);
                }
                catch
                {
                    logger.Error("Unable to generate crash dump.");
                }
            }

            // From a background thread the call is repeated on the UI thread. Invoke blocks, so
            // the faulting thread does not return until logging and the shutdown signal are done.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => OnUnhandledException(message, exception, isTerminating));
            }
            else
            {
                logger.Error($"{message} (IsTerminating: {isTerminating})", exception);

                // Non-terminating exceptions stop after logging; a terminating one forces shutdown
                // and carries the dump path, which is null or empty when no dump was written.
                if (isTerminating)
                {
                    // Exception signal will shut down the application

                    // ReSharper disable once ExceptionNotDocumented
                    SignalBus.Send(new SystemShutdownForced(false, null, exception, crashDumpPath));
                }
            }
        }

        private static void OpenSplashScreen()
        {
            var splashScreen = new SplashScreen(@"Resources\ATLAS MA v2.png");
            splashScreen.Show(true, false);
        }

        private static void ShowCliWindowIfRequired(ICommandLineInterface commandLineInterface)
        {
            // Even when a display upload is requested, the window appears only if the interface
            // asks to be shown; ShowDialog blocks until the window is closed.
            if (!commandLineInterface.DisplayToUser)
            {
                return;
            }

            var cliWindow = new CommandLineInterfaceWindow(commandLineInterface);
            cliWindow.ShowDialog();
        }

        private static void ShowErrorMessageBox(string errorMessage)
        {
            StaticDialogProvider.ShowErrorMessageBox(errorMessage);
        }

        private void ShowExceptionDialog(Exception exception)
        {
            StaticDialogProvider.ShowExceptionDialog(exception);
        }

        private void ShutdownIfRequestedByCli(ICommandLineInterface commandLineInterface)
        {
            if (commandLineInterface.ExitRequired == false)
            {
                return;
            }

            // A normal exit code becomes a regular shutdown request; any other code forces
            // shutdown and carries that code cast to int.
            if (commandLineInterface.ExitCode == ProgramExitCode.Normal)
            {
                // ReSharper disable once ExceptionNotDocumented
                SignalBus.Send(new SystemShutdownRequested());
            }
            else
            {
                // ReSharper disable once ExceptionNotDocumented
                SignalBus.Send(
                    new SystemShutdownForced(
                        false,
                        null,
                        null,
                        "",
                        (int)commandLineInterface.ExitCode));
            }
        }

        /// <summary>
        /// Telemetry failures, including a client that was never set, are caught and logged so the
        /// caller can still log the exception and signal shutdown.
        /// </summary>
        private void TrackUnhandledException(Exception exception, string category)
        {
            try
            {
                AppInsightsTelemetryClient
                    .TrackUnhandledException(exception, category);
            }
            catch
            {
                logger.Error("Unable to track unhandled exception.");
            }
        }

        /// <summary>
        /// Builds a default generic host whose web part listens for HTTP on localhost and for
        /// NetTcp on the loopback address; GetPort returns a pair, and its first element is the
        /// port given to UseNetTcp.
        /// </summary>
        private static IHostBuilder CreateHostBuilder(string[] args, IComponentResolver componentResolver, ILogger logger, IConfigurationService configurationService, ILicenceService licenceService) =>
            Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    var (httpsPort, httpPort) = ZenteRix.Automation.Server.AutomationServer.GetPort(configurationService);

                    webBuilder
                        .ConfigureKestrel(options =>
                        {
                            // Kestrel rejects synchronous request and response body I/O by
                            // default; this setting allows it for the automation endpoints.
                            options.AllowSynchronousIO = true;
                            options.ListenLocalhost(httpPort, listenOptions =>
                            {
                                // Per-connection logging is added only when a debugger is
                                // attached.
                                if (Debugger.IsAttached)
                                {
                                    listenOptions.UseConnectionLogging();
                                }
                            });

                        })
                        .ConfigureServices(
                            sc => sc
                                .AddSingleton<ILogger>(logger)
                                .AddSingleton<IConfigurationService>(configurationService)
                                .AddSingleton<ILicenceService>(licenceService)
                                .AddSingleton(new AutomationServiceHost(componentResolver)))
                        .UseNetTcp(IPAddress.Loopback, httpsPort)
                        .UseStartup<Startup>();
                });

    }
}
