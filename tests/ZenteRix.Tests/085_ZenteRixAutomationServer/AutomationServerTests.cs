using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Reactive.Concurrency;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using CoreWCF.Configuration;
using CoreWCF.Description;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Server;
using ZenteRix.Client.Platform;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.Pages;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Tests.P085
{
    public class AutomationServerTests
    {
        /// <summary>
        /// The host's own AutomationServiceHost (004) reads its pages from the WPF dock site; this one has none open.
        /// </summary>
        public sealed class PagelessAutomationServiceHost : AutomationServiceHostBase
        {
            public PagelessAutomationServiceHost(IComponentResolver componentResolver)
                : base(componentResolver)
            {
            }

            /// <summary>
            /// No page is active, and the page and display lists are empty, so endpoints that look
            /// at pages find nothing.
            /// </summary>
            protected override IPageViewModel ActivePage => null;

            protected override IList<IPageViewModel> GetPagesOfActiveWorkbook() => new List<IPageViewModel>();

            protected override IList<IDisplayViewModel> GetDisplaysOfActiveWorkbook() => new List<IDisplayViewModel>();
        }

        /// <summary>
        /// Stands in for a service 085 resolves that the program does not register yet, or registers only in
        /// ClientPresentationModule with types that load WPF (the workbook service through the dialog provider, the display
        /// and parameter properties controllers through their properties view, the clipboard), or that calls Windows (the
        /// profiler's network-path check), which is not here; the endpoint under test does not call it (its events can be
        /// subscribed to).
        /// </summary>
        public class UnusedService : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Event add and remove accessors do nothing, so a service's events can still be
                // subscribed to. Any other call throws, naming the member, so a test that reaches
                // one of these services fails instead of getting a default.
                if (targetMethod.Name.StartsWith("add_", StringComparison.Ordinal) || targetMethod.Name.StartsWith("remove_", StringComparison.Ordinal))
                {
                    return null;
                }

                throw new NotSupportedException(targetMethod.Name);
            }
        }

        /// <summary>
        /// Each of these types gets a DispatchProxy of UnusedService as its single registered
        /// instance.
        /// </summary>
        private static readonly Type[] ServicesNotRegisteredByTheProgram =
        {
            typeof(ZenteRix.Api.Presentation.Workbooks.IWorkbookService), typeof(ZenteRix.Api.Presentation.AxisMapping.IXAxisMappingSelector),
            typeof(ZenteRix.Platform.Services.ISummarySnapshotService), typeof(ZenteRix.Api.IClipboardService),
            typeof(IDisplayPropertiesController), typeof(ZenteRix.Api.Presentation.ParameterProperties.IParameterPropertiesController),
            typeof(ZenteRix.Api.Recorders.IRecordersMappingManager), typeof(ZenteRix.Api.Diagnostics.IProfilingService2)
        };

        /// <summary>
        /// The UI dispatcher is WPF's; here the calls run on the calling thread.
        /// </summary>
        private sealed class CallingThreadDispatcherSchedulerProvider : IDispatcherSchedulerProvider
        {
            /// <summary>
            /// Work sent to the UI dispatcher runs at once on the calling thread. The background
            /// schedulers still use the task pool and new threads.
            /// </summary>
            public IScheduler Dispatcher => ImmediateScheduler.Instance;

            public IScheduler BackgroundDispatcher => TaskPoolScheduler.Default;

            public IScheduler TaskPool => TaskPoolScheduler.Default;

            public IScheduler NewThread => NewThreadScheduler.Default;

            public SynchronizationContext ImmediateDispatcher { get; } = new SynchronizationContext();
        }

        /// <summary>
        /// Builds the container as the host does: the program's core services and its modules, then what this test stands in for.
        /// </summary>
        private sealed class ProgramBootstrapper : Bootstrapper
        {
            private readonly string folder;

            public ProgramBootstrapper(string folder)
            {
                this.folder = folder;
            }

            /// <summary>
            /// Plug-ins are looked up in the test's own temporary folder.
            /// </summary>
            protected override string PluginDirectory => folder;

            protected override void OnRegisterModules(ContainerBuilder containerBuilder)
            {
                // The base registrations come first, then the platform module, then the two
                // presentation services that 085 needs.
                base.OnRegisterModules(containerBuilder);
                containerBuilder.RegisterModule(new ClientPlatformModule());
                // ClientPresentationModule registers WPF types; of its services 085 takes these two.
                containerBuilder.RegisterType<ActiveDisplayManager>().As<IActiveDisplayManager>().SingleInstance();
                containerBuilder.RegisterType<PageService>().As<IPageService>().SingleInstance();
            }

            protected override void OnRegisterSingletons(ContainerBuilder containerBuilder)
            {
                base.OnRegisterSingletons(containerBuilder);
                // The configuration lives in the temporary folder, so the test neither reads nor
                // writes the user's own settings.
                containerBuilder.RegisterInstance(new ConfigurationService(Path.Combine(folder, "user.config"))).As<IConfigurationService>();
                containerBuilder.RegisterType<CallingThreadDispatcherSchedulerProvider>().As<IDispatcherSchedulerProvider>().SingleInstance();
                foreach (var serviceType in ServicesNotRegisteredByTheProgram)
                {
                    // This picks the overload of DispatchProxy.Create that takes two generic
                    // parameters and no arguments. Create<T, TProxy>() returns a proxy of type T
                    // backed by TProxy.
                    var create = typeof(DispatchProxy).GetMethod(nameof(DispatchProxy.Create), 2, Type.EmptyTypes).MakeGenericMethod(serviceType, typeof(UnusedService));
                    containerBuilder.RegisterInstance(create.Invoke(null, null)).As(serviceType);
                }
            }
        }

        [Fact]
        public void PortsAreTheProgramDefaultsWhenNoneIsConfigured()
        {
            var file = Path.Combine(Path.GetTempPath(), "P085-" + Guid.NewGuid().ToString("N") + ".config");
            // The configuration file path is new and does not exist, so the program's defaults
            // apply: 9089 and 9090.
            Assert.Equal((9089, 9090), AutomationServer.GetPort(new ConfigurationService(file)));
        }

        /// <summary>
        /// Builds the program's container, serves 085's endpoints as JSON on 127.0.0.1 (a free port), runs the test with a
        /// client of the automation base address, then stops them.
        /// </summary>
        private static async Task WithServer(Func<HttpClient, IContainer, Task> test)
        {
            // Each run gets its own folder, named by a new GUID.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "P085-" + Guid.NewGuid().ToString("N"))).FullName;
            var bootstrapper = new ProgramBootstrapper(folder);
            bootstrapper.Run(true);
            var resolver = bootstrapper.Container.Resolve<IComponentResolver>();
            var configurationService = resolver.Resolve<IConfigurationService>();
            // The same free port goes into the configuration, which ConfigureAutomationServices is
            // given, and into the host URL, so the two agree.
            var port = P056.TcpListenerRecordingTests.FreePort();
            configurationService.WriteValue(PlatformResources.ConfigurationGeneral, PlatformResources.ConfigurationSubCategoryAutomationService, PlatformResources.ConfigurationHttpPortNumber, port);

            var webBuilder = WebApplication.CreateBuilder();
            webBuilder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            // CoreWCF is set up with its web bindings and metadata. The metadata behaviour is
            // resolved from these services when the endpoints are configured below.
            webBuilder.Services.AddServiceModelServices().AddServiceModelWebServices().AddServiceModelMetadata();
            // Registered as a singleton instance built over the program's resolver.
            webBuilder.Services.AddSingleton(new PagelessAutomationServiceHost(resolver));
            var app = webBuilder.Build();
            // Routing must be added before the service model is mapped onto it.
            app.UseRouting();
            app.UseServiceModel(builder => AutomationServer.ConfigureAutomationServices<PagelessAutomationServiceHost>(
                builder, resolver.Resolve<ILogger>(), configurationService, app.Services.GetRequiredService<ServiceMetadataBehavior>()));
            await app.StartAsync();
            try
            {
                // The base address ends in a slash, so relative paths such as "Workbook/CreateSet"
                // are appended to it. Without the slash, its last segment would be replaced.
                using (var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/Atlas10Automation/") })
                {
                    await test(http, bootstrapper.Container);
                }
            }
            finally
            {
                // The host stops before the container it resolves from is disposed. The folder is
                // deleted last, after nothing is using its configuration.
                await app.StopAsync();
                bootstrapper.Container.Dispose();
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Loads the host tests' session file (vCar 0, 10 ... 90 every 10 ms from 1 s, one lap) into a new set; its
        /// composite session's id as the query string gives it ("composite;set;") and as a JSON body member.
        /// </summary>
        private static (string query, string json) LoadSession(IContainer container)
        {
            // The set comes from the host tests' session file, loaded through the container.
            var set = ClientPlatform.SessionLoadingTests.LoadSessionFile(container);
            Guid setId = set.InstanceIdentifier;
            Guid compositeSessionId = set.CompositeSessions.Single().InstanceIdentifier;
            // The query form is "composite;set;". The JSON form also carries a Session id of
            // Guid.Empty, which names no particular session.
            return ($"{compositeSessionId};{setId};",
                $"{{\"CompositeSession\":{{\"Id\":\"{compositeSessionId}\"}},\"Set\":{{\"Id\":\"{setId}\"}},\"Session\":{{\"Id\":\"{Guid.Empty}\"}}}}");
        }

        /// <summary>
        /// A wrapped answer puts its result under the operation's name plus "Result": "CreateSet"
        /// is read from "CreateSetResult".
        /// </summary>
        private static JsonElement Result(string json, string operation) => JsonDocument.Parse(json).RootElement.GetProperty(operation + "Result");

        [Fact]
        public Task SetQueryOverJsonOnLoopbackAnswersNoSessionsWhileNoneIsLoaded() => WithServer(async (http, container) =>
        {
            var created = await http.PostAsync("Workbook/CreateSet", new StringContent("{\"name\":\"Laps\"}", Encoding.UTF8, "application/json"));
            var set = JsonDocument.Parse(await created.Content.ReadAsStringAsync()).RootElement.GetProperty("CreateSetResult");
            Assert.Equal("Laps", set.GetProperty("Name").GetString());
            var setId = set.GetProperty("Id").GetProperty("Id").GetString();

            var sessions = await http.GetStringAsync($"Set/GetCompositeSessions?setId={setId}");
            // A new set has no composite sessions, so the answer is an empty array.
            Assert.Equal("{\"GetCompositeSessionsResult\":[]}", sessions);

            var primary = await http.GetAsync($"Set/GetPrimarySession?setId={setId}");
            Assert.Equal(HttpStatusCode.BadRequest, primary.StatusCode);
            // A refused call answers 400, with the reason as a bare JSON string.
            Assert.Equal("\"NoPrimarySessionFound\"", await primary.Content.ReadAsStringAsync());
        });

        [Fact]
        public Task LoadingAMissingFileWithItsAssociatesAnswersFileDoesNotExist() => WithServer(async (http, container) =>
        {
            var created = await http.PostAsync("Workbook/CreateSet", new StringContent("{\"name\":\"Laps\"}", Encoding.UTF8, "application/json"));
            var setId = Result(await created.Content.ReadAsStringAsync(), "CreateSet").GetProperty("Id").GetProperty("Id").GetString();
            var body = $"{{\"setId\":{{\"Id\":\"{setId}\"}},\"filePath\":\"/no/such/run.ssv\",\"flag\":1}}";

            var load = await http.PostAsync("Application/LoadFileSessionEx", new StringContent(body, Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.BadRequest, load.StatusCode);
            Assert.Equal("\"FileDoesNotExist\"", await load.Content.ReadAsStringAsync());
        });

        [Fact]
        public Task GotoThenGetNextSamplesReadsTheSamplesFromThatTime() => WithServer(async (http, container) =>
        {
            var (session, sessionJson) = LoadSession(container);
            // Times are in nanoseconds: 1_030_000_000 is 1.03 s. vCar starts at 0 at 1 s and rises
            // 10 every 10 ms, so it is 30 at that time.
            var body = $"{{\"sessionId\":{sessionJson},\"parameterIdentifier\":\"vCar:Chassis\",\"time\":{1_030_000_000L}}}";
            var moved = await http.PostAsync("ParameterDataAccess/Goto", new StringContent(body, Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.OK, moved.StatusCode);

            var samples = Result(await http.GetStringAsync($"ParameterDataAccess/GetNextSamples?sessionId={session}&parameterIdentifier=vCar:Chassis&numberOfSamples=2"), "GetNextSamples");
            Assert.Equal(new[] { 30.0, 40.0 }, samples.GetProperty("Data").EnumerateArray().Select(v => v.GetDouble()).Take(2));
            // The two samples after the Goto are at 1.03 s and 1.04 s.
            Assert.Equal(new[] { 1_030_000_000L, 1_040_000_000L }, samples.GetProperty("Time").EnumerateArray().Select(v => v.GetInt64()).Take(2));
        });

        [Fact]
        public Task StatisticsReportTheMinimumMaximumAndMeanInTheirOwnFields() => WithServer(async (http, container) =>
        {
            var (session, _) = LoadSession(container);
            // The window starts at 1 s and lasts 0.1 s. It holds the 10 samples from 1.00 to 1.09
            // s, valued 0 to 90, so the mean is 450 / 10 = 45.
            var statistics = Result(await http.GetStringAsync(
                $"ParameterDataAccess/GetDataStatistics?sessionId={session}&parameterIdentifier=vCar:Chassis&startTime=1000000000&duration=100000000&statisticOptions=0"), "GetDataStatistics");

            Assert.Equal(0, statistics.GetProperty("Minimum").GetDouble());
            Assert.Equal(90, statistics.GetProperty("Maximum").GetDouble());
            Assert.Equal(45, statistics.GetProperty("Mean").GetDouble());
            Assert.Equal(1_000_000_000L, statistics.GetProperty("MinimumTime").GetInt64());
            Assert.Equal(1_090_000_000L, statistics.GetProperty("MaximumTime").GetInt64());
            Assert.Equal(10, statistics.GetProperty("NumberOfSamples").GetInt64());
        });

        [Fact]
        public Task SessionDetailAddedToAFileSessionAnswersAndReadsBack() => WithServer(async (http, container) =>
        {
            var (session, sessionJson) = LoadSession(container);
            var body = $"{{\"sessionId\":{sessionJson},\"name\":\"Driver\",\"value\":\"Ann\"}}";
            var added = await http.PostAsync("Session/AddOrUpdateSessionDetail", new StringContent(body, Encoding.UTF8, "application/json"));
            var answer = await added.Content.ReadAsStringAsync();
            // The answer body is the failure message, so a refused call shows why it was refused.
            Assert.True(added.StatusCode == HttpStatusCode.OK, answer);
            Assert.Equal("Ann", Result(answer, "AddOrUpdateSessionDetail").GetProperty("Value").GetString());

            var details = Result(await http.GetStringAsync($"Session/GetSessionDetails?sessionId={session}"), "GetSessionDetails");
            Assert.Contains(details.EnumerateArray(), d => d.GetProperty("Name").GetString() == "Driver" && d.GetProperty("Value").GetString() == "Ann");

            // Kept in the session file: the file's summary read again holds it.
            var connectionString = container.Resolve<ZenteRix.Api.Data.Sessions.ISessionService>().CompositeSessionContainerControllers
                .SelectMany(c => c.CompositeSessions).Single().SessionControllers.Single().SessionSummary.ConnectionString;
            Assert.Contains(SqlRaceConnections.FindSessions(connectionString).Single().Items, i => i.Name == "Driver" && Equals(i.Value, "Ann"));
        });

        [Fact]
        public Task LoadedCompositeSessionReportsAHistoricalStateAndLapIdsThatFindTheirLaps() => WithServer(async (http, container) =>
        {
            var (session, _) = LoadSession(container);
            // The query form is "composite;set;", so part 1 is the set id.
            var setId = session.Split(';')[1];
            var compositeSession = Result(await http.GetStringAsync($"Set/GetCompositeSessions?setId={setId}"), "GetCompositeSessions").EnumerateArray().Single();
            Assert.Equal((int)ZenteRix.Automation.Api.Enums.SessionState.Historical, compositeSession.GetProperty("State").GetInt32());

            var lap = Result(await http.GetStringAsync($"Session/GetSessionLaps?sessionId={session}"), "GetSessionLaps").EnumerateArray().Single();
            var lapId = lap.GetProperty("LapId").GetInt32();
            // A lap id of 0 would fail to name the lap in the call below.
            Assert.NotEqual(0, lapId);
            var found = Result(await http.GetStringAsync($"Session/GetSessionLapById?sessionId={session}&lapId={lapId}"), "GetSessionLapById");
            Assert.Equal("Out lap", found.GetProperty("Name").GetString());
        });

        [Fact]
        public Task BareOperationAnswersUnwrappedAndAWrappedBodyThatIsNoObjectIsABadRequest() => WithServer(async (http, container) =>
        {
            // GetVersion answers unwrapped: the body is a bare JSON string, not an object holding
            // "GetVersionResult".
            var version = await http.GetStringAsync("Application/GetVersion");
            Assert.Equal(JsonValueKind.String, JsonDocument.Parse(version).RootElement.ValueKind);

            // A wrapped operation expects a JSON object of named arguments. An array is refused
            // with a 400 and a non-empty body.
            var refused = await http.PostAsync("Workbook/CreateSet", new StringContent("[\"Laps\"]", Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);
            Assert.NotEmpty(await refused.Content.ReadAsStringAsync());
        });
    }
}
