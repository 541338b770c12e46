using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// The waveform's statistics grid (a row a level, a column an option, each under its plain name; the first row, Point,
    /// sums up every level): the choices of each level survive its text form in the property grid and are copied from an
    /// edited grid, the summary row following the others.
    /// </summary>
    public sealed class StatisticsGridTests
    {
        private static bool? IsChecked(StatisticsViewModel grid, StatisticLevel level, StatisticOption option)
        {
            return grid.Statistics.Single(s => s.StatisticLevel == level).Values.Single(v => v.StatisticOption == option).IsChecked;
        }

        [Fact]
        public void EachLevelsChoicesSurviveTheTextFormAndAreCopiedFromAnEditedGrid()
        {
            var edited = new StatisticsViewModel(new Dictionary<StatisticLevel, StatisticOption>
            {
                [StatisticLevel.Display] = StatisticOption.Min | StatisticOption.Max,
                [StatisticLevel.Lap] = StatisticOption.Mean
            });
            Assert.Equal(new[] { StatisticLevel.Point, StatisticLevel.Lap, StatisticLevel.Display, StatisticLevel.Session, StatisticLevel.ReferenceCursor },
                edited.Statistics.Select(s => s.StatisticLevel));
            Assert.Equal(new[] { "All", "Lap", "Display", "Session", "Reference cursor" }, edited.Statistics.Select(s => s.Name));
            Assert.Equal(new[] { "Min", "Max", "Mean", "Delta", "Standard deviation" }, edited.Statistics.First().Values.Select(v => v.Name));
            Assert.Null(IsChecked(edited, StatisticLevel.Point, StatisticOption.Min));

            var text = edited.ToString();
            Assert.DoesNotContain(nameof(StatisticLevel.Point), text);
            var parsed = (StatisticsViewModel)new StatisticsViewModelTypeConverter().ConvertFrom(text);
            Assert.True(IsChecked(parsed, StatisticLevel.Display, StatisticOption.Min));
            Assert.True(IsChecked(parsed, StatisticLevel.Display, StatisticOption.Max));
            Assert.True(IsChecked(parsed, StatisticLevel.Lap, StatisticOption.Mean));
            Assert.False(IsChecked(parsed, StatisticLevel.Session, StatisticOption.Min));

            var shown = new StatisticsViewModel(new SignalBus(), Guid.NewGuid(), false);
            shown.UpdateStatistics(edited);
            Assert.True(IsChecked(shown, StatisticLevel.Display, StatisticOption.Max));
            Assert.True(IsChecked(shown, StatisticLevel.Lap, StatisticOption.Mean));
            Assert.False(IsChecked(shown, StatisticLevel.Display, StatisticOption.Mean));
            Assert.Null(IsChecked(shown, StatisticLevel.Point, StatisticOption.Max));
        }
    }
}
