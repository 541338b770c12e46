/*
 * Presents one parameter to the waveform display: its value at the cursor as formatted text, a
 * status sign, colour, selection and hidden state, and statistics for the left, sample, delta and
 * reference columns. The owner pushes cursor positions through UpdateValue. In gradient cursor
 * mode the value is derived from the display and distribution ranges; otherwise it is read from
 * the display cache, which also sets StringValue, StatusSign and the optional warning indicator.
 * Statistics come from the controller's Statistics dictionary and are re-read on
 * StatisticValuesChanged, and only the property names given to UpdateActiveStatisticProperties are
 * re-notified. Controller subscriptions made in the constructor stay until
 * UnsubscribeFromParameterControllerEvents is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed class ParameterViewModel : WrapperViewModel<IParameterController>, ISelectable
    {
        /// <summary>
        /// Cached event args, so that raising these frequent notifications does not allocate each
        /// time.
        /// </summary>
        private static readonly PropertyChangedEventArgs ColourPropertyChangedEventArgs = new PropertyChangedEventArgs("Colour");
        private static readonly PropertyChangedEventArgs IsSelectedPropertyChangedEventArgs = new PropertyChangedEventArgs("IsSelected");
        private static readonly PropertyChangedEventArgs ValuePropertyChangedEventArgs = new PropertyChangedEventArgs("StringValue");
        private static readonly PropertyChangedEventArgs StatusSignPropertyChangedEventArgs = new PropertyChangedEventArgs("StatusSign");
        private static readonly PropertyChangedEventArgs IsHiddenPropertyChangedEventArgs = new PropertyChangedEventArgs("IsHidden");
        
        private readonly IDisplayCache displayCache;

        /// <summary>
        /// Change notifications raised whenever statistics are refreshed. While it is empty, no
        /// statistic bindings are told to update.
        /// </summary>
        private List<PropertyChangedEventArgs> activeStatisticProperties = new List<PropertyChangedEventArgs>();
        private CursorMode cursorMode;
        /// <summary>
        /// Snapshot of the controller's statistics per level. It starts empty, so every statistic
        /// getter returns its empty form until the first refresh.
        /// </summary>
        private IReadOnlyDictionary<StatisticLevel, IStatistics> dataStatisticsResult;
        private DataStatusType dataStatus;
        private bool isReferenceCursorMode;
        private StatisticLevel referenceCursorUses;

        private StatisticLevel statisticLevel;

        private string statusSign;
        private string stringValue;
        /// <summary>
        /// Current cursor value. Null means there is no value, and StringValue then becomes empty.
        /// </summary>
        private double? value;

        public ParameterViewModel(IStatisticsSettings statisticsSettings,
                                  IDisplayCache displayCache,
                                  IEnumerable<PropertyChangedEventArgs> activeStatistics,
                                  bool showWarningIndicators,
                                  bool isReferenceCursorMode,
                                  CursorMode cursorMode,
                                  IParameterController parameterController)
            : base(parameterController)
        {
            this.displayCache = displayCache;
            // An empty dictionary rather than null, so the getters' TryGetValue calls work before
            // any statistics exist.
            dataStatisticsResult = new Dictionary<StatisticLevel, IStatistics>();

            ShowWarningIndicator = showWarningIndicators;

            // Setting the reference mode before statistics are wired only raises notifications.
            // UpdateCursorMode then fixes the initial StatusSign ("/" in gradient mode).
            IsReferenceCursorMode = isReferenceCursorMode;
            UpdateCursorMode(cursorMode);
            SubscribeToParameterControllerEvents();

            // Statistics are fetched and StatisticValuesChanged is subscribed only when
            // statistics, warning indicators or the reference cursor need them.
            if (statisticsSettings.ShowStatistics || showWarningIndicators || isReferenceCursorMode)
            {
                // Passes the current statisticLevel field as the level, so no new level flag is
                // added here.
                UpdateActiveStatisticProperties(statisticLevel, activeStatistics);
            }
        }

        public Color Colour => Model.Color.ToMediaColor();

        /// <summary>
        /// Like the other L, S and D getters, this goes through GetStatisticLevel, so in reference
        /// cursor mode the chosen column shows the Reference statistics.
        /// </summary>
        public string DDelta => GetDeltaValue(GetStatisticLevel(StatisticLevel.Delta));

        public TimeBasedParameterStatistic DMax => GetMaxValue(GetStatisticLevel(StatisticLevel.Delta));

        public string DMean => GetMeanValue(GetStatisticLevel(StatisticLevel.Delta));

        public TimeBasedParameterStatistic DMin => GetMinValue(GetStatisticLevel(StatisticLevel.Delta));

        public string DStandardDeviation => GetStandardDeviationValue(GetStatisticLevel(StatisticLevel.Delta));

        public bool IsHidden => Model.IsHidden;

        public bool IsReferenceCursorMode
        {
            get => isReferenceCursorMode;
            set
            {
                // Only an actual change re-notifies the properties of the column that
                // ReferenceCursorUses points at.
                if (SetProperty(ref isReferenceCursorMode, value))
                {
                    RefreshSharedReferenceCursorStatistics(ReferenceCursorUses);
                }
            }
        }

        public bool IsSelected
        {
            get => Model.IsSelected;
            // No notification is raised here. IsSelected changes reach the view through the
            // controller's IsSelectedChanged event.
            set => Model.IsSelected = value;
        }

        public string LDelta => GetDeltaValue(GetStatisticLevel(StatisticLevel.Left));

        public TimeBasedParameterStatistic LMax => GetMaxValue(GetStatisticLevel(StatisticLevel.Left));

        /// <summary>
        /// Reads the Left level directly and does not go through GetStatisticLevel. It returns -1
        /// when there are no Left statistics.
        /// </summary>
        public long LMaxTime => GetMaxTimeValue(StatisticLevel.Left);

        public string LMean => GetMeanValue(GetStatisticLevel(StatisticLevel.Left));

        public TimeBasedParameterStatistic LMin => GetMinValue(GetStatisticLevel(StatisticLevel.Left));

        public string LStandardDeviation => GetStandardDeviationValue(GetStatisticLevel(StatisticLevel.Left));

        public ParameterSetViewModel ParameterSetViewModel { get; set; }

        /// <summary>
        /// The R getters always read the Reference level, whatever column is chosen.
        /// </summary>
        public string RDelta => GetDeltaValue(StatisticLevel.Reference);

        public StatisticLevel ReferenceCursorUses
        {
            get => referenceCursorUses;
            set
            {
                // In reference cursor mode, choosing a different column changes what that column's
                // getters return and gives the previous column back its own, so both are refreshed.
                var previousLevel = referenceCursorUses;
                // The column change itself is stored in every mode, but getters are refreshed only
                // in reference cursor mode, since only then does the choice affect what they
                // return.
                if (SetProperty(ref referenceCursorUses, value) && IsReferenceCursorMode)
                {
                    RefreshSharedReferenceCursorStatistics(value);
                    RefreshSharedReferenceCursorStatistics(previousLevel);
                }
            }
        }

        public TimeBasedParameterStatistic RMax => GetMaxValue(StatisticLevel.Reference);

        public string RMean => GetMeanValue(StatisticLevel.Reference);

        public TimeBasedParameterStatistic RMin => GetMinValue(StatisticLevel.Reference);

        public string RStandardDeviation => GetStandardDeviationValue(StatisticLevel.Reference);

        public string SDelta => GetDeltaValue(GetStatisticLevel(StatisticLevel.Sample));

        public bool ShowWarningIndicator
        {
            // Write-only toggle. Setting true when an indicator exists keeps it, and a new
            // indicator starts from the current value or NaN when there is none. Setting false
            // disposes and drops it.
            set
            {
                if (value)
                {
                    if (WarningIndicator == null)
                    {
                        WarningIndicator = new WarningIndicatorViewModel(Model, this.value ?? double.NaN);
                    }
                }
                else if (WarningIndicator != null)
                {
                    WarningIndicator.Dispose();
                    WarningIndicator = null;
                }
            }
        }

        public TimeBasedParameterStatistic SMax => GetMaxValue(GetStatisticLevel(StatisticLevel.Sample));

        public long SMaxTime => GetMaxTimeValue(StatisticLevel.Sample);

        public string SMean => GetMeanValue(GetStatisticLevel(StatisticLevel.Sample));

        public TimeBasedParameterStatistic SMin => GetMinValue(GetStatisticLevel(StatisticLevel.Sample));

        public string SStandardDeviation => GetStandardDeviationValue(GetStatisticLevel(StatisticLevel.Sample));

        public string StatusSign
        {
            get => statusSign;
            set => SetProperty(ref statusSign, value, StatusSignPropertyChangedEventArgs);
        }

        public string StringValue
        {
            get => stringValue;
            private set => SetProperty(ref stringValue, value, ValuePropertyChangedEventArgs);
        }

        public WarningIndicatorViewModel WarningIndicator { get; private set; }

        /// <summary>
        /// Detaches the five handlers attached in the constructor. StatisticValuesChanged is not
        /// detached here, because UpdateActiveStatisticProperties manages it separately.
        /// </summary>
        public void UnsubscribeFromParameterControllerEvents()
        {
            Model.ColorChanged -= HandleParameterControllerColorChanged;
            Model.FormatStringChanged -= HandleFormatStringChanged;
            Model.IsSelectedChanged -= HandleIsSelectedChanged;
            Model.IsHiddenChanged -= HandleIsHiddenChanged;
            Model.UnderlyingDataSourceChanged -= HandleUnderlyingDataSourceChanged;
        }

        internal void UpdateActiveStatisticProperties(StatisticLevel level, IEnumerable<PropertyChangedEventArgs> statisticProperties)
        {
            // Adds the level bit to statisticLevel. The XOR runs only when the bit is clear, so it
            // never removes a level.
            if (!statisticLevel.HasFlag(level))
            {
                statisticLevel ^= level;
            }

            dataStatisticsResult = Model.Statistics;

            // Unsubscribing before a possible resubscribe keeps the handler attached at most once
            // across repeated calls. An empty list leaves it detached.
            Model.StatisticValuesChanged -= HandleStatisticValuesChanged;

            activeStatisticProperties = statisticProperties.ToList();
            
            if (activeStatisticProperties.Any())
            {
                Model.StatisticValuesChanged += HandleStatisticValuesChanged;
                // Raises the new notifications right away so that bindings pick up the fresh
                // snapshot.
                OnStatisticPropertiesChanged();
            }
        }

        internal void UpdateCursorMode(CursorMode newCursorMode)
        {
            cursorMode = newCursorMode;
            // In gradient mode the sign is fixed to "/", and CalculateDataValue does not refresh
            // it from data status there.
            if (cursorMode == CursorMode.Gradient)
            {
                StatusSign = "/";
            }
            else
            {
                RefreshStatusSign();
            }
        }

        internal void UpdateValue(double gradientCursorMultiplier, long cursorAxisNanoValue, bool sessionIsAutoPanning, bool isDifferenceInDistanceCompareMode, double? primaryDataValue)
        {
            // In non-gradient mode this call also updates dataStatus and StatusSign as a side
            // effect.
            var newValue = CalculateDataValue(gradientCursorMultiplier, cursorAxisNanoValue, sessionIsAutoPanning);
            if (isDifferenceInDistanceCompareMode)
            {
                // In distance-compare difference mode, the value shown is the offset from the
                // primary value, for example 12.5 - 10 = 2.5. A missing primary value gives null,
                // and a null newValue stays null through the lifted subtraction.
                newValue = primaryDataValue == null ? null : newValue - primaryDataValue;
            }

            // Nullable Equals treats null==null and NaN==NaN as equal, so unchanged readings skip
            // reformatting. When the application name is "Session Details", the text is
            // regenerated on every call regardless.
            if (!value.Equals(newValue) || Model.ApplicationName == "Session Details")
            {
                value = newValue;
                StringValue = GenerateValue();
                // The warning indicator gets NaN when there is no value.
                WarningIndicator?.OnCurrentValueChanged(newValue ?? double.NaN);
            }
        }

        internal double? CalculateDataValue(double gradientCursorMultiplier, long cursorAxisNanoValue, bool sessionIsAutoPanning)
        {
            double? calculatedData;
            if (cursorMode == CursorMode.Gradient)
            {
                // The gradient is the cursor multiplier scaled by the visible range, per percent
                // of the distribution range. For example, with display 0..200, distribution
                // 0..1000 and multiplier 0.5: 0.5*200/10 = 10. An equal distribution maximum and
                // minimum makes the divisor zero, which gives infinity or NaN in double
                // arithmetic.
                var yAxisRange = Model.DisplayMaximum - Model.DisplayMinimum;
                var proportionOfOnePercent = (Model.DistributionMaximum - Model.DistributionMinimum)/100.0;
                calculatedData = gradientCursorMultiplier*yAxisRange/proportionOfOnePercent;
            }
            else
            {
                // Looks up the cached value at the cursor's x position in nanoseconds, for this
                // parameter's instance and sample mode.
                var parameterValue = displayCache.GetValueAtXAxisNanoValueForParameter(cursorAxisNanoValue, Model.InstanceIdentifier, Model.SampleMode, sessionIsAutoPanning);
                dataStatus = parameterValue.Status;
                RefreshStatusSign();
                calculatedData = parameterValue.Value;
            }
            return calculatedData;
        }

        private string GenerateValue()
        {
            if (!value.HasValue)
            {
                return string.Empty;
            }

            return Model.FormatValue(value.Value);
        }

        private string GetDeltaValue(StatisticLevel level)
        {
            IStatistics statistics;
            // A missing level leaves statistics null, so an empty string is returned. The other
            // getters follow the same pattern.
            dataStatisticsResult.TryGetValue(level, out statistics);
            return statistics == null ? string.Empty : Model.FormatValue(statistics.Delta);
        }

        private long GetMaxTimeValue(StatisticLevel level)
        {
            IStatistics statistics;
            dataStatisticsResult.TryGetValue(level, out statistics);
            return statistics == null ? -1 : statistics.MaximumTime;
        }

        private TimeBasedParameterStatistic GetMaxValue(StatisticLevel level)
        {
            IStatistics statistics;
            dataStatisticsResult.TryGetValue(level, out statistics);
            // Pairs the formatted maximum with the time at which it occurred.
            // TimeBasedParameterStatistic.Empty is used when there are no statistics.
            return statistics == null ? TimeBasedParameterStatistic.Empty : new TimeBasedParameterStatistic(Model.FormatValue(statistics.Maximum), statistics.MaximumTime);
        }

        private string GetMeanValue(StatisticLevel level)
        {
            IStatistics statistics;
            dataStatisticsResult.TryGetValue(level, out statistics);
            return statistics == null ? string.Empty : Model.FormatValue(statistics.Mean);
        }

        private TimeBasedParameterStatistic GetMinValue(StatisticLevel level)
        {
            IStatistics statistics;
            dataStatisticsResult.TryGetValue(level, out statistics);
            return statistics == null ? TimeBasedParameterStatistic.Empty : new TimeBasedParameterStatistic(Model.FormatValue(statistics.Minimum), statistics.MinimumTime);
        }

        private string GetStandardDeviationValue(StatisticLevel level)
        {
            IStatistics statistics;
            dataStatisticsResult.TryGetValue(level, out statistics);
            return statistics == null ? string.Empty : Model.FormatValue(statistics.StandardDeviation);
        }

        private StatisticLevel GetStatisticLevel(StatisticLevel defaultStatisticLevel)
        {
            return IsReferenceCursorMode && ReferenceCursorUses == defaultStatisticLevel ? StatisticLevel.Reference : defaultStatisticLevel;
        }

        private void HandleFormatStringChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // Reformats the current value with the new format string. The cursor value itself is
            // unchanged.
            StringValue = GenerateValue();
        }

        private void HandleIsHiddenChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            OnPropertyChanged(IsHiddenPropertyChangedEventArgs);
        }

        private void HandleIsSelectedChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            OnPropertyChanged(IsSelectedPropertyChangedEventArgs);
        }

        private void HandleParameterControllerColorChanged(object sender, ValueChangedEventArgs<AtlasColor> valueChangedEventArgs)
        {
            OnPropertyChanged(ColourPropertyChangedEventArgs);
        }

        private void HandleStatisticValuesChanged(object sender, StatisticLevelEventArgs e)
        {
            // Replaces the whole snapshot instead of merging it, whichever level the event
            // reports.
            dataStatisticsResult = Model.Statistics;
            OnStatisticPropertiesChanged();
        }

        private void HandleUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            // When the data source is no longer available, the value, text and warning state are
            // cleared and the status is reset to Good, so StatusSign becomes empty. Statistic
            // bindings are re-notified either way.
            if (!Model.IsAvailable)
            {
                dataStatus = DataStatusType.Good;
                value = null;
                // Sets null here, while GenerateValue yields an empty string for a missing value.
                StringValue = null;
                RefreshStatusSign();
                WarningIndicator?.OnCurrentValueChanged(double.NaN);
            }
            OnStatisticPropertiesChanged();
        }

        private void OnStatisticPropertiesChanged()
        {
            foreach (var propertyChangedEventArgs in activeStatisticProperties)
            {
                OnPropertyChanged(propertyChangedEventArgs);
            }
        }

        // Refresh the UI with different statistic values, while keeping the actual StatisticLevels the same
        private void RefreshSharedReferenceCursorStatistics(StatisticLevel level)
        {
            // Only these four single levels raise notifications. Any other value, including a
            // combined flag value, raises none.
            switch (level)
            {
                case StatisticLevel.Left:
                    OnPropertyChanged("LDelta");
                    OnPropertyChanged("LMax");
                    OnPropertyChanged("LMean");
                    OnPropertyChanged("LMin");
                    OnPropertyChanged("LStandardDeviation");
                    break;
                case StatisticLevel.Delta:
                    OnPropertyChanged("DDelta");
                    OnPropertyChanged("DMax");
                    OnPropertyChanged("DMean");
                    OnPropertyChanged("DMin");
                    OnPropertyChanged("DStandardDeviation");
                    break;
                case StatisticLevel.Sample:
                    OnPropertyChanged("SDelta");
                    OnPropertyChanged("SMax");
                    OnPropertyChanged("SMean");
                    OnPropertyChanged("SMin");
                    OnPropertyChanged("SStandardDeviation");
                    break;
                case StatisticLevel.Reference:
                    OnPropertyChanged("RDelta");
                    OnPropertyChanged("RMax");
                    OnPropertyChanged("RMean");
                    OnPropertyChanged("RMin");
                    OnPropertyChanged("RStandardDeviation");
                    break;
            }
        }

        private void RefreshStatusSign()
        {
            // DataFault is checked first, so "?" wins over "=" when both bits are set.
            if (dataStatus.HasBitFlag(DataStatusType.DataFault))
            {
                StatusSign = "?";
            }
            else if (dataStatus.HasBitFlag(DataStatusType.NoData))
            {
                StatusSign = "=";
            }
            else
            {
                StatusSign = string.Empty;
            }
        }

        private void SubscribeToParameterControllerEvents()
        {
            Model.ColorChanged += HandleParameterControllerColorChanged;
            Model.FormatStringChanged += HandleFormatStringChanged;
            Model.IsSelectedChanged += HandleIsSelectedChanged;
            Model.IsHiddenChanged += HandleIsHiddenChanged;
            Model.UnderlyingDataSourceChanged += HandleUnderlyingDataSourceChanged;
        }
    }
}
