/*
 * Runs the watchdog as a tray application that allows one instance per user, with a net.tcp
 * service host. Startup parses the command line into the view model and port, applies the theme,
 * builds the tray menu, then starts an ASP.NET Core host with CoreWCF. The host listens on the
 * loopback address and gets the WatchdogServiceHost as a singleton. The UI, tray menu and service
 * host all work through the same view model from the App.xaml resources. Exit paths cancel the
 * shared token source, which stops the background host.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CoreWCF.Configuration;
using CommandLine;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using ActiproSoftware.Windows.Themes;
using ZenteRix.WatchdogHost.Services;
using ZenteRix.Diagnostics;
using NLog;
using ZenteRix.WatchdogHost.Properties;

namespace ZenteRix.WatchdogHost
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Executable started when the tray icon is double-clicked.
        /// </summary>
        private const string ClientFileName = "ZenteRix.Host.exe";

        /// <summary>
        /// Passed to host.RunAsync in OnStartup and cancelled in OnExit, so it controls how long
        /// the service host lives.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Named per user, so instances run by different users do not block each other. The
        /// creating thread asks for initial ownership, which CheckSingleInstance depends on.
        /// </summary>
        private static readonly Mutex WatchdogHostMutex = new Mutex(true, "{2795C0A5-0F5C-47AB-8CCA-DDBEB243B8B7}" + Environment.UserName);
        private IMainWindowViewModel mainWindowViewModel;
        private NotifyIconManager notifyIconManager;
        private WatchdogServiceHost watchdogServiceHost;
        private int watchdogTcpPort;

        protected override void OnExit(ExitEventArgs e)
        {
            notifyIconManager?.Dispose();
            // Cancelling stops the background host started in OnStartup.
            cts.Cancel();
            base.OnExit(e);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // A second instance for the same user exits with code -1 before creating any UI or
            // host.
            if (!CheckSingleInstance())
            {
                Current.Shutdown(-1);
                return;
            }

            // The view model comes from application resources, so the window, the tray menu and
            // the service host all share one instance.
            mainWindowViewModel = Resources["MainWindowViewModel"] as IMainWindowViewModel;
            if (mainWindowViewModel == null)
            {
                Current.Shutdown(-1);
                return;
            }

            // The port defaults to 9857 when -p is not given; -a sets whether closing the window
            // exits the application.
            CommandLine.Parser.Default.ParseArguments<CommandLineArguments>(e.Args)
                .WithParsed(args =>
                {
                    mainWindowViewModel.AutoExit = args.AutoClose;
                    watchdogTcpPort = args.TcpPort;
                })
                .WithNotParsed(errors =>
                {
                    Watchdog.Logger.Log(LogLevel.Error, $"Command line parsing failed: {string.Join(Environment.NewLine, errors)}");
                    Current.Shutdown(-1);
                });

            int frozenUiDetectionTimeInMs = Settings.Default.FrozenUiDetectionTimeInMs;
            int resourceMonitoringSampleRateInMs = Settings.Default.ResourceMonitoringSampleRateInMs;
            int resourceMonitoringIntervalInMs = Settings.Default.ResourceMonitoringIntervalInMs;

            ThemeManager.AreNativeThemesEnabled = true;
            ThemeManager.CurrentTheme = ThemeName.DustyOlive.ToString();

            // Each menu entry takes delegates rather than values, so its text and availability are
            // read from the view model at the time they are evaluated. The "-" separator has no
            // action and is enabled only while at least one of the commands above it is available.
            notifyIconManager = new NotifyIconManager(
                new[] {
                    new NotifyIconManager.MenuEntry(
                        () => mainWindowViewModel.IgnoreText,
                        () => mainWindowViewModel.IgnoreCommand.Execute(null),
                        () => mainWindowViewModel.IgnoreCommand.CanExecute(null)
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => mainWindowViewModel.KillText,
                        () => mainWindowViewModel.KillCommand.Execute(null),
                        () => mainWindowViewModel.KillCommand.CanExecute(null)
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => mainWindowViewModel.RestartText,
                        () => mainWindowViewModel.RestartCommand.Execute(null),
                        () => mainWindowViewModel.RestartCommand.CanExecute(null)
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => WatchdogHost.Properties.Resources.NotifyIconSaveReport,
                        () => mainWindowViewModel.OnSaveReport(false),
                        () => mainWindowViewModel.SaveReportCommand.CanExecute(null)
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => WatchdogHost.Properties.Resources.NotifyIconSaveReportWithCrashDump,
                        () => mainWindowViewModel.OnSaveReport(true),
                        () => mainWindowViewModel.SaveReportCommand.CanExecute(null)
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => WatchdogHost.Properties.Resources.ForceGcText,
                        () => mainWindowViewModel.GcCollectCommand.Execute(null),
                        () => mainWindowViewModel.GcCollectCommand.CanExecute(null)
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => "-",
                        null,
                        () => mainWindowViewModel.CanIgnore || mainWindowViewModel.CanKill || mainWindowViewModel.CanRestart || mainWindowViewModel.CanSaveReport || mainWindowViewModel.CanGcCollect
                    ),
                    new NotifyIconManager.MenuEntry(
                        () => WatchdogHost.Properties.Resources.NotifyIconExit,
                        OnNotifyIconExit,
                        null
                    )
                    },
                OnNotifyIconDoubleClick
            );
            notifyIconManager.Show();

            // Gets the port parsed above, so the port must be set before this point.
            watchdogServiceHost = new WatchdogServiceHost(mainWindowViewModel, frozenUiDetectionTimeInMs, resourceMonitoringSampleRateInMs, resourceMonitoringIntervalInMs, watchdogTcpPort);

            var host = CreateHostBuilder(e.Args, watchdogServiceHost).Build();
            // The host task is not awaited, so the UI thread continues. It stops through cts
            // in OnExit; if it faults, the error is logged and the application shuts down.
            host.RunAsync(cts.Token).ContinueWith(t =>
            {
                Watchdog.Logger.Log(LogLevel.Error, $"Service host failed: {t.Exception}");
                Dispatcher.BeginInvoke(new Action(() => Current.Shutdown(-1)));
            }, TaskContinuationOptions.OnlyOnFaulted);

            base.OnStartup(e);
        }

        private static bool CheckSingleInstance()
        {
            // When this process created the mutex it already owns it, so this zero-timeout wait
            // succeeds again. When another process for the same user holds it, the wait returns
            // false.
            if (!WatchdogHostMutex.WaitOne(TimeSpan.Zero, true))
            {
                return false;
            }

            // Undoes only the extra acquisition from WaitOne, so this process keeps owning the
            // mutex from its construction.
            WatchdogHostMutex.ReleaseMutex();

            return true;
        }

        private void OnNotifyIconDoubleClick()
        {
            Watchdog.StartProcess(ClientFileName, null);
        }

        private void OnNotifyIconExit()
        {
            // Calls Disconnect on the service host before shutting down with exit code 0.
            watchdogServiceHost?.Disconnect(string.Empty, string.Empty);
            Current.Shutdown(0);
        }

        /// <summary>
        /// Registers the one existing WatchdogServiceHost as a singleton, so the services
        /// configured in Startup resolve the same object the UI uses. It binds net.tcp only on
        /// loopback at that host's port.
        /// </summary>
        private static IHostBuilder CreateHostBuilder(string[] args, WatchdogServiceHost watchdogServiceHost) =>
            Host.CreateDefaultBuilder(args)
            .ConfigureWebHostDefaults(
                webBuilder => webBuilder
                .ConfigureServices(sc => sc.AddSingleton(watchdogServiceHost))
                .UseNetTcp(System.Net.IPAddress.Loopback, watchdogServiceHost.NetTcpPort)
                .UseStartup<Startup>()
                );
    }
}
