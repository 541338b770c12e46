using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Signals;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// One session of a composite session is unloaded through the browser controller as the session browser removes
    /// it: the session service takes it out of its composite session, tells of the removal and sends the unload with
    /// the set's, composite session's and session's identifiers; the composite session stays with its other session.
    /// </summary>
    public class SessionUnloadTests
    {
        [Fact]
        public void SessionRemovedFromItsCompositeSessionIsAnnouncedWithItsIdentifiers()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var sessionService = container.Resolve<ISessionService>();
            var folder = Directory.CreateTempSubdirectory("hostc-").FullName;
            var associate = Path.Combine(folder, "associate.ssndb");
            SessionLoadingTests.WriteSession(associate);
            var set = sessionService.AddCompositeSessionContainer();
            var loaded = new ManualResetEventSlim();
            sessionService.CompositeSessionLoaded += (s, e) => loaded.Set();
            var dataSource = container.Resolve<ITransientDataSourceFactory>().CreateTransientFileDataSource();
            dataSource.FilePaths = new List<string> { Path.Combine(folder, "run.ssndb") };
            SessionLoadingTests.WriteSession(dataSource.FilePaths[0]);
            var summary = dataSource.GetSessionSummariesAsync(null, CancellationToken.None, null).Result.Single();
            var browser = container.Resolve<ISessionBrowserController>();
            browser.LoadFileSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty, new List<string>(), summary, summary.FileSessionPath,
                new[] { associate }, SessionLoadStrategy.Single, null);
            Assert.True(loaded.Wait(TimeSpan.FromSeconds(60)));
            var compositeSession = set.CompositeSessions.Single();
            var removing = compositeSession.SessionControllers[1];
            ISessionUnloadRequest removedBy = null;
            sessionService.SessionRemoved += (s, e) => removedBy = e.Identifier;
            var unloaded = new ManualResetEventSlim();
            SessionUnloadedData data = null;
            using var subscription = container.Resolve<ISignalBus>().Subscribe<SessionUnloaded>(signal =>
            {
                data = signal.Data;
                unloaded.Set();
            });

            browser.RemoveSession(set.InstanceIdentifier, compositeSession.InstanceIdentifier, removing.InstanceIdentifier);

            Assert.True(unloaded.Wait(TimeSpan.FromSeconds(60)));
            Assert.Same(compositeSession, set.CompositeSessions.Single());
            Assert.Equal(new[] { summary.Key }, compositeSession.SessionControllers.Select(s => s.Key));
            Assert.Equal((SessionIdentifier)removing.InstanceIdentifier, removedBy.SessionInstanceIdentifier);
            Assert.Equal((set.InstanceIdentifier, compositeSession.InstanceIdentifier, (SessionIdentifier)removing.InstanceIdentifier),
                (data.CompositeSessionContainerInstanceIdentifier, data.CompositeSessionInstanceIdentifier, data.SessionInstanceIdentifier));
        }
    }
}
