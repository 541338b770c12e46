using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Presentation.Data.Parameters;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Services;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Tests.ClientPresentation;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// The waveform display's statistics: a legend option registered with the statistics manager has the program's
    /// statistics controller read, over the displayed timebase of a loaded SQLite session (vCar: 0, 10, ... 90 every
    /// 10 ms from 1 s), the minimum, maximum and mean that the legend row shows.
    /// </summary>
    public sealed class StatisticsTests
    {
        private const long Start = 1_000_000_000L;
        private const long Interval = 10_000_000L;
        private const string Owner = "ShowStatistics";

        [Fact]
        public void TheLegendRowShowsTheMinMaxAndMeanOverTheDisplayedRangeUntilItsLastOwnerLeaves()
        {
            using var container = ParameterSetProviderTests.BuildContainer();
            var set = ParameterSetProviderTests.LoadSessionFile(container, container.Resolve<ISessionService>().AddCompositeSessionContainer());
            var provider = container.Resolve<IParameterSetProvider>();
            var parameter = provider.AddParameterSet(set.Parameters.Single(p => p.Identifier == "vCar:Chassis")).Primary;
            using var statisticsController = new StatisticsControllerFactory().Create();
            var manager = new StatisticsManager(statisticsController, provider, container.Resolve<ILogger>());
            // These are the only change notifications the row raises for the display-level
            // columns.
            var columns = new[] { "DMin", "DMax", "DMean" }.Select(c => new PropertyChangedEventArgs(c)).ToList();
            var row = new ParameterViewModel(new Settings(), null, columns, false, false, CursorMode.None, parameter);
            var shown = new TaskCompletionSource<bool>();
            // The statistics arrive asynchronously, so the test waits for DMean to become
            // non-empty. The handler is attached before Register so the first update is not
            // missed.
            row.PropertyChanged += (s, e) => { if (e.PropertyName == "DMean" && row.DMean != string.Empty) shown.TrySetResult(true); };
            // From 1.02 s to 1.05 s the samples are 20, 30, 40 and 50, giving a minimum of 20 at
            // 1.02 s, a maximum of 50 at 1.05 s and a mean of 35.
            set.PrimaryCompositeSession.SetTimebase(Start + 2 * Interval, Start + 5 * Interval, false);

            manager.Register(set, null, new[] { parameter }, Owner, StatisticLevel.Display, StatisticOption.Min | StatisticOption.Max | StatisticOption.Mean);

            Assert.True(shown.Task.Wait(TimeSpan.FromSeconds(30)));
            // Expected values go through FormatValue so the test does not depend on the
            // parameter's display format.
            Assert.Equal(parameter.FormatValue(20.0), row.DMin.Value);
            Assert.Equal(Start + 2 * Interval, row.DMin.Time);
            Assert.Equal(parameter.FormatValue(50.0), row.DMax.Value);
            Assert.Equal(Start + 5 * Interval, row.DMax.Time);
            Assert.Equal(parameter.FormatValue(35.0), row.DMean);
            // Registering also adds WaveformSync to the options stored on the parameter.
            Assert.Equal(StatisticOption.WaveformSync | StatisticOption.Min | StatisticOption.Max | StatisticOption.Mean,
                parameter.GetValue<StatisticOption>("StatisticsToDisplay"));

            // Taking the options off again leaves the level with no owner: the controller no longer reads it, so a new
            // range changes nothing.
            manager.Unregister(set, null, new[] { parameter }, Owner, StatisticLevel.Display, StatisticOption.Min | StatisticOption.Max | StatisticOption.Mean);
            Assert.False(manager.IsStatisticLevelActive(StatisticLevel.Display));
            var completed = new TaskCompletionSource<bool>();
            // Attached before the refresh so that a completion raised during the call is not
            // missed.
            statisticsController.StatisticsRequestCompleted += (s, e) => completed.TrySetResult(true);
            // Over 1.00 s to 1.09 s the mean would be 45, so a DMean still at 35 shows the display
            // level was not read again.
            set.PrimaryCompositeSession.SetTimebase(Start, Start + 9 * Interval, false);
            // forceRecalc makes the controller run and raise completion even though nothing reads
            // the level.
            statisticsController.RefreshDataStatistics(set.PrimaryCompositeSession, null, provider.ParameterSetControllers, forceRecalc: true);
            Assert.True(completed.Task.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(parameter.FormatValue(35.0), row.DMean);
        }

        /// <summary>
        /// Statistics are shown, no level option is selected and there is no session container.
        /// </summary>
        private sealed class Settings : IStatisticsSettings
        {
            public ICompositeSessionContainerController CompositeSessionContainerController => null;

            public bool ShowStatistics => true;

            public bool GetStatisticStateForLevel(StatisticLevel statisticLevel, StatisticOption statistic) => false;

            public IDictionary<StatisticLevel, StatisticOption> GetCurrentStatisticLevelOptionSelections() =>
                new Dictionary<StatisticLevel, StatisticOption>();
        }
    }
}
