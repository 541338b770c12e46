using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Timers;
using ZenteRix.Plugins.Dashboard.Viewer.Factories;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Models;
using ZenteRix.Plugins.Dashboard.Viewer.Services;

namespace ZenteRix.Tests.P017
{
    public class DataLoggingServiceTests
    {
        // The services the logger reads answer through proxies: the log folder, the dashboard's configuration and
        // throttle setting, and a page with no live sessions (a cell's view model holds WPF colours, which do not
        // load here, so the page logs its header rows only).
        public class Answers : DispatchProxy
        {
            public Func<MethodInfo, object[], object> Answer { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args) => Answer(targetMethod, args);
        }

        private static T Proxy<T>(Func<MethodInfo, object[], object> answer)
        {
            var proxy = DispatchProxy.Create<T, Answers>();
            ((Answers)(object)proxy).Answer = answer;
            return proxy;
        }

        [Fact]
        public void LoggingWritesTheHeaderRowsToATimestampedDvlFileInTheLogFolder()
        {
            var folder = Directory.CreateTempSubdirectory("P017").FullName;
            try
            {
                // Every call is answered by writing the folder into the argument at index 3,
                // passed back to the caller as its out value, and returning true.
                var configuration = Proxy<IConfigurationService>((m, args) =>
                {
                    args[3] = folder;
                    return true;
                });
                var dashboardConfiguration = new DashboardConfiguration { Options = new DashboardOptions { DriverInitials = "DRV" } };
                // Members not listed here answer null.
                var dashboard = Proxy<IDashboardService>((m, args) => m.Name switch
                {
                    "get_Configuration" => dashboardConfiguration,
                    "get_DataLoggingThrottleHz" => 10,
                    "get_DataLoggingThrottleEnabled" => false,
                    _ => null
                });
                var liveSessions = new DeferredNotificationObservableCollection<ILiveSessionViewModel>();
                var columns = new DeferredNotificationObservableCollection<IColumnDefinition>();
                var page = Proxy<IPageViewModel>((m, args) => m.Name switch
                {
                    "get_LiveSessions" => liveSessions,
                    "get_ParameterColumns" => columns,
                    _ => null
                });

                var logger = new DataLoggingService(new Logger("P017"), new TimerFactory(), new SystemTimeProvider(), configuration, new FileSystemProvider(),
                    dashboard, new InvalidateThrottleFactory(), new TextWriterFactory(), page);
                logger.Start();
                Assert.True(logger.IsRunning);
                logger.Stop();

                var file = Assert.Single(Directory.GetFiles(folder, "*.dvl"));
                // The name consists of six two-digit fields separated by dashes and a space.
                Assert.Matches(@"^\d\d-\d\d-\d\d \d\d-\d\d-\d\d\.dvl$", Path.GetFileName(file));
                // With no parameter columns and no live sessions, each of the three header rows
                // holds only "Time".
                Assert.Equal(new[] { "Time", "Time", "Time" }, File.ReadAllLines(file));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
