/*
 * Wraps an IParameterController as a bar-display view model, exposing the parameter's display
 * range, warning and critical limits, current value and lap minimum and maximum, plus text and
 * brushes derived from them. The constructor subscribes to five controller events, and each
 * handler turns a controller change into property-change notifications for the view-model
 * properties that depend on it. OnDisposeManagedResources removes the same five handlers. Callers
 * set ParameterValue, and statistics results set LapMinimum and LapMaximum. These setters notify
 * dependent computed properties only when the stored value actually changes. Brushes use the
 * parameter's own color when UseParameterColor is set; otherwise they use threshold brushes in
 * which critical overrides warning.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace ZenteRix.Plugins.BarDisplay.ViewModels
{
    internal sealed class ParameterViewModel : DisposableWrapperViewModel<IParameterController>
    {
        /// <summary>
        /// Backing values for LapMaximum and LapMinimum, filled by HandleStatisticsRequestCompleted
        /// after any rounding to the displayed precision.
        /// </summary>
        private double lapMaximum;

        private double lapMinimum;

        private double parameterValue;

        private bool useParameterColor;

        /// <summary>
        /// The handlers subscribed here keep this instance reachable from the controller until
        /// disposal detaches them.
        /// </summary>
        public ParameterViewModel(
            IParameterController model,
            bool useParameterColor,
            bool showStatisticIndicators)
            : base(model)
        {
            model.ModelPropertyChanged += this.HandleParameterPropertyChanged;
            model.IsAvailableChanged += this.HandleParameterIsAvailableChanged;
            model.FormatStringChanged += this.HandleParameterFormatStringChanged;
            model.StatisticDataRequestComplete += this.HandleStatisticsRequestCompleted;
            model.ColorChanged += this.HandleParameterColorChanged;
            this.useParameterColor = useParameterColor;
            this.ShowStatisticIndicators = showStatisticIndicators;
        }

        public double CriticalMaximum => base.Model.CriticalMaximum;

        public double CriticalMinimum => base.Model.CriticalMinimum;

        public bool IsAvailable => base.Model.IsAvailable;

        public double LapMaximum
        {
            get => this.lapMaximum;
            set
            {
                // SetProperty returns true only when the value changed, so the dependent brush and
                // text are re-announced only on a real change.
                if (base.SetProperty(ref this.lapMaximum, value, nameof(LapMaximum)))
                {
                    base.OnPropertyChanged(nameof(StatisticIndicatorMaximumColor));
                    base.OnPropertyChanged(nameof(StatisticsValue));
                }
            }
        }

        public double LapMinimum
        {
            get => this.lapMinimum;
            set
            {
                if (base.SetProperty(ref this.lapMinimum, value, nameof(LapMinimum)))
                {
                    base.OnPropertyChanged(nameof(StatisticIndicatorMinimumColor));
                    base.OnPropertyChanged(nameof(StatisticsValue));
                }
            }
        }

        /// <summary>
        /// Recomputed on every read from the current format string and display range, so it is
        /// re-announced whenever either display bound changes.
        /// </summary>
        public double MajorInterval => this.GetParameterInterval(base.Model.FormatString);

        public double Maximum => base.Model.DisplayMaximum;

        public double Minimum => base.Model.DisplayMinimum;

        /// <summary>
        /// With UseParameterColor set, this is the controller's own color, regardless of the value.
        /// </summary>
        public SolidColorBrush ParameterColor
        {
            get
            {
                if (this.UseParameterColor)
                {
                    return base.Model.Color.ToSolidColorBrush();
                }

                // Checks run warning then critical, so a critical breach overwrites the warning
                // brush. For example, with warning maximum 80 and critical maximum 100, a value of
                // 90 gets the warning brush and 110 gets the critical brush. A new brush is
                // created on every read.
                var parameterColor = new SolidColorBrush(Color.FromArgb(255, 89, 193, 86));

                if (this.ParameterValue > this.WarningMaximum || this.ParameterValue < this.WarningMinimum)
                {
                    parameterColor = new SolidColorBrush(Color.FromArgb(255, 75, 171, 252));
                }

                if (this.ParameterValue > this.CriticalMaximum || this.ParameterValue < this.CriticalMinimum)
                {
                    parameterColor = new SolidColorBrush(Color.FromArgb(255, 255, 61, 60));
                }

                return parameterColor;
            }
        }

        /// <summary>
        /// FormatValue output is trimmed so that padding from the format does not widen the label.
        /// </summary>
        public string ParameterNameAndValue =>
            $"{base.Model.DisplayName}: {base.Model.FormatValue(this.ParameterValue).Trim()} {base.Model.Units}";

        public double ParameterValue
        {
            get => this.parameterValue;
            set
            {
                if (base.SetProperty(ref this.parameterValue, value, nameof(ParameterValue)))
                {
                    base.OnPropertyChanged(nameof(this.ParameterNameAndValue));
                    // With UseParameterColor set, the brush does not depend on the value, so no
                    // color notification is needed.
                    if (!this.UseParameterColor)
                    {
                        base.OnPropertyChanged(nameof(ParameterColor));
                    }
                }
            }
        }

        public bool ShowCriticalIndicators => base.Model.ShowCriticalLimits;

        /// <summary>
        /// Plain auto-property that raises no change notification when set.
        /// </summary>
        public bool ShowStatisticIndicators { get; set; }

        public bool ShowWarningIndicators => base.Model.ShowWarningLimits;

        /// <summary>
        /// Compares only the lap maximum against the upper limits, using the same override order as
        /// ParameterColor: critical beats warning.
        /// </summary>
        public SolidColorBrush StatisticIndicatorMaximumColor
        {
            get
            {
                var maxParameterColor = new SolidColorBrush(Color.FromArgb(255, 89, 193, 86));

                if (this.LapMaximum > this.WarningMaximum)
                {
                    maxParameterColor = new SolidColorBrush(Color.FromArgb(255, 75, 171, 252));
                }

                if (this.LapMaximum > this.CriticalMaximum)
                {
                    maxParameterColor = new SolidColorBrush(Color.FromArgb(255, 255, 61, 60));
                }

                return maxParameterColor;
            }
        }

        /// <summary>
        /// Mirror of the maximum indicator, comparing the lap minimum against the lower limits
        /// only.
        /// </summary>
        public SolidColorBrush StatisticIndicatorMinimumColor
        {
            get
            {
                var minParameterColor = new SolidColorBrush(Color.FromArgb(255, 89, 193, 86));

                if (this.LapMinimum < this.WarningMinimum)
                {
                    minParameterColor = new SolidColorBrush(Color.FromArgb(255, 75, 171, 252));
                }

                if (this.LapMinimum < this.CriticalMinimum)
                {
                    minParameterColor = new SolidColorBrush(Color.FromArgb(255, 255, 61, 60));
                }

                return minParameterColor;
            }
        }

        /// <summary>
        /// Both values pass through the parameter's format, so they show the same precision as the
        /// live value.
        /// </summary>
        public string StatisticsValue =>
            "Min: " + base.Model.FormatValue(this.LapMinimum).Trim() + "  Max: " +
            base.Model.FormatValue(this.LapMaximum).Trim();

        public bool UseParameterColor
        {
            get => this.useParameterColor;
            set
            {
                // Switching modes changes how ParameterColor is computed, so it is re-announced.
                if (base.SetProperty(ref this.useParameterColor, value, nameof(UseParameterColor)))
                {
                    base.OnPropertyChanged(nameof(ParameterColor));
                }
            }
        }

        public double WarningMaximum => base.Model.WarningMaximum;

        public double WarningMinimum => base.Model.WarningMinimum;

        /// <summary>
        /// Detaches every handler added in the constructor so the controller no longer holds this
        /// view model. The first removal goes through ModelPropertyChanged, matching the
        /// constructor.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            base.Model.ModelPropertyChanged -= this.HandleParameterPropertyChanged;

            base.Model.IsAvailableChanged -= this.HandleParameterIsAvailableChanged;
            base.Model.FormatStringChanged -= this.HandleParameterFormatStringChanged;

            base.Model.StatisticDataRequestComplete -= this.HandleStatisticsRequestCompleted;
            base.Model.ColorChanged -= this.HandleParameterColorChanged;
        }

        /// <summary>
        /// Splits the display span into the controller value NumberOfAxisIntervals (default 5).
        /// Formats ending in x, o or s, in any case, return the raw quotient. Other formats pass
        /// the quotient through FormatValue and parse it back with the invariant culture, so the
        /// interval is rounded to the displayed precision. For example, a span of 0 to 100 over 3
        /// intervals is 33.333…, and a format showing one decimal turns it into 33.3. If parsing
        /// fails, the unrounded quotient is returned.
        /// </summary>
        private double GetParameterInterval(string parameterFormat)
        {
            if (parameterFormat.ToLower().EndsWith("x", StringComparison.Ordinal) ||
                parameterFormat.ToLower().EndsWith("o", StringComparison.Ordinal) ||
                parameterFormat.ToLower().EndsWith("s", StringComparison.Ordinal))
            {
                return (base.Model.DisplayMaximum - base.Model.DisplayMinimum) /
                       base.Model.GetValue<int>("NumberOfAxisIntervals", 5);
            }

            var interval =
                (base.Model.DisplayMaximum - base.Model.DisplayMinimum) /
                base.Model.GetValue<int>("NumberOfAxisIntervals", 5);

            if (double.TryParse(base.Model.FormatValue(interval), NumberStyles.Any, CultureInfo.InvariantCulture,
                    out double decimalInterval))
            {
                return decimalInterval;
            }
            
            return interval;
        }

        /// <summary>
        /// Only the brush depends on the color; any threshold-color notification here has no effect
        /// on the result.
        /// </summary>
        private void HandleParameterColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            base.OnPropertyChanged(nameof(ParameterColor));
        }

        /// <summary>
        /// A format change alters the rendered text but not the stored numbers, so only the two
        /// string properties are raised.
        /// </summary>
        private void HandleParameterFormatStringChanged(object sender, ValueChangedEventArgs<string> e)
        {
            base.OnPropertyChanged(nameof(ParameterNameAndValue));
            base.OnPropertyChanged(nameof(StatisticsValue));
        }

        private void HandleParameterIsAvailableChanged(object sender, IsAvailableChangedEventArgs e)
        {
            base.OnPropertyChanged(nameof(IsAvailable));
        }

        /// <summary>
        /// Maps controller property names to the view-model properties derived from them. Any name
        /// not listed is ignored.
        /// </summary>
        private void HandleParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // A change to either display bound moves the axis range and the major interval
                // computed from it.
                case nameof(IParameterControllerProperties.DisplayMaximum):
                    base.OnPropertyChanged(nameof(Maximum));
                    base.OnPropertyChanged(nameof(MajorInterval));
                    break;
                case nameof(IParameterControllerProperties.DisplayMinimum):
                    base.OnPropertyChanged(nameof(Minimum));
                    base.OnPropertyChanged(nameof(MajorInterval));
                    break;
                // Each limit change re-announces the limit itself, the live-value brush and the
                // lap indicator brush on the same side, because all three compare against it.
                case nameof(IParameterControllerProperties.CriticalMaximum):
                    base.OnPropertyChanged(nameof(CriticalMaximum));
                    base.OnPropertyChanged(nameof(ParameterColor));
                    base.OnPropertyChanged(nameof(StatisticIndicatorMaximumColor));
                    break;
                case nameof(IParameterControllerProperties.CriticalMinimum):
                    base.OnPropertyChanged(nameof(CriticalMinimum));
                    base.OnPropertyChanged(nameof(ParameterColor));
                    base.OnPropertyChanged(nameof(StatisticIndicatorMinimumColor));
                    break;
                case nameof(IParameterControllerProperties.WarningMaximum):
                    base.OnPropertyChanged(nameof(WarningMaximum));
                    base.OnPropertyChanged(nameof(ParameterColor));
                    base.OnPropertyChanged(nameof(StatisticIndicatorMaximumColor));
                    break;
                case nameof(IParameterControllerProperties.WarningMinimum):
                    base.OnPropertyChanged(nameof(WarningMinimum));
                    base.OnPropertyChanged(nameof(ParameterColor));
                    base.OnPropertyChanged(nameof(StatisticIndicatorMinimumColor));
                    break;
                // These names feed only the combined label text. "Name" and "IsAvailable" are
                // matched as literal strings.
                case nameof(IParameterControllerProperties.DisplayName):
                case "Name":
                case nameof(IParameterControllerProperties.Units):
                    base.OnPropertyChanged(nameof(ParameterNameAndValue));
                    break;
                case nameof(IParameterControllerProperties.ShowWarningLimits):
                    base.OnPropertyChanged(nameof(ShowWarningIndicators));
                    break;
                case nameof(IParameterControllerProperties.ShowCriticalLimits):
                    base.OnPropertyChanged(nameof(ShowCriticalIndicators));
                    break;
                case "IsAvailable":
                    base.OnPropertyChanged(nameof(IsAvailable));
                    break;
            }
        }

        /// <summary>
        /// Applies completed lap statistics to LapMinimum and then LapMaximum, each of which
        /// re-announces StatisticsValue and its indicator brush.
        /// </summary>
        private void HandleStatisticsRequestCompleted(object sender, ParameterStatisticDataRequestCompleteEventArgs e)
        {
            var statistics = e.Statistics;

            // If either bound is NaN, the whole result is dropped, so the previous lap values stay
            // on screen.
            if (double.IsNaN(statistics.Minimum) || double.IsNaN(statistics.Maximum))
            {
                return;
            }

            // Uses the same x/o/s rule as GetParameterInterval: these formats keep the raw
            // statistics.
            if(base.Model.FormatString.ToLower().EndsWith("x", StringComparison.Ordinal) ||
                base.Model.FormatString.ToLower().EndsWith("o", StringComparison.Ordinal) ||
                base.Model.FormatString.ToLower().EndsWith("s", StringComparison.Ordinal))
            {
                this.LapMinimum = statistics.Minimum;
                this.LapMaximum = statistics.Maximum;
            }
            else
            {
                // Other formats round each bound to the displayed precision by formatting it and
                // parsing it back with the invariant culture. The raw value is kept if that parse
                // fails.
                this.LapMinimum = double.TryParse(base.Model.FormatValue(statistics.Minimum), NumberStyles.Any, CultureInfo.InvariantCulture,
                    out double dMinimum)
                    ? dMinimum
                    : statistics.Minimum;

                this.LapMaximum = double.TryParse(base.Model.FormatValue(statistics.Maximum), NumberStyles.Any, CultureInfo.InvariantCulture,
                    out double dMaximum)
                    ? dMaximum
                    : statistics.Maximum;
            }
        }
    }
}
