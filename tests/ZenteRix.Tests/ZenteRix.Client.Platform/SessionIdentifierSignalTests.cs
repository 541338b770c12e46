using System.Collections.Generic;
using System.Linq;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Platform.Sessions;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// A loaded session renamed in SQL Race: the program sends SessionIdentifierChanged with its key and new name.
    /// </summary>
    public class SessionIdentifierSignalTests
    {
        [Fact]
        public void RenamingALoadedSessionSendsTheSignal()
        {
            using var container = SessionLoadingTests.BuildContainer();
            var set = SessionLoadingTests.LoadSessionFile(container);
            var sent = new List<SessionIdentifierChanged>();
            container.Resolve<ISignalBus>().Subscribe<SessionIdentifierChanged>(sent.Add);
            var session = (SessionController)set.PrimaryCompositeSession.SessionControllers.Single();

            session.Session.UpdateIdentifier("Run 8");

            var signal = Assert.Single(sent);
            Assert.Equal(("Run 8", session.Key), (signal.Identifer, signal.SessionKey));
            Assert.Equal("Run 8", set.PrimaryCompositeSession.Identifier);
        }
    }
}
