using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Enumerators;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Events.Interfaces;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Search;
using ZenteRix.Api.Services;
using ZenteRix.Client.Platform;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// A SQLite session file written through SQL Race is loaded into a set through the services ClientPlatformModule
    /// registers, as 085's file load does (data source, load request, session service), and a parameter's data is
    /// read back through the parameter data access service; a workbook's x-axis mapping is made from a plug-in's
    /// registered type and maps the set's times to its values and back. No licence exists here, so the session is written with
    /// the real channel data writer behind the licence check, made over the session's own providers.
    /// </summary>
    public class SessionLoadingTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        [Fact]
        public void SessionFileIsLoadedIntoASetAndItsParameterIsReadBack()
        {
            using var container = BuildContainer();
            var set = LoadSessionFile(container);

            var compositeSession = set.PrimaryCompositeSession;
            Assert.Equal("Run 7", compositeSession.Identifier);
            Assert.Contains("vCar:Chassis", compositeSession.GetParameterIdentifiers());
            var pda = container.Resolve<IPdaService>().GetCompositePda(compositeSession.Key, "vCar:Chassis");
            pda.GoTo(Start);
            var values = pda.GetNextSamples(10);
            Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), values.Data.Take(values.SampleCount));
        }

        [Fact]
        public void WorkbookMappingIsMadeFromItsRegisteredTypeAndMapsTimesOfTheSetBothWays()
        {
            using var container = BuildContainer();
            container.Resolve<IXAxisMappingRegister>().RegisterXAxisMappingType<ValueMapping>(ValueMapping.UniqueId, "Value");
            var set = LoadSessionFile(container);
            var model = new XAxisMapping();
            model.SetValue("RegistrationUniqueId", ValueMapping.UniqueId);
            model.SetValue("Name", "Speed axis");
            model.SetValue("ParameterIdentifier", "vCar:Chassis");
            var controller = container.Resolve<IXAxisMappingsController>();
            controller.LoadMappingsFromModel(new[] { model });

            var instance = controller.GetXAxisMappingInstanceFor(controller.XAxisMappings.Single(m => m.Name == "Speed axis"), set);
            Assert.Equal("kph", instance.DisplayUnits);
            Assert.Equal(30.0, instance.GetAbsoluteAxisValueIntoSessionAtTimestamp(Start + 3 * Interval));
            Assert.Equal(Start + 4 * Interval + Interval / 2, instance.CalculateTimeFromAbsoluteValue(set.PrimaryCompositeSession, 45.0));
            Assert.Equal("Time", controller.GetXAxisMappingInstanceFor(controller.DefaultXAxisMapping, set).MappingName);
        }

        [Fact]
        public void SessionQueryAnswersTheSummaryOfAStoredKeyOnly()
        {
            using var container = BuildContainer();
            var set = LoadSessionFile(container);
            var loaded = set.PrimaryCompositeSession.SessionControllers.Single().SessionSummary;

            var summaries = container.Resolve<ISessionQueryService>().LoadSessionSummaries(loaded.ConnectionString, new[] { loaded.Key, SessionKey.NewKey() });

            Assert.Equal(loaded.Key, summaries.Single().Key);
        }

        [Fact]
        public void EventAddedToALoadedSessionIsAnnouncedAndReadBackInTimeOrder()
        {
            using var container = BuildContainer();
            var set = LoadSessionFile(container);
            var key = set.PrimaryCompositeSession.Key;
            var events = container.Resolve<IEventDataProvider>();
            var announced = new List<SessionEventItem>();
            events.SessionEventDataUpdated += (s, e) => announced.Add(e.NewEventItem);
            var sessionEvents = container.Resolve<ISessionEventService>();

            var definition = sessionEvents.AddEventDefinition(key, Start, "Pit limiter", "Driver", EventPriority.High, false);
            Assert.True(sessionEvents.AddEvent(key, definition.EventDefinitionId, Start + 5 * Interval, new[] { 1.0 }));
            Assert.True(sessionEvents.AddEvent(key, definition.EventDefinitionId, Start + 2 * Interval, new[] { 1.0 }));
            Assert.False(sessionEvents.AddEvent(key, definition.EventDefinitionId + 1, Start, new[] { 1.0 }));

            Assert.Equal(2, announced.Count);
            var sorted = events.GetSortedEventDataForCompositeSession(key).ToList();
            Assert.Equal(new[] { Start + 2 * Interval, Start + 5 * Interval }, sorted.Select(e => e.TimeStamp));
            Assert.All(sorted, e => Assert.Equal("Pit limiter", e.DisplayText));
            Assert.All(sorted, e => Assert.Equal(EventPriority.High, e.Priority));
        }

        [Fact]
        public void TransientParameterJoinsTheCompositeSessionAndItsDataIsReadBackUntilRemoved()
        {
            using var container = BuildContainer();
            var compositeSession = LoadSessionFile(container).PrimaryCompositeSession;
            var transient = container.Resolve<ITransientDataService>();

            Assert.False(transient.AddParameter(compositeSession, "vCar:Chassis", "vCar", "taken", new[] { "Chassis" }, 0, 400));
            Assert.True(transient.AddParameter(compositeSession, "lapDelta", "lapDelta", "lap time delta", new[] { "Model" }, -5, 5));
            Assert.True(transient.AddData(compositeSession, "lapDelta", Start, Interval, new[] { 0.5, 0.25, -0.5 }));
            Assert.Contains("lapDelta", compositeSession.GetParameterIdentifiers());

            var pda = container.Resolve<IPdaService>().GetCompositePda(compositeSession.Key, "lapDelta");
            pda.GoTo(Start + Interval);
            var values = pda.GetNextSamples(10);
            Assert.Equal(new[] { 0.25, -0.5 }, values.Data.Take(values.SampleCount));
            Assert.Equal(Start + 2 * Interval, values.Timestamp[1]);

            Assert.True(transient.RemoveData(compositeSession, "lapDelta"));
            pda.GoTo(Start);
            Assert.Equal(0, pda.GetNextSamples(10).SampleCount);
            Assert.True(transient.RemoveParameter(compositeSession, "lapDelta"));
            Assert.DoesNotContain("lapDelta", compositeSession.GetParameterIdentifiers());
        }

        [Fact]
        public void CopiedSetReferenceLoadsTheSameSessionsIntoAnotherSet()
        {
            using var container = BuildContainer();
            var set = LoadSessionFile(container);
            var sessionService = container.Resolve<ISessionService>();
            sessionService.SessionReferenceCopy(set.DisplayName);
            SessionReference reference = null;
            Assert.True(container.Resolve<ISessionReferenceService>().TryParseSessionReference(container.Resolve<TextClipboard>().Text, null, ref reference));

            var target = sessionService.AddCompositeSessionContainer();
            var loaded = new ManualResetEventSlim();
            sessionService.CompositeSessionLoaded += (s, e) => loaded.Set();
            sessionService.SessionReferenceLoad(reference, target.InstanceIdentifier);

            Assert.True(loaded.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(set.PrimaryCompositeSession.SessionControllers.Select(s => s.Key), target.PrimaryCompositeSession.SessionControllers.Select(s => s.Key));
            Assert.Contains("vCar:Chassis", target.PrimaryCompositeSession.GetParameterIdentifiers());
        }

        [Fact]
        public void TransientMarkerIsAddedToTheLoadedSession()
        {
            using var container = BuildContainer();
            var compositeSession = LoadSessionFile(container).PrimaryCompositeSession;

            container.Resolve<ISessionMarkerService>().AddTransientMarker(compositeSession.SessionControllers.Single().Key, Start + Interval, "Alarm", "oil pressure");

            Assert.Contains(compositeSession.Markers, m => m.marker.Label == "Alarm" && m.marker.StartTimestamp == Start + Interval);
        }

        [Fact]
        public void FolderPathIsNotTakenForASessionReference()
        {
            using var container = BuildContainer();
            SessionReference reference = null;
            Assert.False(container.Resolve<ISessionReferenceService>().TryParseSessionReference(Directory.CreateTempSubdirectory("hostc-").FullName, null, ref reference));
            Assert.Null(reference);
        }

        [Fact]
        public void RecorderMappingsAreFoundWithTheirRecorderUntilDeleted()
        {
            using var container = BuildContainer();
            var manager = container.Resolve<IRecordersMappingManager>();
            var typeId = Guid.NewGuid();
            container.Resolve<IRecordersService>().Register<IRecorder>(typeId, "Test recorders");
            var recorder = DispatchProxy.Create<IRecorder, RecorderProxy>();
            ((RecorderProxy)(object)recorder).Identity = (Guid.NewGuid(), typeId.ToString());
            container.Resolve<ISignalBus>().Send(new RecorderAdded(null, recorder));
            var set = new CompositeSessionContainerIdentifier(Guid.NewGuid());
            var first = new RecorderMappingModel { RecorderId = recorder.InstanceIdentifier };
            var other = new RecorderMappingModel { RecorderId = Guid.NewGuid() };
            manager.AddMapping(set, first);
            manager.AddMapping(set, other);
            manager.AddMapping(set, first);

            var replacement = new RecorderMappingModel { RecorderId = recorder.InstanceIdentifier };
            manager.ReplaceMapping(first, replacement);
            var mapping = manager.GetMappings(recorder.InstanceIdentifier).Single();
            Assert.Equal(replacement.InstanceIdentifier, mapping.InstanceIdentifier);
            Assert.Equal(set.Value, mapping.CompositeSessionContainerId);
            Assert.Same(recorder, mapping.Recorder);

            manager.DeleteMappings(recorder.InstanceIdentifier);
            Assert.Equal(new[] { other.InstanceIdentifier }, manager.GetMappings().Select(m => m.InstanceIdentifier));
        }

        /// <summary>
        /// A recorder of the test: its identifier and registration id only.
        /// </summary>
        public class RecorderProxy : DispatchProxy
        {
            public (Guid InstanceIdentifier, string RegistrationId) Identity { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
            {
                "get_InstanceIdentifier" => Identity.InstanceIdentifier,
                "get_RegistrationId" => Identity.RegistrationId,
                _ => throw new NotSupportedException(targetMethod.Name),
            };
        }

        /// <summary>
        /// The clipboard of the test: it keeps the text copied last.
        /// </summary>
        private sealed class TextClipboard : IClipboardService
        {
            public string Text { get; private set; }

            public void CopyToClipboard(string text) => Text = text;

            public IEnumerable<T> GetItemsOfType<T>() => Enumerable.Empty<T>();
        }

        /// <summary>
        /// A plug-in's mapping type: the x value is its input's value.
        /// </summary>
        internal sealed class ValueMapping : IXAxisMapping
        {
            public static readonly Guid UniqueId = Guid.NewGuid();

            public event EventHandler ConfigurationChanged;

            public IXAxisMappingConfigurationView ConfigurationView => null;

            public IReadOnlyList<IXAxisMappingParameterInput> ParameterInputs { get; } = new[] { new XAxisMappingParameterInput("x") };

            public IAxis GetAxis() => null;

            public XAxisMappingOutput Map(IXAxisMappingInput input)
            {
                var values = input.AliasedSamples["x"];
                return new XAxisMappingOutput(input.Timestamps, values, values.Length > 0 ? values[^1] : 0);
            }
        }

        internal static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ClientPlatformModule());
            builder.RegisterType<SignalBus>().As<ISignalBus>().SingleInstance();
            builder.RegisterType<XAxisMappingRegister>().As<IXAxisMappingRegister>().SingleInstance();
            builder.RegisterType<ValueMapping>();
            builder.RegisterType<TextClipboard>().AsSelf().As<IClipboardService>().SingleInstance();
            builder.Register(c => new Logger("SessionLoadingTests")).As<ILogger>();
            builder.Register(c => new ZenteRix.Api.Configuration.ConfigurationService(Path.Combine(Directory.CreateTempSubdirectory("hostc-").FullName, "user.config")))
                .As<ZenteRix.Api.Configuration.IConfigurationService>().SingleInstance();
            return builder.Build();
        }

        /// <summary>
        /// Writes a session file and loads it into the set given (a new one when none is).
        /// </summary>
        internal static ICompositeSessionContainerController LoadSessionFile(IContainer container, ICompositeSessionContainerController set = null)
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("hostc-").FullName, "run.ssndb");
            WriteSession(file);
            return LoadSessionFile(container, file, set);
        }

        /// <summary>
        /// Loads a session file into the set given (a new one when none is) as 085's file load does: data source, load
        /// request, session service.
        /// </summary>
        internal static ICompositeSessionContainerController LoadSessionFile(IContainer container, string file, ICompositeSessionContainerController set = null)
        {
            var sessionService = container.Resolve<ISessionService>();
            set ??= sessionService.AddCompositeSessionContainer();
            var loaded = new ManualResetEventSlim();
            sessionService.CompositeSessionLoaded += (s, e) => loaded.Set();

            var dataSource = container.Resolve<ITransientDataSourceFactory>().CreateTransientFileDataSource();
            dataSource.FilePaths = new List<string> { file };
            var summary = dataSource.GetSessionSummariesAsync(null, CancellationToken.None, null).Result.Single();
            var request = container.Resolve<ISessionLoadRequestFactory>().Create(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, summary,
                new FileSessionLoadRequestContext(summary.FileSessionPath), SessionLoadStrategy.Add);
            Assert.True(sessionService.QueueSessionLoadRequest(request, new List<string>()));
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(60)));
            return set;
        }

        internal static void WriteSession(string file) => WriteSession(file,
            configuration =>
            {
                configuration.AddChannel(new Channel(1, "vCar", Interval, DataType.Signed16Bit, ChannelDataSourceType.Periodic));
                configuration.AddParameter(new Parameter("vCar:Chassis", "vCar", "car speed", 400, 0, 400, 0, 0, 0xFFFF, 0,
                    "speedConversion", new List<string>(), 1u, "Chassis"));
            },
            session =>
            {
                session.LapCollection.Add(new Lap(Start, 1, 0, "Out lap", false));
                session.AddChannelData(1, Start, 10, Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((short)(i * 10))).ToArray());
            });

        /// <summary>
        /// Writes a session file "Run 7" whose configuration has the "speedConversion" (kph) conversion and the Chassis
        /// group; the caller adds its channels and parameters, then its laps and data.
        /// </summary>
        internal static void WriteSession(string file, Action<ConfigurationSet> configure, Action<Session> write)
        {
            Core.Initialize();
            var connection = $"DbEngine=SQLite;Data Source={file};Pooling=False";
            var configurationName = "hostc-config-" + Guid.NewGuid().ToString("N");
            using var clientSession = SessionManager.CreateSessionManager().CreateSession(connection, SessionKey.NewKey(), "Run 7", new DateTime(2024, 5, 1), "Session");
            var session = clientSession.Session;
            P101.RecorderJobTests.UseLicensedWriter(session);
            var configuration = ConfigurationSetManager.CreateConfigurationSetManager().Create(connection, configurationName, "host test");
            configuration.AddConversion(RationalConversion.CreateSimple1To1Conversion("speedConversion", "kph", "%5.1f"));
            configuration.AddGroup(new ApplicationGroup("Chassis", "Chassis"));
            configure(configuration);
            configuration.Commit();
            session.UseLoggingConfigurationSet(configurationName);
            write(session);
            session.Flush();
        }
    }
}
