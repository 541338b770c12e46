using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using Fake = ZenteRix.Tests.P002.ParameterViewModelTests.Fake;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// A legend row made in reference cursor mode takes its set's choice of the column that shows the reference
    /// statistics: with none chosen, the session column shows the session's own.
    /// </summary>
    public class LegendReferenceCursorRowTests
    {
        [Fact]
        public void ANewRowShowsTheSessionStatisticsWhenNoColumnShowsTheReference()
        {
            // Each fake answers only Maximum, because SMax is the only column checked.
            IStatistics Maximum(double maximum) => Fake.Create<IStatistics>((name, args) => name == "get_Maximum" ? maximum : null);
            // The session and reference maxima differ (5 against 9), so the shown value tells
            // which level the row took.
            var statistics = new Dictionary<StatisticLevel, IStatistics> { { StatisticLevel.Session, Maximum(5) }, { StatisticLevel.Reference, Maximum(9) } };
            var parameter = Fake.Create<IParameterController>((name, args) => name switch
            {
                "get_Statistics" => statistics,
                "FormatValue" => ((double)args[0]).ToString(CultureInfo.InvariantCulture),
                _ => null
            });
            var set = Fake.Create<IParameterSetController>((name, args) => name == "get_ParameterControllers" ? new[] { parameter } : null);

            // With StatisticLevel.None, no column is chosen for the reference. The immediate
            // scheduler runs dispatcher work inline, so the row is filled before the assertion.
            using var viewModel = new ParameterSetViewModel(
                Fake.Create<IDispatcherSchedulerProvider>((name, args) => name == "get_Dispatcher" ? ImmediateScheduler.Instance : null),
                Fake.Create<IParameterSetProvider>((name, args) => null), Fake.Create<IStatisticsSettings>((name, args) => null),
                Fake.Create<IDisplayCache>((name, args) => null), new PropertyChangedEventArgs[0], set, false, CursorMode.None, StatisticLevel.None, true);

            Assert.Equal("5", viewModel.Parameters.Single().SMax.Value);
        }
    }
}
