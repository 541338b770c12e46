using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Client.Presentation.Data.Parameters;

namespace ZenteRix.Tests.ClientPresentation
{
    /// <summary>
    /// A display's statistics controller reads the statistics of its registered parameter controllers of a loaded SQLite
    /// session (vCar: 0, 10, ... 90 every 10 ms from 1 s) over a range and tells each controller, then completes.
    /// </summary>
    public sealed class StatisticsControllerTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;

        [Fact]
        public void RegisteredControllersGetTheirStatisticsOverTheRangeThenTheRefreshCompletes()
        {
            using var container = ParameterSetProviderTests.BuildContainer();
            var set = ParameterSetProviderTests.LoadSessionFile(container, container.Resolve<ISessionService>().AddCompositeSessionContainer());
            var provider = container.Resolve<IParameterSetProvider>();
            var parameterSet = provider.AddParameterSet(set.Parameters.Single(p => p.Identifier == "vCar:Chassis"));
            using var statisticsController = new StatisticsControllerFactory().Create();
            var told = new TaskCompletionSource<ParameterStatisticDataRequestCompleteEventArgs>();
            var completed = new TaskCompletionSource<bool>();
            // TrySetResult, so a second raise does not throw inside the event.
            parameterSet.Primary.StatisticDataRequestComplete += (s, e) => told.TrySetResult(e);
            // Completes with whether the controller had already been told. This checks that the
            // controller is told before the refresh completes.
            statisticsController.StatisticsRequestCompleted += (s, e) => completed.TrySetResult(told.Task.IsCompleted);
            statisticsController.RegisterForStatistics(new List<IParameterController> { parameterSet.Primary }, StatisticLevel.Session);

            // Start + 2 intervals to Start + 5 intervals covers samples 20, 30, 40 and 50: the
            // minimum is 20, the maximum is 50 and the mean is 35.
            statisticsController.RefreshDataStatistics(set.PrimaryCompositeSession, new DataRange(Start + 2 * Interval, Start + 5 * Interval),
                provider.ParameterSetControllers, false);

            Assert.True(completed.Task.Wait(TimeSpan.FromSeconds(30)) && completed.Task.Result);
            var result = told.Task.Result;
            // Requested at session level, so the result is tied to no lap.
            Assert.Null(result.Lap);
            Assert.Equal(20.0, result.Statistics.Minimum);
            Assert.Equal(50.0, result.Statistics.Maximum);
            Assert.Equal(35.0, result.Statistics.Mean, 6);
        }
    }
}
