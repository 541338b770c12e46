using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using Autofac;
using MA.Streaming.Abstraction;
using MA.Streaming.Core.Configs;
using MA.Streaming.Core.InProcess;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;
using MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;
using PRIDETIX.SqlRace.Domain;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Client.Presentation.Recorders;
using ZenteRix.Client.Presentation.Workbooks;
using ZenteRix.Plugins.Recorders.Common.Helpers;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options;
using ZenteRix.Plugins.StreamApiRecorder.Configuration.StreamApi.Options.Abstractions;
using ZenteRix.Plugins.StreamApiRecorder.Helpers;
using ZenteRix.Plugins.StreamApiRecorder.Recorder;
using ZenteRix.Plugins.TCPListenerRecorder.Recorder;
using StreamApiResources = ZenteRix.Plugins.StreamApiRecorder.Properties.Resources;
using ZenteRix.Tests.P027;
using ZenteRix.Tests.P056;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The recorders service makes the user's recorders: a new recorder carries the identifier of its type, by which
    /// its editor is found, and the recorders kept on this machine are saved at shutdown and made again at start. A
    /// recorder records into the database its editor's SQL Race settings name when started by hand.
    /// </summary>
    public class RecordersServiceTests
    {
        [Fact]
        public void ARecorderMadeByTheServiceCarriesItsTypeAndGetsItsEditor()
        {
            using var container = BuildContainer(Path.Combine(Directory.CreateTempSubdirectory("recs-").FullName, "user.config"));
            var recordersService = container.Resolve<IRecordersService>();
            var editors = container.Resolve<IRecorderEditorService>();
            // The recorder type and its editor are registered under the same identifier. The
            // editor is found through the recorder's RegistrationId, which is that identifier as a
            // string.
            recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
            editors.Register<object, TCPListenerRecorderViewModel>(TCPListenerRecorder.UniqueId, "TCP");

            var recorder = recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);

            Assert.Equal(TCPListenerRecorder.UniqueId.ToString(), recorder.RegistrationId);
            var editor = Assert.IsType<TCPListenerRecorderViewModel>(editors.CreateViewModel(recorder));
            // The editor edits the very recorder it was made for.
            Assert.Same(recorder, editor.Recorder);
        }

        [Fact]
        public void TheLocalRecordersAreSavedAtShutdownAndMadeAgainAtStart()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("recs-").FullName, "user.config");
            // The recorder is kept outside the first container so the restored one can be compared
            // with it.
            IRecorder saved;
            using (var container = BuildContainer(file))
            {
                var recordersService = container.Resolve<IRecordersService>();
                recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
                saved = recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);
                // The recorder is given the service's own persistence level, which the restored
                // recorder shows as Local.
                saved.AddPersistenceLevel(recordersService.PersistenceLevel);
                ((RecorderBase)saved).SetSettings(new Dictionary<string, string>
                {
                    ["Name"] = "Car 1", ["DbEngine"] = "SQLite", ["DataSource"] = "/tmp/car1.ssndb", ["IPAddress"] = "127.0.0.1", ["Port"] = "7301",
                });
                // The controller's recorders are the ones saved, so the recorder is added there.
                recordersService.RecorderTypeControllers.Single().Add(saved);

                // Shutdown makes the service write its recorders into the configuration, and
                // SaveChanges then writes the file. Reversing the two would leave the file without
                // them.
                container.Resolve<ISignalBus>().Send(new SystemShutdown());
                container.Resolve<IConfigurationService>().SaveChanges();
            }

            // A second container over the same file stands for the next start of the program.
            using (var container = BuildContainer(file))
            {
                var recordersService = container.Resolve<IRecordersService>();
                // The type is registered before SystemInitialised, or the saved recorder could not
                // be made again.
                recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
                container.Resolve<ISignalBus>().Send(new SystemInitialised());

                var restored = Assert.IsType<TCPListenerRecorder>(recordersService.RecorderTypeControllers.Single().Recorders.Single());
                // The port, saved as the text 7301, comes back as the number 7301.
                Assert.Equal((saved.InstanceIdentifier, saved.RegistrationId, "Car 1", "/tmp/car1.ssndb", "127.0.0.1", 7301),
                    (restored.InstanceIdentifier, restored.RegistrationId, restored.Name, restored.DataSource, restored.IPAddress, restored.Port));
                Assert.True(restored.HasPersistenceLevel(PersistenceLevel.Local));
            }
        }

        [Fact]
        public void ARecorderStartedByHandRecordsIntoTheDatabaseChosenInItsEditor()
        {
            // SQL Race is initialised before any session or recorder uses it.
            Core.Initialize();
            var folder = Directory.CreateTempSubdirectory("recs-").FullName;
            var database = Path.Combine(folder, "stream.ssndb");
            // A free local port lets the in-process broker and the recorder meet at an address no
            // other test holds.
            var broker = "127.0.0.1:" + P056.TcpListenerRecordingTests.FreePort();
            // What 074's plug-in module registers for its recorder (the module itself names the plug-in's WPF views).
            using var container = BuildContainer(Path.Combine(folder, "user.config"), builder =>
            {
                builder.RegisterType<SecuILoggerToAtlasILogger>().As<MELRONIX.DataPlatforms.Abstractions.Logging.ILogger, ISecuLoggerToAtlasLogger>();
                builder.RegisterType<SupportLibLoggerToAtlasLogger>().As<ISupportLibLogger>();
                builder.RegisterType<SqlRaceRecorderFactory>().As<ISqlRaceRecorderFactory>();
                builder.RegisterType<ReaderModuleFactory>().As<IReaderModuleFactory>();
                builder.RegisterType<StreamApiConfigurationRepository>().As<IStreamApiConfigurationRepository>().SingleInstance();
                builder.RegisterType<StreamApiConfigurationPersistenceService>().As<IStreamApiConfigurationPersistenceService>().SingleInstance();
                builder.RegisterType<StreamApiConfigurationStore>().As<IStreamApiConfigurationStore>().SingleInstance();
                builder.RegisterType<FileSystemProvider>().As<IFileSystemProvider>();
            });
            // The Stream API configurations are read from this folder, where the file saved below
            // puts Track.
            container.Resolve<IConfigurationService>().WriteValue(StreamApiResources.ConfigCategory, StreamApiResources.RecorderName,
                StreamApiResources.StreamApiConfigurationFolderSetting, folder);
            container.Resolve<IStreamApiConfigurationRepository>().Save(Path.Combine(folder, "StreamApiConfigurations.json"), new List<IStreamApiConfiguration>
            {
                new StreamApiConfiguration("Track", Guid.NewGuid(), new StreamingApiConfiguration(StreamCreationStrategy.TopicBased, broker,
                    Array.Empty<PartitionMapping>(), 13579, true, true, false, "", false, 3, 1, null)),
            });
            var recordersService = container.Resolve<IRecordersService>();
            var editors = container.Resolve<IRecorderEditorService>();
            recordersService.Register<StreamApiRecorder>(StreamApiRecorder.UniqueId, "Stream");
            editors.Register<object, StreamApiRecorderViewModel>(StreamApiRecorder.UniqueId, "Stream");
            var recorder = recordersService.CreateRecorder(StreamApiRecorder.UniqueId);
            recorder.Initialise();
            // Initialising runs in the background, and the editor is made only once it has
            // finished.
            Assert.True(SpinWait.SpinUntil(() => recorder.IsInitialised, 10_000));

            var editor = Assert.IsType<StreamApiRecorderViewModel>(editors.CreateViewModel(recorder));
            // The configuration is chosen by the name saved above.
            editor.StreamingApiConfiguration = "Track";
            var settings = Assert.IsType<SqlRaceConfigurationViewModel>(editor.SqlRaceConfigurationViewModel);
            settings.DbEngine = "SQLite";
            settings.DataSource = database;
            // Start must be allowed once the configuration and the database are set.
            Assert.True(editor.StartRecordingCommand.CanExecute(null));
            editor.StartRecordingCommand.Execute(null);

            // This is the in-process broker at the address the Track configuration names.
            var source = InProcessStreamBroker.For(broker);
            source.StartSession(editor.StreamApiDataSource, "stream-1", "Run", "Session");
            // The recorder has a session once its key is no longer empty.
            Assert.True(SpinWait.SpinUntil(() => recorder.SessionKey != SessionKey.Empty, 10_000));
            // The key is kept here because stopping clears the recorder's key.
            var sessionKey = recorder.SessionKey;
            Assert.True(editor.StopRecordingCommand.CanExecute(null));
            editor.StopRecordingCommand.Execute(null);
            // Stopping is done when the recorder is idle and its key is cleared, so the wait
            // checks both.
            Assert.True(SpinWait.SpinUntil(() => recorder.IsIdle && recorder.SessionKey == SessionKey.Empty, 15_000));

            // Loading from the file chosen in the editor proves the recording went there; its one
            // lap is Out Lap.
            using var loaded = SessionManager.CreateSessionManager().Load(sessionKey, $"DbEngine=SQLite;Data Source={database};Pooling=False");
            Assert.Equal(new[] { "Out Lap" }, loaded.Session.LapCollection.Select(x => x.Name));
        }

        /// <summary>
        /// Removing a recorder from the session browser's recorder list takes it from the recorders service and its mapping
        /// from the set that the workbook saves. The list's item (046) asks through a dialog provider whose interface names WPF
        /// types, so the test sends what the item sends once the user agreed: RemoveRecorder, then RemoveRecorderFromWorkbook.
        /// </summary>
        [Fact]
        public void ARecorderRemovedFromTheListLeavesTheRecordersServiceAndTheWorkbooksSet()
        {
            using var container = BuildContainer(Path.Combine(Directory.CreateTempSubdirectory("recs-").FullName, "user.config"));
            var recordersService = container.Resolve<IRecordersService>();
            var signalBus = container.Resolve<ISignalBus>();
            var logger = new Logger(nameof(RecordersServiceTests));
            recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
            var typeController = recordersService.RecorderTypeControllers.Single();
            var recorder = recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);
            typeController.Add(recorder);
            var sessionService = new SessionService(signalBus, logger, null);
            var set = sessionService.AddCompositeSessionContainer();
            // The mapping ties the set to the recorder by its instance identifier, the same one
            // the second signal carries.
            var mapping = new RecorderMappingModel { RecorderId = recorder.InstanceIdentifier };
            set.CompositeSessionContainerModel.RecorderMappings.Add(mapping);
            // The workbook service is made only for its subscription to
            // RemoveRecorderFromWorkbook, so no reference to it is kept.
            _ = new WorkbookService(signalBus, sessionService, null, null, null, null, new Lazy<IRecordersService>(() => recordersService), null, logger);

            // The signals go in the item's order: first out of the recorders service, then out of
            // the workbook's set.
            signalBus.Send(new RemoveRecorder(recorder));
            signalBus.Send(new RemoveRecorderFromWorkbook(recorder.InstanceIdentifier));

            Assert.Empty(recordersService.RecorderTypeControllers.Single().Recorders);
            Assert.Empty(set.CompositeSessionContainerModel.RecorderMappings);
        }

        /// <summary>
        /// A listening TCP listener recorder removed from the list (the two signals 046's item sends) stops at once: its port
        /// no longer accepts a source.
        /// </summary>
        [Fact]
        public void ARemovedListeningRecorderIsDisposedAtOnceAndStopsListening()
        {
            using var container = BuildContainer(Path.Combine(Directory.CreateTempSubdirectory("recs-").FullName, "user.config"));
            var recordersService = container.Resolve<IRecordersService>();
            var signalBus = container.Resolve<ISignalBus>();
            recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
            var recorder = (TCPListenerRecorder)recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);
            var port = P056.TcpListenerRecordingTests.FreePort();
            // Auto-record makes the idle recorder listen on the port.
            recorder.SetSettings(new Dictionary<string, string> { ["IPAddress"] = "127.0.0.1", ["Port"] = port.ToString(), ["AutoRecordEnabled"] = "true" });
            recordersService.RecorderTypeControllers.Single().Add(recorder);
            Assert.Equal(RecorderState.Idle, recorder.RecorderState);

            // The clock bounds the removal, so a removal that waits on the listener fails the
            // test.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            signalBus.Send(new RemoveRecorder(recorder));
            signalBus.Send(new RemoveRecorderFromWorkbook(recorder.InstanceIdentifier));

            Assert.True(recorder.IsDisposed && clock.Elapsed < TimeSpan.FromSeconds(10));
            using var source = new System.Net.Sockets.TcpClient();
            // Nothing listens on the port any more, so connecting throws.
            Assert.ThrowsAny<System.Net.Sockets.SocketException>(() => source.Connect(System.Net.IPAddress.Loopback, port));
        }

        /// <summary>
        /// The recorders service and the recorder editor service over the settings file given, with what the recorders of
        /// 056 and their editors take from the container (and what the caller registers).
        /// </summary>
        internal static IContainer BuildContainer(string configurationFile, Action<ContainerBuilder> register = null)
        {
            var builder = new ContainerBuilder();
            // The caller's types are registered first. Autofac lets the last registration of a
            // service win, so the module's registrations and those below take precedence.
            register?.Invoke(builder);
            builder.RegisterModule(new ClientPlatformModule());
            builder.RegisterType<SignalBus>().As<ISignalBus>().SingleInstance();
            builder.Register(c => new Logger("RecordersServiceTests")).As<ILogger>();
            // There is one configuration service over the given file, so a second container over
            // the same file reads what the first saved.
            builder.Register(c => new ConfigurationService(configurationFile)).As<IConfigurationService>().SingleInstance();
            builder.RegisterType<RecorderEditorService>().As<IRecorderEditorService>().SingleInstance();
            builder.RegisterType<SqlRaceConfigurationViewModel>().As<ISqlRaceConfigurationViewModel>();
            builder.RegisterInstance(new TcpListenerRecordingTests.Schedulers()).As<ISchedulerProvider>();
            builder.RegisterInstance(FunctionEditorControllerTests.Fake<IDispatcherSchedulerProvider>.Create(("TaskPool", TaskPoolScheduler.Default)));
            builder.RegisterType<RecorderConfigurationService>().As<IRecorderConfigurationService>().SingleInstance();
            builder.RegisterType<RecorderBaseDependencies>().As<IRecorderBaseDependencies>();
            builder.RegisterType<SystemEnvironmentInfoProvider>().As<ISystemEnvironmentInfoProvider>();
            return builder.Build();
        }
    }
}
