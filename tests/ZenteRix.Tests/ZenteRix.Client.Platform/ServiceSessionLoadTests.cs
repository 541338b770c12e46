using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Xunit;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Tests.P024;

namespace ZenteRix.Tests.ClientPlatform
{
    /// <summary>
    /// A session listed by a data service on 127.0.0.1 is loaded as the session browser loads it (browser controller,
    /// session service, mounted through 024) into a set, and a parameter's values are read back through the composite
    /// session's parameter data access.
    /// </summary>
    public class ServiceSessionLoadTests
    {
        private const long Start = 1_000_000_000L;

        [Fact]
        public void ServiceSessionIsLoadedIntoASetAndItsParameterIsReadBack()
        {
            var listener = RTAMountTests.ServeSession(Guid.NewGuid().ToString(), out var serving);
            try
            {
                using var container = SessionLoadingTests.BuildContainer();
                var dataSource = new ServiceDataSource(Guid.NewGuid(), "Track", new ServiceConnection(new ServiceConnectionConfig(new Uri(listener.Prefixes.Single()), null)));
                var summary = (IServiceSessionSummary)dataSource.GetRootSessionSummaries(null, CancellationToken.None, null).Result.Single();
                var sessionService = container.Resolve<ISessionService>();
                var set = sessionService.AddCompositeSessionContainer();
                var loaded = new ManualResetEventSlim();
                sessionService.CompositeSessionLoaded += (s, e) => loaded.Set();

                container.Resolve<ISessionBrowserController>().LoadServiceSession(set.InstanceIdentifier, CompositeSessionIdentifier.Empty, Guid.Empty,
                    new List<string>(), summary, Enumerable.Empty<string>(), SessionLoadStrategy.Add, null);

                Assert.True(loaded.Wait(TimeSpan.FromSeconds(60)));
                var compositeSession = set.PrimaryCompositeSession;
                Assert.Equal(("Run 1", summary.Key), (compositeSession.Identifier, compositeSession.SessionControllers.Single().Key));
                var pda = container.Resolve<IPdaService>().GetCompositePda(compositeSession.Key, "vCar:Chassis");
                pda.GoTo(Start);
                var values = pda.GetNextSamples(10);
                Assert.Equal(Enumerable.Range(0, 10).Select(i => i * 10.0), values.Data.Take(values.SampleCount));
            }
            finally
            {
                listener.Stop();
                serving.Wait();
            }
        }
    }
}
