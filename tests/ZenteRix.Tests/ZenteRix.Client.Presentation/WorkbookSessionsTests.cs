using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.Workbooks;
using ZenteRix.Platform.Serialization;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class WorkbookSessionsTests
    {
        /// <summary>
        /// A workbook saved while a session file is loaded in a set holds that session; opened again (after the sessions are
        /// unloaded, as the host's workbook open does) through the host's background workbook processing, it announces the
        /// session as queued with its saved instance identifier and loads it into the same set under that identifier, with the
        /// set's recorder mappings and the composite session's identifier, enabled state and compare mode.
        /// </summary>
        [Fact]
        public void SavedWorkbookLoadsItsSetsSessionsAgainWhenOpened()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container);
            var savedCompositeSession = set.CompositeSessions.Single();
            var saved = savedCompositeSession.SessionControllers.Single();
            var mapping = new RecorderMappingModel { RecorderId = Guid.NewGuid(), CompositeSessionIdentifier = savedCompositeSession.InstanceIdentifier };
            set.CompositeSessionContainerModel.RecorderMappings.Add(mapping);
            set.SetEnabled(savedCompositeSession.Key, false);
            set.SetSessionCompareMode(savedCompositeSession.Key, SessionCompareMode.FastestLap, default, 0);
            var sessionService = container.Resolve<ISessionService>();
            var signalBus = container.Resolve<ISignalBus>();
            var service = new WorkbookService(signalBus, sessionService, new JsonFileSerializer(), null, null, new WorkbookServiceTests.ImmediateSchedulerProvider(), null,
                new ParameterSetProviderCacheService(), new Logger(nameof(WorkbookSessionsTests)));
            var workbook = service.CreateDefaultWorkbook();
            service.SetCurrentWorkbook(workbook);
            var file = Path.Combine(Directory.CreateTempSubdirectory("hostp-workbook").FullName, "sessions.sqlaravi");
            service.SaveWorkbookAs(workbook, file);

            sessionService.UnloadAllSessions();
            Assert.Empty(set.CompositeSessions);
            set.CompositeSessionContainerModel.RecorderMappings.Clear();
            Workbook opened = null;
            service.LoadAsync(file, w => opened = w);
            var queued = new List<Guid>();
            var done = new ManualResetEventSlim();
            signalBus.Subscribe<WorkbookSessionsQueuedForLoading>(s => queued.AddRange(s.InstanceIdentifiers));
            signalBus.Subscribe<WorkbookSessionsLoaded>(_ => done.Set());
            sessionService.ScheduleBackgroundWorkbookProcessing(opened, new List<string>());

            Assert.True(done.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(new[] { saved.InstanceIdentifier }, queued);
            var reloadedCompositeSession = set.CompositeSessions.Single();
            var reloaded = reloadedCompositeSession.SessionControllers.Single();
            Assert.Equal(saved.Key, reloaded.Key);
            Assert.Equal(saved.InstanceIdentifier, reloaded.SessionModel.InstanceIdentifier);

            // The set's recorder mapping, and the composite session's identifier it names, enabled state and compare mode come back.
            Assert.Equal(mapping.InstanceIdentifier, set.CompositeSessionContainerModel.RecorderMappings.Single().InstanceIdentifier);
            Assert.Equal(savedCompositeSession.InstanceIdentifier, reloadedCompositeSession.InstanceIdentifier);
            Assert.False(reloadedCompositeSession.Enabled);
            Assert.Equal(SessionCompareMode.FastestLap, reloadedCompositeSession.SessionCompareMode);
        }
    }
}
