using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.WaveformDisplay.Models;
using SELNEVO.Core;

using WarningIndicator = ZenteRix.Plugins.WaveformDisplay.Models.WarningIndicator;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    /// <summary>
    /// WarningIndicatorViewModel class hols the states of each of four warning indicators
    /// and also depends on parameter controller to provide current statistics
    /// It initializes indicator status values and updates when Values or Statistics changed
    /// </summary>
    internal sealed class WarningIndicatorViewModel : DisposableBindableBase
    {
        private readonly IParameterController parameterController;
        private WarningIndicator.WarningIndicatorStatus currentMaximumStatus;
        private WarningIndicator.WarningIndicatorStatus currentMinimumStatus;
        private double currentParameterValue;
        private double currentPeriodMaximum;
        private double currentPeriodMinimum;
        private WarningIndicator.WarningIndicatorStatus periodMaximumStatus;
        private WarningIndicator.WarningIndicatorStatus periodMinimumStatus;

        /// <summary>
        /// Initializes a new instance of the <see cref="WarningIndicatorViewModel"/> class.
        /// </summary>
        /// <param name="parameterController">The parameter controller.</param>
        /// <param name="currentParameterValue">The current parameter value.</param>
        public WarningIndicatorViewModel(IParameterController parameterController, double currentParameterValue)
        {
            this.parameterController = parameterController;
            this.currentParameterValue = currentParameterValue;
            // Statuses are computed before the handlers are attached. An event raised before
            // subscription is not seen, and the initial statuses reflect the limits at
            // construction time.
            Initialise();
            SubscribeToParameterControllerEvents();
        }

        /// <summary>
        /// Gets indicator status representing current maximum value of the parameter.
        /// Any change in status is notified using <see cref="System.ComponentModel.PropertyChangedEventHandler"/>
        /// </summary>
        public WarningIndicator.WarningIndicatorStatus CurrentMaximumIndicatorStatus
        {
            get { return currentMaximumStatus; }
            private set { SetProperty(ref currentMaximumStatus, value); }
        }


        /// <summary>
        /// Gets indicator status representing current minimum value of the parameter.
        /// Any change in status is notified using <see cref="System.ComponentModel.PropertyChangedEventHandler"/>
        /// </summary>
        public WarningIndicator.WarningIndicatorStatus CurrentMinimumIndicatorStatus
        {
            get { return currentMinimumStatus; }
            private set { SetProperty(ref currentMinimumStatus, value); }
        }

        /// <summary>
        /// Gets indicator status representing period maximum value.
        /// Any change in status is notified using <see cref="System.ComponentModel.PropertyChangedEventHandler"/>
        /// </summary>
        public WarningIndicator.WarningIndicatorStatus PeriodMaximumIndicatorStatus
        {
            get { return periodMaximumStatus; }
            private set { SetProperty(ref periodMaximumStatus, value); }
        }

        /// <summary>
        /// Gets indicator status representing period minimum value.
        /// Any change in status is notified using <see cref="System.ComponentModel.PropertyChangedEventHandler"/>
        /// </summary>
        public WarningIndicator.WarningIndicatorStatus PeriodMinimumIndicatorStatus
        {
            get { return periodMinimumStatus; }
            private set { SetProperty(ref periodMinimumStatus, value); }
        }

        /// <summary>
        /// Called when delegate <see cref="ParameterController.CurrentValueUpdated"/> receives update on parameter value
        /// </summary>
        /// <param name="newValue">Represents new value of the parameter</param>
        public void OnCurrentValueChanged(double newValue)
        {
            currentParameterValue = newValue;
            CurrentMaximumIndicatorStatus = GetMaximumWarningIndicatorStatus(currentParameterValue);
            CurrentMinimumIndicatorStatus = GetMinimumWarningIndicatorStatus(currentParameterValue);
        }

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromParameterControllerEvents();
        }

        /// <summary>
        /// Retrieves the maximum warning indicator status for current value based on warning maximum and critical maximum values
        /// </summary>
        /// <param name="currrentValue">Value against which warning indicator status is evaluated</param>
        /// <returns>Current warning indicator status for maximum values</returns>
        private WarningIndicator.WarningIndicatorStatus GetMaximumWarningIndicatorStatus(double currrentValue)
        {
            // The critical check comes before the warning check, so a value above both limits
            // reports Critical. Comparisons are strict: a value equal to a limit does not trip it.
            // Example: with warning 100 and critical 120, 110 is Warning, 120 is Warning and 121
            // is Critical.
            if (currrentValue > parameterController.CriticalMaximum)
            {
                return WarningIndicator.WarningIndicatorStatus.Critical;
            }

            if (currrentValue > parameterController.WarningMaximum)
            {
                return WarningIndicator.WarningIndicatorStatus.Warning;
            }

            return WarningIndicator.WarningIndicatorStatus.OK;
        }

        /// <summary>
        /// Retrieves the minimum warning indicator status for current value based on warning minimum and critical minimum values
        /// </summary>
        /// <param name="currrentValue">Value against which warning indicator status is evaluated</param>
        /// <returns>Current warning indicator status for minimum values</returns>
        private WarningIndicator.WarningIndicatorStatus GetMinimumWarningIndicatorStatus(double currrentValue)
        {
            // Mirror of the maximum check. Below critical gives Critical, below warning gives
            // Warning, and equality stays OK.
            if (currrentValue < parameterController.CriticalMinimum)
            {
                return WarningIndicator.WarningIndicatorStatus.Critical;
            }

            if (currrentValue < parameterController.WarningMinimum)
            {
                return WarningIndicator.WarningIndicatorStatus.Warning;
            }

            return WarningIndicator.WarningIndicatorStatus.OK;
        }

        private void HandleParameterControllerCriticalMaximumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            RefreshMaximumIndicatorStatuses();
        }

        private void HandleParameterControllerCriticalMinimumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            RefreshMinimumIndicatorStatuses();
        }

        private void HandleParameterControllerStatisticValuesChanged(object sender, StatisticLevelEventArgs e)
        {
            // The event level is checked against the configured period level, but statistics are
            // then read from StatisticLevel.Cycle. The two only line up when that constant is
            // Cycle.
            if (e.StatisticLevel == Constants.WarningIndicatorPeriodStatisticLevel)
            {
                parameterController.Statistics.TryGetValue(StatisticLevel.Cycle, out var statistics);
                if (statistics == null)
                {
                    return;
                }

                // Invalid statistics leave the last valid extreme and its status in place rather
                // than resetting them.
                if (statistics.MaximumStatus == DataStatusType.Valid)
                {
                    double newMax = statistics.Maximum;
                    // Status is recomputed only when the extreme changes. Limit changes are
                    // handled separately by the Refresh methods.
                    if (newMax != currentPeriodMaximum)
                    {
                        currentPeriodMaximum = newMax;
                        PeriodMaximumIndicatorStatus = GetMaximumWarningIndicatorStatus(newMax);
                    }
                }

                if (statistics.MinimumStatus == DataStatusType.Valid)
                {
                    double newMin = statistics.Minimum;
                    if (newMin != currentPeriodMinimum)
                    {
                        currentPeriodMinimum = newMin;
                        PeriodMinimumIndicatorStatus = GetMinimumWarningIndicatorStatus(newMin);
                    }
                }
            }
        }

        private void HandleParameterControllerWarningMaximumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            RefreshMaximumIndicatorStatuses();
        }

        private void HandleParameterControllerWarningMinimumChanged(object sender, ValueChangedEventArgs<double> e)
        {
            RefreshMinimumIndicatorStatuses();
        }

        private void Initialise()
        {
            CurrentMaximumIndicatorStatus = GetMaximumWarningIndicatorStatus(currentParameterValue);
            CurrentMinimumIndicatorStatus = GetMinimumWarningIndicatorStatus(currentParameterValue);
            parameterController.Statistics.TryGetValue(StatisticLevel.Cycle, out var statistics);
            if (statistics != null)
            {
                if (statistics.MaximumStatus == DataStatusType.Valid)
                {
                    // Period extremes start at 0 when no valid statistics exist yet. Until valid
                    // data arrives, limit changes evaluate that 0 against the new limits.
                    currentPeriodMaximum = statistics.Maximum;
                    PeriodMaximumIndicatorStatus = GetMaximumWarningIndicatorStatus(statistics.Maximum);
                }

                if (statistics.MinimumStatus == DataStatusType.Valid)
                {
                    currentPeriodMinimum = statistics.Minimum;
                    PeriodMinimumIndicatorStatus = GetMinimumWarningIndicatorStatus(statistics.Minimum);
                }
            }
        }

        /// <summary>
        /// A warning or critical limit change must re-evaluate both the live value and the stored
        /// period extreme, otherwise the period indicator would keep a status computed under the
        /// old limits.
        /// </summary>
        private void RefreshMaximumIndicatorStatuses()
        {
            CurrentMaximumIndicatorStatus = GetMaximumWarningIndicatorStatus(currentParameterValue);
            PeriodMaximumIndicatorStatus = GetMaximumWarningIndicatorStatus(currentPeriodMaximum);
        }

        private void RefreshMinimumIndicatorStatuses()
        {
            CurrentMinimumIndicatorStatus = GetMinimumWarningIndicatorStatus(currentParameterValue);
            PeriodMinimumIndicatorStatus = GetMinimumWarningIndicatorStatus(currentPeriodMinimum);
        }

        private void SubscribeToParameterControllerEvents()
        {
            parameterController.WarningMaximumChanged += HandleParameterControllerWarningMaximumChanged;
            parameterController.WarningMinimumChanged += HandleParameterControllerWarningMinimumChanged;
            parameterController.CriticalMaximumChanged += HandleParameterControllerCriticalMaximumChanged;
            parameterController.CriticalMinimumChanged += HandleParameterControllerCriticalMinimumChanged;
            parameterController.StatisticValuesChanged += HandleParameterControllerStatisticValuesChanged;
        }

        /// <summary>
        /// Must remove exactly the handlers added in SubscribeToParameterControllerEvents. A missed
        /// handler keeps this instance alive through the controller and lets it keep updating after
        /// disposal.
        /// </summary>
        private void UnsubscribeFromParameterControllerEvents()
        {
            parameterController.WarningMaximumChanged -= HandleParameterControllerWarningMaximumChanged;
            parameterController.WarningMinimumChanged -= HandleParameterControllerWarningMinimumChanged;
            parameterController.CriticalMaximumChanged -= HandleParameterControllerCriticalMaximumChanged;
            parameterController.CriticalMinimumChanged -= HandleParameterControllerCriticalMinimumChanged;
            parameterController.StatisticValuesChanged -= HandleParameterControllerStatisticValuesChanged;
        }
    }
}
