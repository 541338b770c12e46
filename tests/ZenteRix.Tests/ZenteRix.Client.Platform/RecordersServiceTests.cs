using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using Autofac;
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
using ZenteRix.Plugins.TCPListenerRecorder.Recorder;
using ZenteRix.Tests.P027;
using ZenteRix.Tests.P056;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// The recorders service makes the user's recorders: a new recorder carries the identifier of its type, by which
    /// its editor is found, and the recorders kept on this machine are saved at shutdown and made again at start.
    /// </summary>
    public class RecordersServiceTests
    {
        [Fact]
        public void ARecorderMadeByTheServiceCarriesItsTypeAndGetsItsEditor()
        {
            using var container = BuildContainer(Path.Combine(Directory.CreateTempSubdirectory("recs-").FullName, "user.config"));
            var recordersService = container.Resolve<IRecordersService>();
            var editors = container.Resolve<IRecorderEditorService>();
            recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
            editors.Register<object, TCPListenerRecorderViewModel>(TCPListenerRecorder.UniqueId, "TCP");

            var recorder = recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);

            Assert.Equal(TCPListenerRecorder.UniqueId.ToString(), recorder.RegistrationId);
            var editor = Assert.IsType<TCPListenerRecorderViewModel>(editors.CreateViewModel(recorder));
            Assert.Same(recorder, editor.Recorder);
        }

        [Fact]
        public void TheLocalRecordersAreSavedAtShutdownAndMadeAgainAtStart()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("recs-").FullName, "user.config");
            IRecorder saved;
            using (var container = BuildContainer(file))
            {
                var recordersService = container.Resolve<IRecordersService>();
                recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
                saved = recordersService.CreateRecorder(TCPListenerRecorder.UniqueId);
                saved.AddPersistenceLevel(recordersService.PersistenceLevel);
                ((RecorderBase)saved).SetSettings(new Dictionary<string, string>
                {
                    ["Name"] = "Car 1", ["DbEngine"] = "SQLite", ["DataSource"] = "/tmp/car1.ssndb", ["IPAddress"] = "127.0.0.1", ["Port"] = "7301",
                });
                recordersService.RecorderTypeControllers.Single().Add(saved);

                container.Resolve<ISignalBus>().Send(new SystemShutdown());
                container.Resolve<IConfigurationService>().SaveChanges();
            }

            using (var container = BuildContainer(file))
            {
                var recordersService = container.Resolve<IRecordersService>();
                recordersService.Register<TCPListenerRecorder>(TCPListenerRecorder.UniqueId, "TCP");
                container.Resolve<ISignalBus>().Send(new SystemInitialised());

                var restored = Assert.IsType<TCPListenerRecorder>(recordersService.RecorderTypeControllers.Single().Recorders.Single());
                Assert.Equal((saved.InstanceIdentifier, saved.RegistrationId, "Car 1", "/tmp/car1.ssndb", "127.0.0.1", 7301),
                    (restored.InstanceIdentifier, restored.RegistrationId, restored.Name, restored.DataSource, restored.IPAddress, restored.Port));
                Assert.True(restored.HasPersistenceLevel(PersistenceLevel.Local));
            }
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
            var mapping = new RecorderMappingModel { RecorderId = recorder.InstanceIdentifier };
            set.CompositeSessionContainerModel.RecorderMappings.Add(mapping);
            _ = new WorkbookService(signalBus, sessionService, null, null, null, null, new Lazy<IRecordersService>(() => recordersService), null, logger);

            signalBus.Send(new RemoveRecorder(recorder));
            signalBus.Send(new RemoveRecorderFromWorkbook(recorder.InstanceIdentifier));

            Assert.Empty(recordersService.RecorderTypeControllers.Single().Recorders);
            Assert.Empty(set.CompositeSessionContainerModel.RecorderMappings);
        }

        /// <summary>
        /// The recorders service and the recorder editor service over the settings file given, with what the recorders of
        /// 056 and their editors take from the container.
        /// </summary>
        internal static IContainer BuildContainer(string configurationFile)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ClientPlatformModule());
            builder.RegisterType<SignalBus>().As<ISignalBus>().SingleInstance();
            builder.Register(c => new Logger("RecordersServiceTests")).As<ILogger>();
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
