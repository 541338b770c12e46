/*
 * Decides whether a legend statistic column is visible from a name such as "LMean": the first
 * letter gives the level (R, L, D or S) and the remainder gives the option. Convert takes the
 * display view model as value and the name as parameter; GetVisibility is also called directly
 * with each column name. The checks run in order, and the first that fails collapses the column:
 * statistics shown, reference level only with an active reference cursor, the level used by the
 * reference cursor hidden, and finally the per-level option flag.
 */
using System;
using System.Linq;
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Models;

#pragma warning disable

namespace ZenteRix.Plugins.WaveformDisplay.Views.Converters
{
    using ZenteRix.Api.Data;
    using ZenteRix.Plugins.Controls;
    using ZenteRix.Plugins.WaveformDisplay.Interfaces;
    using System.Globalization;

    internal class StatisticToVisibilityConverter : ZenteRix.OneWayValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var t = value as IWaveformDisplayViewModel;
            // A value that is not a display view model, or one with statistics turned off,
            // collapses the column.
            if (t == null || !t.ShowStatistics)
                return Visibility.Collapsed;

            return GetVisibility(parameter as string, t);
        }

        public static Visibility GetVisibility(string statisticName, IWaveformDisplayViewModel waveformDisplayViewModel)
        {
            if (!waveformDisplayViewModel.ShowStatistics)
                return Visibility.Collapsed;

            var sl = GetStatisticLevel(statisticName);
            // Reference columns ("RMin" and so on) appear only while a reference cursor is active.
            if (sl == StatisticLevel.Reference && !waveformDisplayViewModel.IsReferenceCursorActive)
                return Visibility.Collapsed;

            if (waveformDisplayViewModel.IsReferenceCursorActive)
            {
                var rcsl = waveformDisplayViewModel.ReferenceCursorUses;
                // While the reference cursor uses a level, that level's own columns are hidden:
                // with Lap in use, "LMin" collapses while "RMin" can still show.
                if (rcsl == ReferenceCursorStatisticLevel.Display && sl == StatisticLevel.Display ||
                    rcsl == ReferenceCursorStatisticLevel.Lap && sl == StatisticLevel.Lap ||
                    rcsl == ReferenceCursorStatisticLevel.Session && sl == StatisticLevel.Session)
                    return Visibility.Collapsed;
            }

            var so = GetStatisticOption(statisticName);
            // The final check is the flag for this level and option pair.
            if (!waveformDisplayViewModel.GetStatisticStateForLevel(sl, so))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public static StatisticLevel GetStatisticLevel(string statisticName)
        {
            // Lowercasing makes "RMin" and "rMin" the same level. An empty name makes First throw.
            var firstCharacter = statisticName.ToLower().First();
            switch (firstCharacter)
            {
                case 'r':
                    return StatisticLevel.Reference;
                case 'l':
                    return StatisticLevel.Lap;
                case 'd':
                    return StatisticLevel.Display;
                case 's':
                    return StatisticLevel.Session;
                default:
                    throw new ArgumentException($"Unhandled statistic level '{firstCharacter}'");
            }
        }

        public static StatisticOption GetStatisticOption(string statisticName)
        {
            // The match on the remainder is case-sensitive: "DStdDev" gives StandardDeviation, but
            // "dstddev" throws.
            var remainder = statisticName.Substring(1);
            switch (remainder)
            {
                case "Min":
                    return StatisticOption.Min;
                case "Max":
                    return StatisticOption.Max;
                case "Mean":
                    return StatisticOption.Mean;
                case "Delta":
                    return StatisticOption.Delta;
                case "StdDev":
                    return StatisticOption.StandardDeviation;
                default:
                    throw new ArgumentException("Unhandled statistic option '" + statisticName + "'");
            }
        }
    }
}
