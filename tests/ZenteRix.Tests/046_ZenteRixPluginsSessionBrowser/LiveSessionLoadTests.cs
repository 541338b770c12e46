using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autofac;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;
using ZenteRix.Client.Platform.Sessions;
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
            var recorder = DispatchProxy.Create<IRecorder, LiveRecorder>();
            ((LiveRecorder)(object)recorder).DataSource = file;
            ((LiveRecorder)(object)recorder).SessionKey = SqlRaceConnections.FindSessions(SqlRaceConnections.ForFile(file)).Single().Key;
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

        /// <summary>
        /// A recorder of the test recording into a SQLite session file.
        /// </summary>
        public class LiveRecorder : DispatchProxy
        {
            private readonly Guid instanceIdentifier = Guid.NewGuid();

            public string DataSource { get; set; }

            public SessionKey SessionKey { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
            {
                "get_InstanceIdentifier" => instanceIdentifier,
                "get_Name" => "Live",
                "get_DbEngine" => "SQLite",
                "get_DataSource" => DataSource,
                "get_SessionKey" => SessionKey,
                _ => throw new NotSupportedException(targetMethod.Name),
            };
        }
    }
}
