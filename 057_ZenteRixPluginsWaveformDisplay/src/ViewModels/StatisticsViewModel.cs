/*
 * Builds a grid of statistic check boxes: one row per StatisticLevel, each row with one box per
 * StatisticOption, both taken by reflection from enum fields that carry a DisplayAttribute and
 * sorted by its Order. The first row acts as a summary whose boxes show true, false or null
 * (mixed) for the matching box across the other rows. A box change raises IsChecked, which its row
 * turns into an OptionChanged notification; StatisticsViewModel then syncs the summary or the
 * other rows and sends a StatisticsChanged signal on the bus. SetStatistics and UpdateStatistics
 * apply option flag sets in bulk and then recompute the summary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    [TypeConverter(typeof(StatisticsViewModelTypeConverter))]
    public class StatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// Used only by StatisticPropertyChanged, together with waveformIdentifier, to send the
        /// change signal; the dictionary constructor leaves both unset.
        /// </summary>
        private readonly ISignalBus signalBus;
        private readonly Guid waveformIdentifier;

        /// <summary>
        /// Rows in level display order; index 0 is the summary row that SetAllValueOptions and
        /// StatisticPropertyChanged treat apart from the rest.
        /// </summary>
        private readonly List<StatisticViewModel> statistics = new List<StatisticViewModel>();

        private StatisticViewModel selectedStatistic;
        private bool showStatistics;

        public StatisticsViewModel(ISignalBus signalBus, Guid waveformIdentifier, bool isReferenceCursorOptionShared)
            : this(isReferenceCursorOptionShared)
        {
            this.signalBus = signalBus;
            this.waveformIdentifier = waveformIdentifier;
        }

        protected StatisticsViewModel(bool isReferenceCursorOptionShared)
        {
            // Only public static enum fields with a DisplayAttribute become rows, so an enum
            // member without one never appears in the grid.
            foreach (StatisticViewModel statistic in typeof(StatisticLevel)
                         .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                             .Where(field => field.IsDefined(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false))
                             .OrderBy(p => p.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), true).OfType<System.ComponentModel.DataAnnotations.DisplayAttribute>().Select(a => a.Order).FirstOrDefault())
                             .Select(field => (StatisticLevel)field.GetValue(null))
                             .ToList()
                             .Select(level => new StatisticViewModel(level)))
            {
                // With a shared reference cursor option the ReferenceCursor level gets no row, so
                // SetStatistics skips it and it never shows up in ToString or the summary.
                if (!(statistic.StatisticLevel == StatisticLevel.ReferenceCursor && isReferenceCursorOptionShared))
                {
                    statistic.SubscribeToPropertyChanged(StatisticPropertyChanged, nameof(StatisticViewModel.OptionChanged));
                    this.statistics.Add(statistic);
                }
            }

            // Starts with the summary row selected; First throws if no level has a
            // DisplayAttribute.
            this.SelectedStatistic = this.Statistics.First();
        }

        /// <summary>
        /// Checks are applied with notifications suppressed, so no handler runs and nothing is sent
        /// on the bus while building.
        /// </summary>
        public StatisticsViewModel(IDictionary<StatisticLevel, StatisticOption> statisticsEnabled)
            : this(false)
        {
            this.SetStatistics(statisticsEnabled, true, true);
        }

        public StatisticViewModel SelectedStatistic
        {
            get { return this.selectedStatistic; }
            set { this.SetProperty(ref this.selectedStatistic, value, nameof(this.SelectedStatistic)); }
        }

        public bool ShowStatistics
        {
            get { return this.showStatistics; }
            set { this.SetProperty(ref this.showStatistics, value, nameof(this.ShowStatistics)); }
        }

        public IEnumerable<StatisticViewModel> Statistics
        {
            get { return this.statistics; }
        }

        public void SetStatistics(IDictionary<StatisticLevel, StatisticOption> statisticsEnabled, bool isChecked, bool suppressNotification = false)
        {
            //lock selectedStatistic of being updated by calling statistic.SetStatisticOption
            var previouslySelectedStatistic = this.SelectedStatistic;
            // While SelectedStatistic is null, StatisticPropertyChanged takes its else branch, so
            // each changed box only recomputes its summary box instead of copying the summary onto
            // every row.
            this.SelectedStatistic = null;
            foreach (var statisticsLevel in statisticsEnabled.Keys)
            {
                // Levels without a row, such as an excluded ReferenceCursor, give null and are
                // skipped.
                var statistic = this.statistics.FirstOrDefault(s => s.StatisticLevel == statisticsLevel);
                statistic?.SetStatisticOption(statisticsEnabled[statisticsLevel], suppressNotification, isChecked);
            }

            this.SelectedStatistic = previouslySelectedStatistic;
            // All five summary boxes are recomputed because suppressed changes raise no events
            // that would otherwise update them.
            this.SetAllValueOptions(StatisticOption.Minimum);
            this.SetAllValueOptions(StatisticOption.Maximum);
            this.SetAllValueOptions(StatisticOption.PerCycleAnalysisFunctionValue);
            this.SetAllValueOptions(StatisticOption.Mean);
            this.SetAllValueOptions(StatisticOption.Count);
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // The summary row (Point: every level) is left out of the text form. Levels with nothing
            // checked are omitted, so an empty string means "no statistics shown". Example:
            // "Lap:Min,Max;Display:Mean".
            foreach (var s in this.statistics.Where(s => s.StatisticLevel != StatisticLevel.Point))
            {
                // A null (mixed) box counts as unchecked here.
                var optionStrings = s.Values.Where(v => v.IsChecked ?? false).Select(v => v.StatisticOption.ToString()).ToArray();
                if (optionStrings.Any())
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(';');
                    }

                    sb.Append(s.StatisticLevel.ToString());
                    sb.Append(':');
                    sb.Append(string.Join(",", optionStrings));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only differences between copy and this instance are applied, so unchanged values raise
        /// no notifications. Options per level are OR-ed into one flag set. Everything to enable is
        /// applied before everything to disable. The summary row is not copied: it follows the other rows.
        /// </summary>
        public void UpdateStatistics(StatisticsViewModel copy)
        {
            Dictionary<StatisticLevel, StatisticOption> statisticsEnabled = new Dictionary<StatisticLevel, StatisticOption>();
            Dictionary<StatisticLevel, StatisticOption> statisticsUnenabled = new Dictionary<StatisticLevel, StatisticOption>();
            foreach (StatisticViewModel statistic in copy.statistics.Where(s => s.StatisticLevel != StatisticLevel.Point))
            {
                var parent = this.statistics.FirstOrDefault(s => s.StatisticLevel == statistic.StatisticLevel);
                foreach (var value in statistic.Values)
                {
                    var parentValue = parent?.Values.FirstOrDefault(v => v.StatisticOption == value.StatisticOption);
                    // Null on either side, a missing row or a missing box all count as unchecked,
                    // so only real differences are queued.
                    if (value.IsChecked.GetValueOrDefault() != (parentValue?.IsChecked).GetValueOrDefault())
                    {
                        Dictionary<StatisticLevel, StatisticOption> dictionary = value.IsChecked.GetValueOrDefault() ? statisticsEnabled : statisticsUnenabled;
                        StatisticOption newValue = value.StatisticOption;
                        if (dictionary.TryGetValue(statistic.StatisticLevel, out var currentOptions))
                        {
                            // Example: Lap Min and then Lap Max newly checked give Lap mapped to
                            // Min|Max in statisticsEnabled.
                            newValue = newValue | currentOptions;
                        }

                        dictionary[statistic.StatisticLevel] = newValue;
                    }
                }
            }

            // Applied with notifications on, so each changed box goes through
            // StatisticPropertyChanged and sends its own signal.
            this.SetStatistics(statisticsEnabled, true);
            this.SetStatistics(statisticsUnenabled, false);
        }

        private void SetAllValueOptions(StatisticOption option)
        {
            // Skip(1) leaves out the summary row so it reflects only the other rows.
            var values = this.Statistics.ToList().Skip(1).SelectMany(s => s.Values).Where(v => v.StatisticOption == option).ToList();
            var unchecked_ = values.All(v => !v.IsChecked.Value);
            var checked_ = values.All(v => v.IsChecked.Value);

            var value = this.statistics.First().Values.Single(v => v.StatisticOption == option);
            // Example: Lap checked and Display unchecked make both All tests false, giving null
            // (mixed); with no other rows both are true and false wins. SetIsChecked raises no
            // event, so this cannot loop back into StatisticPropertyChanged.
            value.SetIsChecked(unchecked_ ? false : checked_ ? true : null);
        }

        /// <summary>
        /// Runs after any box in a subscribed row changes through its IsChecked setter.
        /// </summary>
        private void StatisticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var statisticViewModel = (StatisticViewModel)sender;
            var option = statisticViewModel.OptionChanged;

            var selectedValue = statisticViewModel.Values.Single(v => v.StatisticOption == option);

            // A box set to mixed sends nothing and changes no other box.
            if (!selectedValue.IsChecked.HasValue)
            {
                return;
            }

            var optionsChanged = new Dictionary<StatisticLevel, StatisticOption>();
            optionsChanged.Add(statisticViewModel.StatisticLevel, option);

            var otherStatistics = this.Statistics.Skip(1).ToList();
            // The branch depends on which row is selected, not on which row raised the event: with
            // the summary selected, the changed state is copied silently onto every other row.
            if (this.selectedStatistic == this.statistics.First())
            {
                foreach (var stat in otherStatistics)
                {
                    var matchingValue = stat.Values.Single(v => v.StatisticOption == option);
                    // A null state is copied as false.
                    matchingValue.SetIsChecked(statisticViewModel.Values.Single(v => v.StatisticOption == option).IsChecked ?? false);
                }
            }
            else
            {
                this.SetAllValueOptions(option);
            }

            // The payload names only the sender's level and option, not the rows updated silently
            // above.
            this.signalBus.Send(new StatisticsChanged(new StatisticsChangedPayload(this, this.waveformIdentifier, selectedValue.IsChecked.Value, optionsChanged)));
        }
    }


    /// <summary>
    /// One check box: the IsChecked setter notifies listeners, while SetIsChecked writes without
    /// any notification.
    /// </summary>
    public class StatisticValueViewModel : ViewModelBase
    {
        private bool? isChecked = false;

        public StatisticValueViewModel(StatisticOption statisticOption)
        {
            this.StatisticOption = statisticOption;
            // The display name is the resource string keyed by the enum member name;
            // ResourceManager.GetString gives null when no such resource exists.
            this.Name = Properties.Resources.ResourceManager.GetString(statisticOption.ToString());
        }

        public StatisticOption StatisticOption { get; }
        public string Name { get; }

        public bool? IsChecked
        {
            get { return this.isChecked; }
            set { this.SetProperty(ref this.isChecked, value, nameof(this.IsChecked)); }
        }

        public void SetIsChecked(bool? isChecked)
        {
            this.isChecked = isChecked;
        }
    }


    /// <summary>
    /// One row of boxes for a single level, forwarding any box change as an OptionChanged
    /// notification.
    /// </summary>
    public class StatisticViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the last box that changed, so one property-changed event can tell listeners which
        /// option it was.
        /// </summary>
        private StatisticOption optionChanged;
        private readonly List<StatisticValueViewModel> values = new List<StatisticValueViewModel>();

        public StatisticViewModel(StatisticLevel statisticLevel)
        {
            this.StatisticLevel = statisticLevel;
            this.Name = Properties.Resources.ResourceManager.GetString(statisticLevel.ToString());

            // Same reflection rule as the levels: only Display-attributed options become boxes, in
            // Display.Order.
            foreach (StatisticValueViewModel statValue in typeof(StatisticOption)
                         .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                             .Where(field => field.IsDefined(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), false))
                             .OrderBy(p => p.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), true).OfType<System.ComponentModel.DataAnnotations.DisplayAttribute>().Select(a => a.Order).FirstOrDefault())
                             .Select(field => (StatisticOption)field.GetValue(null))
                             .ToList()
                             .Select(option => new StatisticValueViewModel(option)))
            {
                statValue.SubscribeToPropertyChanged(this.HandleIsCheckedChanged, nameof(StatisticValueViewModel.IsChecked));
                this.values.Add(statValue);
            }
        }

        public StatisticLevel StatisticLevel { get; }
        public string Name { get; }

        public StatisticOption OptionChanged => this.optionChanged;

        public IEnumerable<StatisticValueViewModel> Values
        {
            get { return this.values; }
        }

        public void SetStatisticOption(StatisticOption option, bool suppressNotification, bool isChecked)
        {
            foreach (var value in this.Values)
            {
                // option is a flag set, so Min|Max sets both the Min and the Max box in one call.
                if (option.HasFlag(value.StatisticOption))
                {
                    // The silent path is used by the dictionary constructor and by callers that
                    // pass suppressNotification as true.
                    if (suppressNotification)
                    {
                        value.SetIsChecked(isChecked);
                    }
                    else
                    {
                        value.IsChecked = isChecked;
                    }
                }
            }
        }

        /// <summary>
        /// Fires only for IsChecked setter changes, never for SetIsChecked.
        /// </summary>
        private void HandleIsCheckedChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = (StatisticValueViewModel)sender;
            this.optionChanged = model.StatisticOption;
            this.NotifyPropertyChanged(nameof(StatisticViewModel.OptionChanged));
        }
    }
}
