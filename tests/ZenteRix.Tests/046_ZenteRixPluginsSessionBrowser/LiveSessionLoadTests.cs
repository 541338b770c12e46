using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Recorders;
using ZenteRix.Api.Recorders;
using ZenteRix.Client.Platform.Sessions;
using RecorderItemViewModel = ZenteRix.Plugins.SessionBrowser.ViewModels.RecorderItemViewModel;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.P046
{
    /// <summary>
    /// A recording recorder dropped onto a set: the program's live session load manager loads the session the recorder
    /// records (its key at its connection) into the set its mapping is held for, as the set's primary when the mapping
    /// promotes it, and notes on the mapping that it monitors the recorder's line.
    /// </summary>
    public class LiveSessionLoadTests
    {
        [Fact]
        public void RecordersSessionIsLoadedIntoTheSetOfItsMapping()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var file = Path.Combine(Directory.CreateTempSubdirectory("p046-").FullName, "live.ssndb");
            SessionLoadingTests.WriteSession(file);
            // Only the four getters set below give answers; every other member gives its default.
            var recorder = DispatchProxy.Create<IRecorder, DataSourceServiceTests.Recorder>();
            var returns = ((DataSourceServiceTests.Recorder)(object)recorder).Returns;
            returns["get_InstanceIdentifier"] = Guid.NewGuid();
            returns["get_DbEngine"] = "SQLite";
            returns["get_DataSource"] = file;
            // Single requires the written file to hold exactly one session.
            returns["get_SessionKey"] = SqlRaceConnections.FindSessions(SqlRaceConnections.ForFile(file)).Single().Key;
            var sessionService = container.Resolve<ISessionService>();
            var set = sessionService.AddCompositeSessionContainer();
            var mapping = new RecorderMappingModel { RecorderId = recorder.InstanceIdentifier, PromoteToPrimary = true };
            container.Resolve<IRecordersMappingManager>().AddMapping(set.InstanceIdentifier, mapping);
            var loaded = new ManualResetEventSlim();
            sessionService.CompositeSessionLoaded += (s, e) => loaded.Set();

            container.Resolve<ILiveSessionLoadManager>().LoadLiveSession(mapping, recorder, true);

            Assert.True(loaded.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(recorder.SessionKey, set.PrimaryCompositeSession.SessionControllers.Single().Key);
            Assert.Equal(SessionLoadSource.Line, mapping.LoadedFrom);
        }

        [Fact]
        public void RecorderListedWithoutAnEditorTakesItsUpdates()
        {
            var recorder = DispatchProxy.Create<IRecorder, DataSourceServiceTests.Recorder>();
            ((DataSourceServiceTests.Recorder)(object)recorder).Returns["get_InstanceIdentifier"] = Guid.NewGuid();
            var signalBus = new SignalBus();
            // Only the editor service, logger, recorder and signal bus are given; the other
            // collaborators are null.
            using var item = new RecorderItemViewModel(DispatchProxy.Create<IRecorderEditorService, DataSourceServiceTests.Recorder>(), null, null, recorder,
                null, null, null, DispatchProxy.Create<ILogger, DataSourceServiceTests.Recorder>(), signalBus);
            var changed = new List<string>();
            item.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // A "AutoRecord" update must raise exactly one change, for AutoRecordEnabled. The
            // value is false because the proxy's getter returns default.
            signalBus.Send(new RecorderUpdated(recorder, "AutoRecord"));

            Assert.Equal(new[] { nameof(item.AutoRecordEnabled) }, changed);
            Assert.False(item.AutoRecordEnabled);
        }
    }
}
