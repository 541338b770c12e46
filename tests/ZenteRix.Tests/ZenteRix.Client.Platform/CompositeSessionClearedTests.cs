using System;
using System.Collections.Generic;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// A whole composite session is unloaded through the browser controller as the session browser removes a line: the
    /// session service sends <see cref="CompositeSessionCleared"/> for it before it tells that the composite session is
    /// unloaded, so the browser empties the line while it still holds it.
    /// </summary>
    public class CompositeSessionClearedTests
    {
        [Fact]
        public void UnloadedCompositeSessionIsClearedBeforeItIsUnloaded()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container);
            var compositeSession = set.PrimaryCompositeSession;
            var sessionService = container.Resolve<ISessionService>();
            var told = new List<string>();
            CompositeSessionCleared cleared = null;
            using var subscription = container.Resolve<ISignalBus>().Subscribe<CompositeSessionCleared>(signal =>
            {
                cleared = signal;
                told.Add("cleared");
            });
            var unloaded = new ManualResetEventSlim();
            sessionService.CompositeSessionUnloaded += (s, e) =>
            {
                told.Add("unloaded");
                unloaded.Set();
            };

            container.Resolve<ISessionBrowserController>().Remove(set.InstanceIdentifier, set.Key, compositeSession.InstanceIdentifier, compositeSession.Key);

            Assert.True(unloaded.Wait(TimeSpan.FromSeconds(60)));
            Assert.Equal(new[] { "cleared", "unloaded" }, told);
            Assert.Equal((set.InstanceIdentifier, compositeSession.InstanceIdentifier),
                (cleared.CompositeSessionContainerIdentifier, cleared.CompositeSessionIdentifier));
            Assert.Empty(set.CompositeSessions);
        }
    }
}
