/*
 * Implements the per-frame update steps of the waveform display view model, plus detaching its
 * event handlers, refreshing lap markers, keeping statistic level options in step with the
 * reference cursor, and validating the timebase before all data is resent. Each frame step takes
 * the elapsed time and passes current view-model state into a collaborator: the scene controller,
 * data ranges manager, data requests manager, scene or trace highlighter. The lap reset flags are
 * consumed once by the update that reads them and then cleared. The redraw step caches converted
 * x-axis values between calls, and the controller step takes frame properties and an in-progress
 * flag of the same kinds the redraw step hands out. Statistic changes are written into the
 * EnabledStatistics selections and registered or unregistered under an owner name.
 */
namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    using ZenteRix.Api;
    using ZenteRix.Api.Data;
    using ZenteRix.Api.Data.Panning;
    using ZenteRix.Api.Data.Sessions;
    using ZenteRix.Api.Presentation;
    using ZenteRix.Automation.Api;
    using ZenteRix.Api.Presentation.Configuration;
    using ZenteRix.Api.Presentation.FilterProviders;
    using ZenteRix.Api.Presentation.Input;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.Automation.Interfaces;
    using ZenteRix.Plugins.Circuit.Common;
    using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
    using ZenteRix.Plugins.WaveformDisplay.Interfaces;
    using ZenteRix.Plugins.WaveformDisplay.Models;
    using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;
    using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
    using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
    using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;
    using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
    using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
    using ZenteRix.Plugins.WaveformDisplay.Services;
    using ZenteRix.Plugins.WaveformDisplay.Views;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Graphics;

    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, ISessionValidator, IAutomationRangeValueControl, IStatisticsSettings, IDockableDisplay
    {
        #region Constants
        /// <summary>
        /// Every StatisticLevel value except Point and None. Distinct drops repeats that
        /// Enum.GetValues returns for aliased values. A change to the Point level is fanned out to
        /// each level in this list.
        /// </summary>
        private static readonly IList<StatisticLevel> AllStatisticLevels = Enum.GetValues(typeof(StatisticLevel))
            .OfType<StatisticLevel>().Distinct()
            .Where(l => l != StatisticLevel.Point && l != StatisticLevel.None).ToList();
        private static readonly DataGridLengthConverter DataGridLengthConverter = new DataGridLengthConverter();
        /// <summary>
        /// The invariant string form of DataGridLength.Auto, computed once through the shared
        /// converter.
        /// </summary>
        private static readonly string DataGridLengthAuto = DataGridLengthConverter.ConvertToInvariantString(DataGridLength.Auto);
        #endregion

        #region Event Handlers
        /// <summary>
        /// Detaches every handler this class hooks on its injected services, the legend and its own
        /// CompositeSessionContainerControllerSet event. For field-like events, removing a handler
        /// that is not attached leaves the invocation list unchanged.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            activeDisplayManager.ActiveDisplayChanged -= this.HandleActiveDisplayManagerActiveDisplayChanged;

            sessionService.CompositeSessionLoaded -= this.HandleSessionServiceCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded -= this.HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionUnloading -= this.HandleSessionServiceCompositeSessionUnloading;
            sessionService.CompositeSessionNewDataArrived -= this.HandleSessionServiceOnNewDataArrived;
            sessionService.CompositeSessionParametersChanged -= this.HandleSessionServiceCompositeSessionParametersChanged;
            sessionService.LiveSessionClosed -= this.HandleSessionServiceLiveSessionClosed;

            parameterSetProvider.Disposed -= this.HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed -= this.HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded -= this.HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved -= this.HandleParameterSetProviderParameterControllerRemoved;

            eventFilterService.FilteredEventsAvailable -= this.HandleEventFilterServiceFilteredEventsAvailable;

            waveformConfigurationService.EventTrackingDefinitionSaved -= this.HandleWaveformConfigurationServiceEventTrackingDefinitionSaved;
            waveformConfigurationService.DateNotationSaved -= this.HandleWaveformConfigurationServiceDateNotationSaved;
            waveformConfigurationService.MaximumNumberOfParamtersChanged -= this.HandleWaveformConfigurationServiceMaximumNumberOfParamtersChanged;

            eventFilterProvider.NewFiltersAvailable -= this.HandleEventFilterProviderNewEventFiltersAvailable;

            timebaseHelper.LivePrivateTimebaseIntervalChanged -= this.HandleLivePrivateTimebaseIntervalChanged;

            timebaseValidator.UpdateDataRequestThrottleInterval -= this.HandleUpdateDataRequestThrottleInterval;

            dataRequestsManager.DataResultChanged -= this.HandleDataResultChanged;
            eosDataRequestsManager.EosStatisticsCompleted -= this.HandleEosStatisticCompleted;

            // This event belongs to the view model itself, so its handler is removed here with the
            // service handlers.
            CompositeSessionContainerControllerSet -= this.HandleCompositeSessionContainerControllerSet;

            performanceSettingsProvider.MaximumUpdateIntervalsChanged -= this.HandleMaximumUpdateIntervalsChanged;

            circuitInformationProvider.CircuitInformationRefreshed -= this.HandleCircuitInformationProviderCircuitInformationRefreshed;

            Legend.PrincipleColumnWidthChanged -= this.PrincipleColumnWidthChanged;
        }
        
        /// <summary>
        /// Detaches only the tooltip manager, scene and scene controller handlers, apart from the
        /// service handlers removed in UnsubscribeFromEvents.
        /// </summary>
        private void UnsubscribeFromSceneEvents()
        {
            eventMarkerTooltipManager.PositionChanged -= this.OnToolTipPositionChanged;
            eventMarkerTooltipManager.VisibilityChanged -= this.OnToolTipVisibilityChanged;
            eventMarkerTooltipManager.DataChanged -= this.OnToolTipDataChanged;

            scene.GradientChanged -= this.HandleGradientChanged;
            sceneController.ContextMenuRequested -= this.HandleContextMenuRequested;
            sceneController.MouseInteractionModeChanged -= this.HandleMouseInteractionChanged;
            sceneController.CursorChanged -= this.HandleCursorChanged;
            sceneController.ReferenceCursorStartPointChanged -= this.HandleReferenceCursorStartPointChanged;
        }

        /// <summary>
        /// The lock guards sessionsSubscriptions, so the membership check and the handler removal
        /// happen together with respect to other code taking the same lock.
        /// </summary>
        private void UnsubscribeFromSessionEvents(ICompositeSessionController compositeSession)
        {
            lock(sessionSubscriptionLock)
            {
                // Remove returns true only when the session's identifier was recorded, so handlers
                // are detached once per subscription. A session that was never recorded, or that
                // was already removed, is left untouched.
                if (sessionsSubscriptions.Remove(compositeSession.InstanceIdentifier))
                {
                    compositeSession.ColorPropertyChanged -= this.HandleCompositeSessionControllerColorPropertyChanged;
                    compositeSession.LapsRebuilt -= this.HandleCompositeSessionControllerLapsRebuilt;
                    compositeSession.TimebaseChanged -= this.HandleCompositeSessionTimebaseChanged;
                    compositeSession.OffsetChanged -= this.HandleCompositeSessionOffsetChanged;
                }
            }
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Hands the scene controller the whole current display state and returns through updates
        /// what it reports needing.
        /// </summary>
        private void UpdateController(TimeSpan elapsedTime, IFrameProperties lastRenderedFrameProperties, bool nextFrameInProgress, out UpdateMode updates)
        {
            sceneController.Update(elapsedTime, CompositeSessionContainerController, InGenericXAxisMode, this.xAxisMappingInstance, CursorMode, AllowHistoricReplay, lastRenderedFrameProperties, nextFrameInProgress, CanDrawLeftToRight(), LapDuration, CurrentLapStartTime, this.sceneControllerLapReset, out updates);

            // The lap reset flag is passed in once and then cleared, so exactly one controller
            // update sees each reset.
            if (this.sceneControllerLapReset)
            {
                this.sceneControllerLapReset = false;
            }
        }

        /// <summary>
        /// Lets the data ranges manager move its ranges. When it reports that requests are needed,
        /// the display is invalidated and a fresh round of data requests is made.
        /// </summary>
        private void UpdateDataRanges(TimeSpan elapsedTime)
        {
            this.dataRangesManager.Update(elapsedTime, InGenericXAxisMode, IsComputingTimeDelta, this.dataRequestsManager.ThrottleDataRequestsCurrentInterval, this.SampleCount, this.CanDrawLeftToRight(), this.LapDuration, this.LapDistance, this.CurrentLapStartTime, this.LivePrivateTimebaseGenericInterval, out bool dataRequestsRequired);

            if (dataRequestsRequired)
            {
                scene.InvalidateTheDisplay(false);
                MakeDataRequests(null);
            }

            // This branch uses DrawLeftToRight, not CanDrawLeftToRight. It runs once per lap reset
            // because the flag is cleared afterwards.
            if(this.DrawLeftToRight && this.dataRangesManagerLapReset)
            {
                // The start falls back from the current lap start to the primary session start,
                // and then to 0. For example, a lap start of 1000 with a LapDuration of 90 gives
                // the window 1000 to 1090.
                this.dataRangesManager.CurrentLeftToRightTimebaseStart = this.CurrentLapStartTime ?? CompositeSessionContainerController?.PrimaryCompositeSession?.StartTime ?? default(long);
                this.dataRangesManager.CurrentLeftToRightTimebaseEnd = this.dataRangesManager.CurrentLeftToRightTimebaseStart + LapDuration;
                this.ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();

                this.dataRangesManagerLapReset = false;
            }
        }

        private void UpdateDataRequests(TimeSpan elapsedTime)
        {
            // Advances the data requests manager by the elapsed time in the current x-axis mode.
            this.dataRequestsManager.Update(elapsedTime, InGenericXAxisMode);
        }

        private void UpdateDisplayProperties()
        {
            // Pushes the current view settings, together with the highlighter's alpha and scale
            // values, into the scene. Callers invalidate the display afterwards so the change is
            // drawn.
            scene.UpdateDisplayProperties(
                GridDisplayMode,
                AlignGridYScale,
                ShowEventIndicators,
                ShowDateMarkers,
                ParameterZOrder,
                HighlightMode,
                traceHighlighter.SelectedParametersAlpha,
                traceHighlighter.NonSelectedParametersAlpha,
                traceHighlighter.ScaleFactor,
                CursorMode,
                CursorMinimumPrecision);
        }

        /// <summary>
        /// Returns true only when at least one pool item changed. A null session fails the state
        /// check, so calling with no argument always returns false. A session that is not primary,
        /// is not open, or is seen outside generic x-axis mode also returns false.
        /// </summary>
        private bool UpdateLapMarkerCollectionAndNotifyDisplay(ICompositeSessionController session = null)
        {
            if (session != null && !session.IsPrimary)
            {
                return false;
            }

            if (session?.State != SessionState.Open || !InGenericXAxisMode)
            {
                return false;
            }
            
            var laps = session?.Laps;
            if (laps == null)
            {
                return false;
            }

            // The pool copy is sized to the lap count. If the pool holds a different number of
            // markers, nothing is updated, because indexes would not line up with laps.
            var existingItems = new LapMarker[laps.Count];
            if (lapMarkerPool.GetCopyOfItems(ref existingItems) != laps.Count)
            {
                return false;
            }

            bool lapMarkerPoolUpdated = false;

            for (int i = 0; i < laps.Count; i++)
            {
                var lap = session.Laps[i];
                if (lap == null)
                {
                    continue;
                }

                // An absolute value of 0 is treated as unavailable, and that lap is skipped
                // without changing its marker.
                var lapMarkerAbsoluteNanoValue = this.genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(session, lap.StartTime);
                if (lapMarkerAbsoluteNanoValue == 0)
                {
                    continue;
                }
                // Without an x-axis mapping, the lap's x-axis start value is taken as 0.
                var lapStartXAxisValue = xAxisMappingInstance?.GetLapXAxisStartValue(i) ?? 0;

                // A marker is rewritten when any of its start time, absolute axis value or x-axis
                // start value differs from the freshly computed one.
                if (existingItems[i].LapStartTimeInNs != lap.StartTime ||
                    existingItems[i].LapStartGenericXAxisAbsoluteNanoValue != lapMarkerAbsoluteNanoValue ||
                    existingItems[i].LapXAxisStartValue.IsNot(lapStartXAxisValue))
                {
                    // The flags are ORed together, so a single changed marker marks the whole pool
                    // as updated.
                    lapMarkerPoolUpdated |= lapMarkerPool.UpdateItemToPool(i, lap.StartTime, lapMarkerAbsoluteNanoValue, lapStartXAxisValue);
                    // update pool
                }
            }

            // The scene is told once after the loop, rather than once per changed marker.
            if (lapMarkerPoolUpdated)
            {
                scene.NotifyLapCollectionHasChanged(lapMarkerPool, ShowLapMarkers);
            }

            return lapMarkerPoolUpdated;
        }

        private void UpdateLegendWarningIndicators(bool value)
        {
            // Registration and unregistration use the same owner name, so they pair with each
            // other and not with statistics registered under ShowStatistics.
            Legend.ShowWarningIndicators = value;
            if (value)
            {
                RegisterStatisticLevelOption(Constants.WarningIndicatorPeriodStatisticLevel, Constants.WarningIndicatorPeriodStatisticOption, "LegendShowWarningIndicators");
            }
            else
            {
                UnregisterStatisticLevel(Constants.WarningIndicatorPeriodStatisticLevel, "LegendShowWarningIndicators");
            }
        }
        
        /// <summary>
        /// Property change handler. DebugInfo changes are ignored. Any other property pushes
        /// display properties and invalidates the scene, and a LegendVisible change also refreshes
        /// legend values and raises LegendAvailable.
        /// </summary>
        private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DebugInfo))
            {
                return;
            }

            UpdateDisplayProperties();
            scene.InvalidateTheDisplay(false);
            if (e.PropertyName == nameof(LegendVisible))
            {
                Legend.UpdateParameterValues(CompositeSessionContainerController);
                NotifyPropertyChanged(nameof(LegendAvailable));
            }
        }

        private void UpdateRedrawRequests(TimeSpan elapsedTime, out IFrameProperties lastRenderedFrameProperties, out bool nextFrameInProgress, out UpdateMode updates)
        {
            // The controller is read once, so the same instance supplies both the container
            // argument and the epoch date within this call.
            var compositeSessionContainerController = CompositeSessionContainerController;

            long currentXAxisStartNanoValue;
            long currentXAxisEndNanoValue;
            // Converted x-axis values are reused while the validator's displayed range is
            // unchanged. For example, a display of 0 to 10 on two frames converts once. When
            // either end moves, both ends are converted again and cached with the range they came
            // from.
            if (this.currentDisplayedStartNanoValue == timebaseValidator.DisplayedStartNanoValue && this.currentDisplayedEndNanoValue == timebaseValidator.DisplayedEndNanoValue)
            {
                currentXAxisStartNanoValue = this.currentXAxisStartNanoValue;
                currentXAxisEndNanoValue = this.currentXAxisEndNanoValue;
            }
            else
            {
                currentXAxisStartNanoValue = GetXAxisNanoValue(timebaseValidator.DisplayedStartNanoValue);
                currentXAxisEndNanoValue = GetXAxisNanoValue(timebaseValidator.DisplayedEndNanoValue);
                
                // store
                this.currentXAxisStartNanoValue = currentXAxisStartNanoValue;
                this.currentXAxisEndNanoValue = currentXAxisEndNanoValue;
                this.currentDisplayedStartNanoValue = timebaseValidator.DisplayedStartNanoValue;
                this.currentDisplayedEndNanoValue = timebaseValidator.DisplayedEndNanoValue;
            }

            // When there is no primary session, today's date is passed as the epoch date.
            scene.Update(
                elapsedTime,
                compositeSessionContainerController,
                this.compositeSessionCount,
                this.inOverlayMode,
                this.InGenericXAxisMode,
                currentXAxisStartNanoValue,
                currentXAxisEndNanoValue,
                this.sceneController.ZoomOffset,
                this.sceneController.ZoomSize,
                this.sceneController.MouseInteractionMode,
                this.sceneController.IsReferenceCursorActive,
                CanDrawLeftToRight(),
                LeftToRightGapPercentage,
                CanDrawCircuitStripe(),
                ShowCircuitStripeLabels,
                IsInPrintMode,
                BackgroundColor.ToMediaColor(),
                compositeSessionContainerController?.PrimaryCompositeSession?.SessionEpochDate ?? DateTime.Today,
                out lastRenderedFrameProperties,
                out nextFrameInProgress,
                out updates);
        }

        /// <summary>
        /// Does nothing when the state is unchanged. Otherwise it updates the flag and the legend
        /// mode, then moves statistic registrations or column visibility to match.
        /// </summary>
        private void UpdateReferenceCursorState(bool enabled)
        {
            if (IsReferenceCursorActive == enabled)
            {
                return;
            }

            IsReferenceCursorActive = enabled;
            Legend.IsReferenceCursorMode = enabled;
            if (ShowStatistics)
            {
                // On enabling, Selection is registered unless its option is None or only
                // DisplayInLegend, and the level the reference cursor uses is unregistered.
                // Disabling reverses this, but only when Selection is active.
                if (enabled)
                {
                    var currentOption = GetCurrentStatisticLevelOption(StatisticLevel.Selection);
                    if (currentOption is not (StatisticOption.None or StatisticOption.DisplayInLegend))
                    {
                        UpdateStatisticLevelRegistration(StatisticLevel.Selection, true);
                    }
                    
                    if (this.ReferenceCursorUses != ReferenceCursorStatisticLevel.None)
                    {
                        UpdateStatisticLevelRegistration(GetStatisticLevelFromReferenceCursorStatisticLevel(this.ReferenceCursorUses), false);
                    }
                }
                else
                {
                    if (statisticsManager.IsStatisticLevelActive(StatisticLevel.Selection))
                    {
                        UpdateStatisticLevelRegistration(StatisticLevel.Selection, false);

                        if (ReferenceCursorUses != ReferenceCursorStatisticLevel.None)
                        {
                            UpdateStatisticLevelRegistration(GetStatisticLevelFromReferenceCursorStatisticLevel(this.ReferenceCursorUses), true);
                        }
                    }
                }
            }
            else
            {
                // With statistics hidden, only the default reference cursor columns are shown or
                // hidden.
                SetDefaultReferenceCursorColumnsVisibility(enabled);
            }

            // The distance x-axis assistant is set up lazily, once the scene controller reports an
            // active reference cursor and it is not set up yet.
            if (this.sceneController.IsReferenceCursorActive && !this.isDistanceXAxisAssistantSetup)
            {
                this.SetupDistanceXAxisMappingAssistantForCurrentContainer();
            }
        }
        
        /// <summary>
        /// Toggles hidden state across selected parameters. If all of them are hidden they are
        /// shown; otherwise they are hidden. For example, with A hidden and B visible, hide is true
        /// and only B is passed on. Print mode leaves parameters unchanged.
        /// </summary>
        private void UpdateSelectedParametersHiddenState()
        {
            if (IsInPrintMode)
            {
                return;
            }

            if (parameterSetProvider?.AvailablePrimaryParameterControllers != null)
            {
                var hide = !AllSelectedParametersAreHidden;
                SetHiddenStateForParameters(
                    parameterSetProvider.ParameterSetControllers
                    .SelectMany(parameterSetController => parameterSetController.ParameterControllers)
                    .Where(p => p.IsSelected && (p.IsHidden != hide)).ToList(),
                    hide);
            }
        }

        /// <summary>
        /// Registration depends on ShouldUpdateStatisticLevel, but the selections are updated in
        /// either case. Point updates every level in AllStatisticLevels, and any other level
        /// updates only itself.
        /// </summary>
        private void UpdateStatisticLevelOption(StatisticLevel statisticLevel, StatisticOption option, bool enabled)
        {
            if (ShouldUpdateStatisticLevel(statisticLevel))
            {
                if (enabled)
                {
                    RegisterStatisticLevelOption(statisticLevel, option, nameof(ShowStatistics));
                }
                else
                {
                    UnregisterStatisticLevelOption(statisticLevel, option, nameof(ShowStatistics));
                }
            }

            if (statisticLevel == StatisticLevel.Point)
            {
                foreach (var statLevel in AllStatisticLevels)
                {
                    // Update all levels
                    UpdateUnderlyingStatisticLevelSelections(statLevel, option, enabled);
                }
            }
            else
            {
                // Update the level that has changed
                UpdateUnderlyingStatisticLevelSelections(statisticLevel, option, enabled);
            }
        }

        /// <summary>
        /// A level that is not shared with the reference cursor is set directly. For the shared
        /// level, whichever of Selection and the shared level is live (depending on
        /// IsReferenceCursorActive) gets its state set, and the other only has its selections
        /// updated.
        /// </summary>
        private void UpdateStatisticLevelOptionConsideringReferenceCursorSharing(StatisticLevel statisticLevel, StatisticOption option, bool isChecked, bool isIndirectUpdate, IDictionary<StatisticLevel, StatisticOption> otherUpdatedStatisticLevelOptions)
        {
            var referenceCursorSharedStatisticLevelLocal = referenceCursorSharedStatisticLevel;
            if (statisticLevel != referenceCursorSharedStatisticLevelLocal)
            {
                SetStatisticStateForLevel(statisticLevel, option, isChecked);
            }
            else
            {
                if (IsReferenceCursorActive)
                {
                    // Set both levels to match
                    SetStatisticStateForLevel(StatisticLevel.Selection, option, isChecked);
                    UpdateUnderlyingStatisticLevelSelections(statisticLevel, option, isChecked);
                }
                else
                {
                    // Set both levels to match
                    SetStatisticStateForLevel(statisticLevel, option, isChecked);
                    UpdateUnderlyingStatisticLevelSelections(StatisticLevel.Selection, option, isChecked);
                }

                // Dictionary Add throws on a key already present, so the dictionary passed in must
                // not already hold Selection, nor this level when isIndirectUpdate is set.
                otherUpdatedStatisticLevelOptions.Add(StatisticLevel.Selection, option);
            }

            if (isIndirectUpdate)
            {
                otherUpdatedStatisticLevelOptions.Add(statisticLevel, option);
            }
        }

        private void UpdateStatisticLevelRegistration(StatisticLevel level, bool register)
        {
            if (register)
            {
                // Re-registers the level with whatever option is currently selected for it, under
                // the ShowStatistics owner.
                RegisterStatisticLevelOption(level, GetCurrentStatisticLevelOption(level), nameof(ShowStatistics));
            }
            else
            {
                UnregisterStatisticLevel(level, nameof(ShowStatistics));
            }
        }

        private void UpdateTraceHighlighter(TimeSpan elapsedTime)
        {
            // The highlighter reports whether anything changed. Only then are display properties
            // pushed and the scene invalidated.
            if (this.traceHighlighter.Update(elapsedTime, HighlightMode, (byte)HighlightAlpha, ParameterSetProvider.GetSelectedParameters().Select(x => x.InstanceIdentifier)))
            {
                UpdateDisplayProperties();
                scene.InvalidateTheDisplay(false);
            }
        }
        
        /// <summary>
        /// Options are bit flags. Adding ORs the option in and removing clears its bits; for
        /// example, DisplayInLegend plus X with X removed leaves DisplayInLegend.
        /// </summary>
        private void UpdateUnderlyingStatisticLevelSelections(StatisticLevel statisticLevel, StatisticOption option, bool toAdd)
        {
            var statisticLevelOptions = GetCurrentStatisticLevelOptionSelections();
            if (statisticLevelOptions.TryGetValue(statisticLevel, out var currentOption))
            {
                if (toAdd)
                {
                    currentOption |= option;
                }
                else
                {
                    currentOption &= ~option;
                }

                statisticLevelOptions[statisticLevel] = currentOption;
            }
            else if (toAdd)
            {
                statisticLevelOptions[statisticLevel] = option | StatisticOption.DisplayInLegend;
            }

            SetPropertyValue(statisticLevelOptions, EnabledStatistics);
        }

        /// <summary>
        /// Does nothing in print mode. With a primary session, visuals are rebuilt only if
        /// ShouldDisplayUpdate agrees. Without one, the timebase is marked invalid, pending updates
        /// are cleared and the display is emptied.
        /// </summary>
        private void UpdateVisuals(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (IsInPrintMode)
            {
                return;
            }

            if (IsPrimaryCompositeSessionAvailable(compositeSessionContainerController))
            {
                if (ShouldDisplayUpdate())
                {
                    SetXAxisMapping(this.xAxisMappingAdapter);

                    SetupCircuitStripe();

                    ValidateTimebaseAndResendAllDataToControl(compositeSessionContainerController);
                }
            }
            else
            {
                timebaseValidator.SetTimebaseIsValid(false);

                ClearPendingUpdates();
                scene.ClearTheDisplay();
            }
        }

        /// <summary>
        /// Chooses the range to validate, then resends all data only if the validator accepts it.
        /// </summary>
        private void ValidateTimebaseAndResendAllDataToControl(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                return;
            }

            long start = 0, end = 0;
            // An open session in tail mode follows the live end. In left-to-right mode the window
            // comes from the data ranges manager; otherwise it is one LivePrivateTimebaseInterval
            // back from the timebase end.
            if (CompositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Open &&
                compositeSessionContainerController.PannerState() == PanningState.TailMode)
            {
                if (CanDrawLeftToRight())
                {
                    start = this.dataRangesManager.CurrentLeftToRightTimebaseStart;
                    end = this.dataRangesManager.CurrentLeftToRightTimebaseEnd;
                }
                else
                {
                    end = CompositeSessionContainerController.PrimaryCompositeSession.Timebase.End;
                    start = end - LivePrivateTimebaseInterval;

                    // Reset the timebase start/end to the default if invalid
                    if (!InGenericXAxisMode && start < 0)
                    {
                        start = CompositeSessionContainerController.PrimaryCompositeSession.StartTime;
                        end = start + LivePrivateTimebaseInterval;
                    }
                }
            }
            else
            {
                // A closed session, or a panner not in tail mode, uses the session's own timebase
                // unchanged.
                start = CompositeSessionContainerController.PrimaryCompositeSession.Timebase.Start;
                end = CompositeSessionContainerController.PrimaryCompositeSession.Timebase.End;
            }

            timebaseValidator.ValidateTimebase(compositeSessionContainerController, compositeSessionContainerController.PrimaryCompositeSession, displayCache, IsComputingTimeDelta, dataRequestsManager.ThrottleDataRequestsCurrentInterval, InGenericXAxisMode, start, end, SampleCount, true, CanDrawLeftToRight(), LapDistance, LivePrivateTimebaseGenericInterval);

            // An invalid timebase stops here, so no data is resent and the left-to-right window is
            // not reset.
            if (!timebaseValidator.TimebaseIsValid)
            {
                return;
            }

            ResendAllDataToControl(compositeSessionContainerController.PrimaryCompositeSession);
            ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();
        }
        #endregion

        #region IAutomationRangeValueControl Implementation
        /// <summary>
        ///     Gets a list of legend parameters.
        /// </summary>
        public IReadOnlyList<LegendItem> GetLegendParameters()
        {
            return Legend.GetLegendItems(false);
        }
        #endregion

        #region IAutomationServiceProvider<IWaveformDisplayService> Members

        /// <summary>
        /// The automation service is created on the first call and stored in the field. Later calls
        /// return that same instance.
        /// </summary>
        public IWaveformDisplayService GetImplementation()
        {
            return this.waveformDisplayAutomationService ?? (this.waveformDisplayAutomationService = new WaveformDisplayAutomationService(this));
        }
        #endregion
    }
}
