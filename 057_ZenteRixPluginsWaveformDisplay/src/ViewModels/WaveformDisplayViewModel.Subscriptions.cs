/*
 * Connects the waveform display view model to sessions, the scene, the signal bus and
 * configuration services, and prepares the lap and axis state that those handlers rely on.
 * Service, scene, container and per-session events are attached by separate methods. Per-session
 * subscriptions are tracked by instance identifier under a lock, so a session is attached once,
 * and UnsubscribeFromAllSessionsAndContainer detaches the current container and its sessions
 * again. SetXAxisMapping replaces the mapping instance, moves the setup-complete handler to it,
 * pushes it to the axis assistant, timebase helper, parameter provider, request manager and
 * time-delta controller, clears the display cache and resends data. Statistics toggles flip an
 * option on a level, mirror it onto the reference cursor when the two share state, and announce
 * the change on the signal bus.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Filter;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Zoom;
using ZenteRix.Api.Data.XAxisMapping;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Api;
using ZenteRix.Graphics.Api;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using ZenteRix.Plugins.WaveformDisplay.Views;

#nullable enable

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, ISessionValidator, IAutomationRangeValueControl
    {
        #region Methods

        /// <summary>
        /// Works out the values used when drawing left to right: lap distance from the resolved
        /// circuit, lap duration from a reference lap, and the lap start times. Both distance and
        /// duration are the source value scaled by FivePercent and truncated to long.
        /// </summary>
        private void SetupLapDuration()
        {
            // With left-to-right drawing off, LapDistance, LapDuration, the lap start times and
            // the request manager's IsLeftToRight flag all keep their earlier values.
            if (!DrawLeftToRight)
            {
                return;
            }

            IList<CircuitResolutionErrors> errors = new List<CircuitResolutionErrors>();

            // Circuit resolution uses the global resolution mode when UseGlobalCircuitDefinition
            // is set, otherwise this display's own CircuitDefinition. If resolution fails,
            // LapDistance keeps its previous value, and the collected errors are not read again
            // here.
            if (circuitInformationProvider.TryGetCircuitForCompositeSession(CompositeSessionContainerController?.PrimaryCompositeSession, UseGlobalCircuitDefinition ? CircuitInformationProvider.GlobalCircuitResolutionMode : CircuitDefinition, out var circuitData, ref errors))
            {
                // The null-forgiving operator depends on the Try method having returned true.
                LapDistance = (long)(circuitData!.Circuit.Distance * FivePercent);
            }

            // Default the lap time to one minute and 35 seconds.
            var lapTime = TimeSpan.FromSeconds(95).ToNanoseconds();

            // This lap collection is also used for the fastest-lap lookup below, which runs even
            // when the count check fails.
            var laps = CompositeSessionContainerController?.PrimaryCompositeSession?.Laps;

            // There's at least one lap.
            if (laps != null && laps.Count > 1)
            {
                // Lap collection returns 'unknown/unfinished/unknown' lap with the lowest possible value.
                var lastLapNumber = laps.Last().Number;

                // Last but one lap. Make sure it is the same lap that would be used for correction
                // in HandleXAxisMappingInstanceMappingSetupComplete.
                var lap = laps.LastOrDefault(l => l.IsSignificantLap && l.Number < lastLapNumber);

                // If no significant lap numbered below the last one exists, or that lap has no
                // time, the 95 second default stays in place.
                if (lap != null)
                {
                    if (lap.LapTime.HasValue)
                    {
                        lapTime = (long)(lap.LapTime.Value * FivePercent);
                    }
                }
            }

            // The fastest-lap overlay is assigned after the previous-lap choice, so it wins
            // whenever a fastest lap with a time exists. Otherwise the value from the earlier step
            // is kept.
            if (LeftToRightOverlay == Models.LeftToRightOverlay.FastestLap)
            {
                var lap = laps?.FirstOrDefault(l => l.IsFastest);

                if (lap != null)
                {
                    if (lap.LapTime.HasValue)
                    {
                        lapTime = (long)(lap.LapTime.Value * FivePercent);
                    }
                }
            }

            // LapDuration is assigned before the start times are derived and before the request
            // manager flag is set, which happens last.
            LapDuration = lapTime;

            SetupLapStartingTimesForLeftToRight(CompositeSessionContainerController);

            dataRequestsManager.IsLeftToRight = CanDrawLeftToRight();
        }

        /// <summary>
        /// Sets CurrentLapStartTime to the start of the last lap in the collection and
        /// PreviousLapStartTime to the start of the last lap numbered below it. With the
        /// fastest-lap overlay, the fastest lap's start replaces the previous lap's start. Does
        /// nothing when there is no lap collection.
        /// </summary>
        private void SetupLapStartingTimesForLeftToRight(ICompositeSessionContainerController? compositeSessionContainerController)
        {
            var laps = compositeSessionContainerController?.PrimaryCompositeSession?.Laps;
            if (laps == null)
            {
                return;
            }

            var currentLap = laps.LastOrDefault();
            CurrentLapStartTime = currentLap?.StartTime;

            // When currentLap is null, the lifted comparison against a null number is false for
            // every lap, so previousLap is null too.
            var previousLap = laps.LastOrDefault(l => l.Number < currentLap?.Number);
            // Fallback chain: previous lap start, then current lap start, then session start, then
            // 0. For example, a collection with one lap starting at 1000 has no earlier lap, so
            // both start times become 1000.
            PreviousLapStartTime = previousLap?.StartTime ?? CurrentLapStartTime ?? CompositeSessionContainerController?.PrimaryCompositeSession?.StartTime ?? 0;

            if (LeftToRightOverlay == Models.LeftToRightOverlay.FastestLap)
            {
                // Takes the last lap flagged as fastest. If none is flagged, the previous-lap
                // value set above remains.
                var fastestLap = laps.LastOrDefault(l => l.IsFastest);

                if (fastestLap != null)
                {
                    PreviousLapStartTime = fastestLap.StartTime;
                }
            }
        }

        /// <summary>
        /// Skipped in print mode. Otherwise it schedules the legend column refresh on the
        /// dispatcher, raises the LegendAvailable notification, and syncs each available parameter
        /// controller into the parameter property cache.
        /// </summary>
        private void SetupParameters()
        {
            if (IsInPrintMode)
            {
                return;
            }

            Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () => { Legend.RefreshColumns(); });

            NotifyPropertyChanged(nameof(LegendAvailable));

            foreach (var paramController in parameterSetProvider.AvailableParameterControllers)
            {
                parameterPropertyCache.SyncParameterWithCache(paramController);
            }
        }

        /// <summary>
        /// Sets the x axis mapping to the specified adapter.  If the adapter's name is not a valid mapping, uses the default mapping.
        /// </summary>
        /// <param name="xAxisMappingAdapter">The adapter to use for the x axis mapping</param>
        private void SetXAxisMapping(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            // The requested adapter is stored first so the controller lookup below uses it. It is
            // overwritten with the default mapping when the lookup does not match.
            this.xAxisMappingAdapter = xAxisMappingAdapter;

            if (xAxisMappingInstance != null)
            {
                // Detaching from the outgoing instance keeps its setup-complete event from
                // reaching this view model after replacement. It also prevents a second attachment
                // if the lookup returns the same instance.
                xAxisMappingInstance.MappingSetupComplete -= HandleXAxisMappingInstanceMappingSetupComplete;
            }

            xAxisMappingInstance = xAxisMappingsController.GetXAxisMappingInstanceFor(this.xAxisMappingAdapter, CompositeSessionContainerController);

            // If the mapping instance found was null or not the mapping we asked for, we'll use the default.
            if (xAxisMappingInstance == null || xAxisMappingInstance.MappingName != xAxisMappingAdapter.Name)
            {
                // The fallback pairs the default instance with the default adapter, so the stored
                // adapter and the stored instance stay consistent.
                xAxisMappingInstance = defaultXAxisMappingInstance;

                this.xAxisMappingAdapter = xAxisMappingsController.DefaultXAxisMapping;
            }

            xAxisMappingInstance.MappingSetupComplete += HandleXAxisMappingInstanceMappingSetupComplete;

            genericXAxisAssistant.UpdateInstance(xAxisMappingInstance);

            // Any mapping whose name is not exactly "Time" puts the display into generic x axis
            // mode.
            InGenericXAxisMode = !xAxisMappingInstance.MappingName.Equals("Time");

            timebaseHelper.SetInGenericXAxisMode(InGenericXAxisMode, CompositeSessionContainerController);

            XAxisMappingInstanceName = xAxisMappingInstance.MappingName;

            // The cache is cleared once the new mapping is known, so cached content from the
            // previous mapping is not reused.
            displayCache.ClearCache();

            ParameterSetProvider.SetXAxisMappingInstance(xAxisMappingInstance);

            dataRequestsManager.XAxisMappingInstance = xAxisMappingInstance;

            var compositeSessionContainerController = CompositeSessionContainerController;

            // The time-delta controller is notified before the processing check, so it follows the
            // new mapping even when no data is resent.
            timeDeltaController.OnAxisMappingChanged(xAxisMappingInstance);

            // Every piece of mapping state above is already updated; returning here skips only the
            // data resend and the statistics refresh.
            if (!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            ValidateTimebaseAndResendAllDataToControl(compositeSessionContainerController);

            if (StatisticsActive)
            {
                // The statistics refresh passes the mapping instance only in generic mode and null
                // for time mode, matching how the statistics managers are called elsewhere.
                statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, true);
            }
        }

        /// <summary>
        /// Without a primary session, nothing changes and no redraw is requested.
        /// </summary>
        private void SetZeroDifferenceTime()
        {
            var selectedSession = CompositeSessionContainerController?.PrimaryCompositeSession;

            if (selectedSession == null)
            {
                return;
            }

            // When no selection is made, the primary session point and zero differences are equal. 
            displayCache.TimeDeltaProcessor.FromCursorPoint = selectedSession.Point;

            // Call the same from the scene, which results in refreshing and rendering the required.
            scene.InvalidateTheDisplay(false);
        }

        /// <summary>
        /// All four conditions must hold. A missing scene, disposal, retrieval being switched off
        /// or a shutdown in progress each blocks updates.
        /// </summary>
        private bool ShouldDisplayUpdate()
        {
            return scene != null && !IsDisposed && ShouldRetrieveData && !shutDownInProgress;
        }

        /// <summary>
        /// The reference cursor level also requires the reference cursor to be active. Every other
        /// level depends only on ShowStatistics.
        /// </summary>
        private bool ShouldUpdateStatisticLevel(StatisticLevel level)
        {
            if (level == StatisticLevel.ReferenceCursor)
            {
                return ShowStatistics && IsReferenceCursorActive;
            }

            return ShowStatistics;
        }

        private void ShowDockingArea()
        {
            ShowDockingAreaEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// True for any option other than None and Range, so a level showing only a range, or
        /// nothing, counts as having no selected options.
        /// </summary>
        private bool StatisticLevelHasUnderlyingSelectedOptions(StatisticLevel level)
        {
            var option = GetCurrentStatisticLevelOption(level);

            return option != StatisticOption.None && option != StatisticOption.Range;
        }

        /// <summary>
        /// Attaches handlers to application-wide services and to this view model's own
        /// container-set event. Container, per-session and scene events are attached by the other
        /// subscribe methods.
        /// </summary>
        private void SubscribeToEvents()
        {
            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayManagerActiveDisplayChanged;

            sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            sessionService.CompositeSessionUnloading += HandleSessionServiceCompositeSessionUnloading;
            sessionService.CompositeSessionNewDataArrived += HandleSessionServiceOnNewDataArrived;
            sessionService.CompositeSessionParametersChanged += HandleSessionServiceCompositeSessionParametersChanged;
            sessionService.LiveSessionClosed += HandleSessionServiceLiveSessionClosed;

            parameterSetProvider.Disposed += HandleParameterSetProviderDisposed;
            parameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            parameterSetProvider.ParameterControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            parameterSetProvider.ParameterControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;

            eventFilterService.FilteredEventsAvailable += HandleEventFilterServiceFilteredEventsAvailable;
            waveformConfigurationService.EventTrackingDefinitionSaved += HandleWaveformConfigurationServiceEventTrackingDefinitionSaved;
            waveformConfigurationService.DateNotationSaved += HandleWaveformConfigurationServiceDateNotationSaved;
            waveformConfigurationService.MaximumNumberOfParamtersChanged += HandleWaveformConfigurationServiceMaximumNumberOfParamtersChanged;
            eventFilterProvider.NewFiltersAvailable += HandleEventFilterProviderNewEventFiltersAvailable;

            timebaseHelper.LivePrivateTimebaseIntervalChanged += HandleLivePrivateTimebaseIntervalChanged;
            timebaseValidator.UpdateDataRequestThrottleInterval += HandleUpdateDataRequestThrottleInterval;
            dataRequestsManager.DataResultChanged += HandleDataResultChanged;

            CompositeSessionContainerControllerSet += HandleCompositeSessionContainerControllerSet;

            performanceSettingsProvider.MaximumUpdateIntervalsChanged += HandleMaximumUpdateIntervalsChanged;

            circuitInformationProvider.CircuitInformationRefreshed += HandleCircuitInformationProviderCircuitInformationRefreshed;
        }

        /// <summary>
        /// Attaches tooltip, gradient, context menu, interaction mode, cursor and reference cursor
        /// handlers. It dereferences scene and sceneController, so both must be assigned before it
        /// is called.
        /// </summary>
        private void SubscribeToSceneEvents()
        {
            eventMarkerTooltipManager.PositionChanged += OnToolTipPositionChanged;
            eventMarkerTooltipManager.VisibilityChanged += OnToolTipVisibilityChanged;
            eventMarkerTooltipManager.DataChanged += OnToolTipDataChanged;

            scene.GradientChanged += HandleGradientChanged;
            sceneController.ContextMenuRequested += HandleContextMenuRequested;
            sceneController.MouseInteractionModeChanged += HandleMouseInteractionChanged;
            sceneController.CursorChanged += HandleCursorChanged;
            sceneController.ReferenceCursorStartPointChanged += HandleReferenceCursorStartPointChanged;
        }

        /// <summary>
        /// Skipped in print mode. Container events are attached whenever a container is given,
        /// while session events are attached only when a primary composite session is available.
        /// </summary>
        private void SubscribeToSessionControllerEvents(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (IsInPrintMode)
            {
                return;
            }

            if (compositeSessionContainerController != null)
            {
                compositeSessionContainerController.PannerStateChanged += HandleCompositeSessionContainerControllerPannerStateChanged;
                compositeSessionContainerController.PrimaryCompositeSessionTimebaseChanged += HandlePrimarySessionTimebaseChanged;
                compositeSessionContainerController.PrimaryCompositeSessionChanged += HandlePrimarySessionChanged;
            }

            if (IsPrimaryCompositeSessionAvailable(compositeSessionContainerController) && compositeSessionContainerController != null)
            {
                // Subscribe to all sessions.
                foreach (var s in compositeSessionContainerController.CompositeSessions)
                {
                    SubscribeToSessionEvents(s);
                }
            }
        }

        /// <summary>
        /// Null sessions are ignored. The identifier set, guarded by sessionSubscriptionLock, makes
        /// repeated calls for the same session no-ops, even across threads.
        /// </summary>
        private void SubscribeToSessionEvents(ICompositeSessionController? compositeSession)
        {
            if (compositeSession == null)
            {
                return;
            }

            var primarySessionChanged = false;

            lock (sessionSubscriptionLock)
            {
                // Sessions are keyed by InstanceIdentifier, so two controller objects with the
                // same identifier share one subscription entry.
                if (!sessionsSubscriptions.Contains(compositeSession.InstanceIdentifier))
                {
                    sessionsSubscriptions.Add(compositeSession.InstanceIdentifier);

                    compositeSession.ColorPropertyChanged += HandleCompositeSessionControllerColorPropertyChanged;
                    compositeSession.LapsRebuilt += HandleCompositeSessionControllerLapsRebuilt;
                    compositeSession.TimebaseChanged += HandleCompositeSessionTimebaseChanged;
                    compositeSession.OffsetChanged += HandleCompositeSessionOffsetChanged;

                    var compositeSessionContainerController = CompositeSessionContainerController;

                    if (compositeSessionContainerController?.PrimaryCompositeSession != null &&
                        compositeSession.InstanceIdentifier == compositeSessionContainerController.PrimaryCompositeSession.InstanceIdentifier)
                    {
                        primarySessionChanged = true;
                    }
                }
            }

            // The flag is captured inside the lock but acted on after it. It is raised only when
            // the session newly subscribed here is the primary one.
            if (primarySessionChanged)
            {
                // Request the lap collection on next iteration.
                lapCollectionRequiresUpdate = true;
            }
        }

        /// <summary>
        /// Each signal handler is registered through Disposables, chaining one AddSubscription per
        /// signal type on SignalBus.
        /// </summary>
        private void SubscribeToSignals()
        {
            Disposables
                .AddSubscription<AutoScaleChanged>(SignalBus, HandleAutoScaleChanged)
                .AddSubscription<DistributeChanged>(SignalBus, HandleDistributionChanged)
                .AddSubscription<HideDisplayCursor>(SignalBus, HandleHideWaveformCursor)
                .AddSubscription<WaveformCursorModeChanged>(SignalBus, HandleCursorModeChanged)
                .AddSubscription<SetWaveformAllowHistoricReplay>(SignalBus, HandleSetAllowHistoricReplay)
                .AddSubscription<SelectedEventsMasked>(SignalBus, HandleSelectedEventsMasked)
                .AddSubscription<SelectedEventsUnMasked>(SignalBus, HandleSelectedEventsUnMasked)
                .AddSubscription<ToggleRainbowMode>(SignalBus, HandleToggleRainbowMode)
                .AddSubscription<DragSessionOffsetStart>(SignalBus, HandleDragSessionOffsetStart)
                .AddSubscription<DragSessionOffsetEnd>(SignalBus, HandleDragSessionOffsetEnd)
                .AddSubscription<UndoZoomBox>(SignalBus, HandleUndoAllZoomFromMenu)
                .AddSubscription<ToggleTraceVisibility>(SignalBus, HandleTraceVisibilityMode)
                .AddSubscription<ZoomBoxModeActiveStatusChanged>(SignalBus, HandleZoomBoxModeActiveStatusChanged)
                .AddSubscription<SetXAxisMapping>(SignalBus, HandleSetAxisMapping)
                .AddSubscription<UndoAllZooms>(SignalBus, HandleUndoAllZooms)
                .AddSubscription<UndoLastZoom>(SignalBus, HandleUndoLastZoom)
                .AddSubscription<SecondarySessionCompareLapChanged>(SignalBus, HandleSecondarySessionCompareLapChanged)
                .AddSubscription<SecondarySessionOffsetChanged>(SignalBus, HandleSecondarySessionOffsetChanged)
                .AddSubscription<ReferenceCursorStartPointDragged>(SignalBus, HandleReferenceCursorStartPointDragged);
        }

        /// <summary>
        /// Only changes to Visible are forwarded, re-raised as TimeDiffVisible; other property
        /// changes are ignored.
        /// </summary>
        private void TimeDeltaController_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TimeDeltaController.Visible))
            {
                NotifyPropertyChanged(nameof(TimeDiffVisible));
            }
        }

        private void ToggleShowStatistics()
        {
            ShowStatistics = !ShowStatistics;
        }

        /// <summary>
        /// Has no effect while statistics are hidden. It reads the current state for the level and
        /// option, writes the inverse to that level and to any level sharing state with the
        /// reference cursor, and sends one signal listing every level changed. For example, if the
        /// reference cursor shares level A and Max is off on A, toggling Max on A turns on Max for
        /// both A and ReferenceCursor, and the payload carries true with {A: Max, ReferenceCursor:
        /// Max}.
        /// </summary>
        private void ToggleShowStatistics(StatisticLevel level, StatisticOption option)
        {
            if (ShowStatistics)
            {
                var currentValue = GetStatisticStateForLevel(level, option);
                // referenceCursorSharedStatisticLevel is None when the reference cursor shares no
                // level, which suppresses the second mirroring branch.
                var rcLevel = referenceCursorSharedStatisticLevel;
                var levels = new Dictionary<StatisticLevel, StatisticOption> { { level, option } };

                if (rcLevel == level)
                {
                    SetStatisticStateForLevel(StatisticLevel.ReferenceCursor, option, !currentValue);

                    // notify that both levels need to update
                    levels.Add(StatisticLevel.ReferenceCursor, option);
                }

                if (level == StatisticLevel.ReferenceCursor && rcLevel != StatisticLevel.None)
                {
                    SetStatisticStateForLevel(rcLevel, option, !currentValue);

                    // notify that both levels need to update
                    levels.Add(rcLevel, option);
                }

                SetStatisticStateForLevel(level, option, !currentValue);

                // Notify the payload's levels updated
                SignalBus.Send(new StatisticsChanged(new StatisticsChangedPayload(this, InstanceIdentifier, !currentValue, levels)));
            }
        }

        /// <summary>
        /// This and the four wrappers below toggle a single option on the level chosen by
        /// GetContextMenuAndShortCutKeyStatisticLevel.
        /// </summary>
        private void ToggleShowStatisticsDelta()
        {
            ToggleShowStatistics(GetContextMenuAndShortCutKeyStatisticLevel(), StatisticOption.Delta);
        }

        private void ToggleShowStatisticsMax()
        {
            ToggleShowStatistics(GetContextMenuAndShortCutKeyStatisticLevel(), StatisticOption.Max);
        }

        private void ToggleShowStatisticsMean()
        {
            ToggleShowStatistics(GetContextMenuAndShortCutKeyStatisticLevel(), StatisticOption.Mean);
        }

        private void ToggleShowStatisticsMin()
        {
            ToggleShowStatistics(GetContextMenuAndShortCutKeyStatisticLevel(), StatisticOption.Min);
        }

        private void ToggleShowStatisticsStdDev()
        {
            ToggleShowStatistics(GetContextMenuAndShortCutKeyStatisticLevel(), StatisticOption.StandardDeviation);
        }

        /// <summary>
        /// The null-forgiving operators and First() assume that CanUndoZoom only returns true when
        /// the primary session has at least one zoom history entry. The signal carries that first
        /// entry's originating display identifier.
        /// </summary>
        private void UndoAllZooms()
        {
            if (CanUndoZoom())
            {
                SignalBus.Send(new UndoAllZooms(CompositeSessionContainerController!.PrimaryCompositeSession!.ZoomHistory.First().OriginatingDisplayIdentifier));
            }
        }

        /// <summary>
        /// The owner defaults to the literal name "ShowStatistics" and is passed to the statistics
        /// manager with the level.
        /// </summary>
        private void UnregisterStatisticLevel(StatisticLevel level, string owner = nameof(ShowStatistics))
        {
            statisticsManager.Unregister(GetAllStatisticsConsciousParameterControllers(), owner, level);
        }

        /// <summary>
        /// Unlike the level-only overload, this also passes the container and, only in generic
        /// mode, the mapping instance, along with the specific option.
        /// </summary>
        private void UnregisterStatisticLevelOption(StatisticLevel level, StatisticOption option, string owner = nameof(ShowStatistics))
        {
            statisticsManager.Unregister(CompositeSessionContainerController, InGenericXAxisMode ? xAxisMappingInstance : null, GetAllStatisticsConsciousParameterControllers(), owner, level, option);
        }

        /// <summary>
        /// Reverses the container and session subscriptions for whichever container is current at
        /// the moment of the call. It unsubscribes each session before detaching the container's
        /// own events, and does nothing when no container is set.
        /// </summary>
        private void UnsubscribeFromAllSessionsAndContainer()
        {
            var container = CompositeSessionContainerController;

            if (container != null)
            {
                foreach (var session in container.CompositeSessions)
                {
                    UnsubscribeFromSessionEvents(session);
                }

                container.PannerStateChanged -= HandleCompositeSessionContainerControllerPannerStateChanged;
                container.PrimaryCompositeSessionTimebaseChanged -= HandlePrimarySessionTimebaseChanged;
                container.PrimaryCompositeSessionChanged -= HandlePrimarySessionChanged;
            }
        }

        #endregion
    }
}
