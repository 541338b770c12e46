/*
 * Reacts to signals, key input and configuration events for a waveform display: statistics
 * visibility, rainbow and trace visibility toggles, the reference cursor, zoom undo, zoom box and
 * zoom steps, and x-axis mapping completion. It also builds the context-menu commands, registers
 * statistic levels, creates the end-of-session statistics manager, issues data requests, steps the
 * cursor between samples, and spreads per-set statistic flags. Most handlers work on the shared
 * sceneController, scene and CompositeSessionContainerController, and talk to other displays
 * through SignalBus. Zoom undo is split between displays: the sender names the display that made
 * the zoom, and each receiver checks whether that display is itself. MakeDataRequests uses the
 * eosDataRequestsManager that InitialiseEosStatisticsManager creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Text;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRequests;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using ZenteRix.Plugins.WaveformDisplay.Views.Enums;
using ZenteRix.Api.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, IPrintableDisplayViewModel, ISessionValidator, IAutomationRangeValueControl, IDroppable, IKeyHandlingSupported, IUpdateable, IStatisticsSettings, IDockableDisplay, IDisplayPrivateTimeBase, IXAxisMappingConsumer, IAutomationServiceProvider<IWaveformDisplayService>
    {
        #region Event Handlers
        /// <summary>
        /// Applies an incoming statistics payload level by level, collecting every change into one
        /// dictionary. It then re-broadcasts those changes as a new StatisticsChanged signal with
        /// this view model as the source.
        /// </summary>
        private void HandleStatisticsChanged(StatisticsChanged payload)
        {
            // Filled by UpdateStatisticLevelOptionConsideringReferenceCursorSharing, which
            // receives it as its last argument; its contents decide whether a signal is sent at
            // the end.
            var changePayload = new Dictionary<StatisticLevel, StatisticOption>();

            var show = payload.Data.IsEnabled;
            foreach (var statisticsPayloadKey in payload.Data.Statistics.Keys)
            {
                // A ReferenceCursor entry is not applied to its own level. Its option is pushed
                // onto the display's other statistic levels instead.
                if (statisticsPayloadKey == StatisticLevel.ReferenceCursor)
                {
                    var statisticsModel = payload.Data.Statistics[StatisticLevel.ReferenceCursor];

                    var otherCursorStatistics = Statistics.Statistics.Where(s => s.StatisticLevel != StatisticLevel.ReferenceCursor);
                    foreach (var otherCursorStatistic in otherCursorStatistics)
                    {
                        // Levels already in the requested show state are skipped, so only real
                        // differences reach the update helper and the change dictionary.
                        if (GetStatisticStateForLevel(otherCursorStatistic.StatisticLevel, statisticsModel) != show)
                        {
                            UpdateStatisticLevelOptionConsideringReferenceCursorSharing(otherCursorStatistic.StatisticLevel, statisticsModel, show, true, changePayload);
                        }
                    }

                    // Skips the direct update below, so the ReferenceCursor level itself is never
                    // set through this path.
                    continue;
                }

                var statisticLevelOption = payload.Data.Statistics[statisticsPayloadKey];

                UpdateStatisticLevelOptionConsideringReferenceCursorSharing(statisticsPayloadKey, statisticLevelOption, show, false, changePayload);
            }

            // A payload that changes nothing sends no further signal, so unchanged input ends
            // here.
            if (changePayload.Any())
            {
                SignalBus.Send(new StatisticsChanged(new StatisticsChangedPayload(this, InstanceIdentifier, payload.Data.IsEnabled, changePayload)));
            }
        }

        /// <summary>
        /// Sets rainbow mode on the matching composite session, redraws with legend data, and
        /// resyncs the cached properties of that session's parameters. It is ignored in print mode.
        /// </summary>
        private void HandleToggleRainbowMode(ToggleRainbowMode toggleRainbowMode)
        {
            if (IsInPrintMode) { return; }

            var compositeSession = CompositeSessions.FirstOrDefault(c => c.Key == toggleRainbowMode.CompositeSessionKey);

            // An unknown session key changes no session, but the redraw and cache sync below still
            // run.
            if (compositeSession != null)
            {
                compositeSession.RainbowModeEnabled = toggleRainbowMode.IsRainbowModeEnabled;
            }

            scene.InvalidateTheDisplay(sendLegendData: true);
            // Only parameter controllers of the toggled composite session are resynced; other
            // sessions keep their cached state.
            foreach (var availableParameterController in parameterSetProvider.AvailableParameterControllers.Where(d => d.CompositeSessionKey == toggleRainbowMode.CompositeSessionKey))
            {
                parameterPropertyCache.SyncParameterWithCache(availableParameterController);
            }
        }
        
        /// <summary>
        /// Flips the reference cursor, but only on a display whose set number equals the active
        /// display's set number. Example: active display in set 2, this display in set 2, cursor
        /// off: it is turned on; a display in set 1 does nothing.
        /// </summary>
        private void HandleToggleReferenceMode(object sender, KeyInputInfo inputInfo)
        {
            var setNumberActive = activeDisplayManager.GetActiveDisplay().CompositeSessionContainerController.SetNumber;
            if (CompositeSessionContainerController != null)
            {
                if (CompositeSessionContainerController.SetNumber.Equals(setNumberActive))
                {
                    UpdateReferenceCursorState(!sceneController.IsReferenceCursorActive);
                }
            }
        }

        /// <summary>
        /// Mirrors the rainbow toggle for trace visibility. Here the parameter cache is synced
        /// before the display is invalidated, so the redraw reads the synced state.
        /// </summary>
        private void HandleTraceVisibilityMode(ToggleTraceVisibility toggleTraceVisibility)
        {
            if (IsInPrintMode) { return; }

            var compositeSession = CompositeSessions.FirstOrDefault(c => c.Key == toggleTraceVisibility.CompositeSessionKey);

            if (compositeSession != null)
            {
                compositeSession.TraceVisibility = toggleTraceVisibility.IsTraceVisibilityModeEnabled;
            }

            foreach (var availableParameterController in parameterSetProvider.AvailableParameterControllers.Where(d => d.CompositeSessionKey == toggleTraceVisibility.CompositeSessionKey))
            {
                parameterPropertyCache.SyncParameterWithCache(availableParameterController);
            }
            scene.InvalidateTheDisplay(sendLegendData: true);
        }
        
        /// <summary>
        /// The key command and the menu entry share the same undo-all routine.
        /// </summary>
        private void HandleUndoAllZoomCommand(object arg1, KeyInputInfo arg2)
        {
            UndoAllZooms();
        }

        private void HandleUndoAllZoomFromMenu(UndoZoomBox undoZoomBox)
        {
            UndoAllZooms();
        }

        /// <summary>
        /// The display that made the zoom unwinds its whole zoom history. Every other display
        /// receiving the signal simply resets its zoom, so all displays end up unzoomed.
        /// </summary>
        private void HandleUndoAllZooms(UndoAllZooms payload)
        {
            if (InstanceIdentifier.Equals(payload.WaveformIdentifier))
            {
                sceneController.UndoZoom(all: true);
            }
            else
            {
                sceneController.ResetZoom();
            }
        }

        /// <summary>
        /// Only the display that made the latest zoom undoes one step; all other displays ignore
        /// the signal.
        /// </summary>
        private void HandleUndoLastZoom(UndoLastZoom payload)
        {
            if (InstanceIdentifier.Equals(payload.WaveformIdentifier))
            {
                sceneController.UndoZoom(all: false);
            }
        }

        /// <summary>
        /// Sends the identifier of the display behind the newest zoom in the primary session's
        /// history, so that display performs the undo. CanUndoZoom guards Last(), which throws on
        /// an empty history.
        /// </summary>
        private void HandleUndoZoomCommand(object sender, KeyInputInfo inputInfo)
        {
            if (CanUndoZoom())
            {
                SignalBus.Send(new UndoLastZoom(CompositeSessionContainerController.PrimaryCompositeSession.ZoomHistory.Last().OriginatingDisplayIdentifier));
            }
        }

        /// <summary>
        /// For undo-all, the first history entry's originating display is named, that is the
        /// display of the earliest zoom; HandleUndoAllZooms then undoes everything there and resets
        /// the rest. The menu command's CanUndoZoom check keeps First() and Last() off an empty
        /// history.
        /// </summary>
        private void HandleUndoZoomCommandFromContextMenu(bool undoAll)
        {
            if (undoAll)
            {
                SignalBus.Send(new UndoAllZooms(CompositeSessionContainerController.PrimaryCompositeSession.ZoomHistory.First().OriginatingDisplayIdentifier));
            }
            else
            {
                SignalBus.Send(new UndoLastZoom(CompositeSessionContainerController.PrimaryCompositeSession.ZoomHistory.Last().OriginatingDisplayIdentifier));
            }
        }
        
        /// <summary>
        /// Stores the new throttle interval and requests data at once, so the change takes effect
        /// without waiting for the next trigger.
        /// </summary>
        private void HandleUpdateDataRequestThrottleInterval(object sender, int interval)
        {
            dataRequestsManager.ThrottleDataRequestsCurrentInterval = interval;
            MakeDataRequests();
        }

        /// <summary>
        /// Caches the saved date notation so later formatting does not query the service again.
        /// </summary>
        private void HandleWaveformConfigurationServiceDateNotationSaved(object sender, EventArgs e)
        {
            dateNotation = waveformConfigurationService.GetDateNotation();
        }

        private void HandleWaveformConfigurationServiceEventTrackingDefinitionSaved(object sender, EventArgs e)
        {
            eventTrackingDefinition = waveformConfigurationService.GetEventTrackingDefinition();
        }

        private void HandleWaveformConfigurationServiceMaximumNumberOfParamtersChanged(object sender, ValueChangedEventArgs<int> e)
        {
            SetMaximumNumberOfParameters(e.NewValue);
        }

        /// <summary>
        /// After the x-axis mapping setup completes, revalidates the timebase and resends all data.
        /// It does this only when display processing may run and the display is in generic x-axis
        /// mode. The controller is read once so both the check and the resend use the same
        /// instance.
        /// </summary>
        private void HandleXAxisMappingInstanceMappingSetupComplete(object sender, EventArgs e)
        {
            var compositeSessionContainerController = CompositeSessionContainerController;

            if(!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            if (!InGenericXAxisMode) { return; }

            ValidateTimebaseAndResendAllDataToControl(compositeSessionContainerController);
        }

        /// <summary>
        /// Zooms only when a zoom box has been drawn, that is when the extents are not Empty. The
        /// context menu is closed first.
        /// </summary>
        private void HandleZoomBoxCommand(object arg1, KeyInputInfo arg2)
        {
            if (sceneController.ZoomExtents != GraphicsRectangle.Empty)
            {
                IsContextMenuOpen = false;
                sceneController.ZoomIntoZoomBox();
            }
        }

        /// <summary>
        /// Only the active display switches into zoom mode when the zoom box mode status changes.
        /// </summary>
        private void HandleZoomBoxModeActiveStatusChanged(ZoomBoxModeActiveStatusChanged payload)
        {
            if (!IsActive) { return; }

            sceneController.SetZoomMode();
        }

        /// <summary>
        /// Keyboard zoom applies only to the display under the mouse, so the other displays stay
        /// unchanged.
        /// </summary>
        private void HandleZoomInCommand(object arg1, KeyInputInfo arg2)
        {
            if (sceneController.IsMouseOver)
            {
                sceneController.ZoomIn(false);
            }
        }

        private void HandleZoomOutCommand(object arg1, KeyInputInfo arg2)
        {
            if (sceneController.IsMouseOver)
            {
                sceneController.ZoomOut(false);
            }
        }
        #endregion Event Handlers
        #region Private Methods
        /// <summary>
        /// Creates the context-menu commands. Copy legend, copy selected legend, delete, hide and
        /// deselect have CanExecute checks. Undo zoom ignores its bool argument and uses
        /// CanUndoZoom. All other commands can always execute.
        /// </summary>
        private void InitialiseCommands()
        {
            ContextMenuCopyLegendCommand = new DelegateCommand(ExecuteCopyLegendCommand, CanExecuteCopyLegendCommand);
            ContextMenuCopyLegendSelectedCommand = new DelegateCommand(ExecuteCopyLegendSelectedCommand, CanExecuteCopyLegendSelectedCommand);
            
            ContextMenuZoomCommand = new DelegateCommand(ExecuteZoomCommandFromContextMenu);
            ContextMenuShowEventFiltersCommand = new DelegateCommand(ExecuteShowEventFiltersCommand);
            ContextMenuShowMaskedEventsCommand = new DelegateCommand(ExecuteShowMaskedEventsCommand);
            ContextMenuZoomBoxCommand = new DelegateCommand(ExecuteZoomBoxCommandFromContextMenu);
            ContextMenuUndoZoomCommand = new DelegateCommand<bool>(HandleUndoZoomCommandFromContextMenu, b => CanUndoZoom());
            ContextMenuCursorCommand = new DelegateCommand<CursorMode>(HandleCursorCommandContextMenu);
            ContextMenuCycleXAxisModesCommand = new DelegateCommand(ExecuteCycleXAxisMappingsFromContextMenu);
            ContextMenuSetXAxisMappingCommand = new DelegateCommand<IXAxisMappingAdapter>(ExecuteSetXAxisMappingCommandFromContextMenu);
            ContextMenuDeleteParametersCommand = new DelegateCommand(ExecuteDeleteParameters, CanExecuteDeleteParameters);
            ContextMenuHideParametersCommand = new DelegateCommand(ExecuteHideParameters, CanExecuteHideParameters);
            ContextMenuReferenceCursorCommand = new DelegateCommand(ExecuteToggleReferenceCursor);
            ContextMenuShowDockingAreaCommand = new DelegateCommand(ShowDockingArea);
            ContextMenuShowStatisticsCommand = new DelegateCommand(ToggleShowStatistics);
            ContextMenuShowStatisticsDeltaCommand = new DelegateCommand(ToggleShowStatisticsDelta);
            ContextMenuShowStatisticsMeanCommand = new DelegateCommand(ToggleShowStatisticsMean);
            ContextMenuShowStatisticsMinCommand = new DelegateCommand(ToggleShowStatisticsMin);
            ContextMenuShowStatisticsMaxCommand = new DelegateCommand(ToggleShowStatisticsMax);
            ContextMenuShowStatisticsStdDevCommand = new DelegateCommand(ToggleShowStatisticsStdDev);
            ContextMenuZeroTimeDifferenceCommand = new DelegateCommand(SetZeroDifferenceTime);
            ContextMenuDragCompositeSessionOffsetCommand = new DelegateCommand<ICompositeSessionController>(ExecuteDragCompositeSessionOffsetCommand);
            ContextMenuShowScatterplotCommand = new DelegateCommand(ExecuteShowScatterplotCommand);
            DeselectAllCommand = new DelegateCommand<DeselectSource>(ExecuteDeselectAllCommand, CanDeselectAll);
        }
        
        /// <summary>
        /// Registers the selected statistic levels, skipping those with option None, when
        /// statistics are shown. While the reference cursor is active, the level mapped from
        /// ReferenceCursorUses is skipped. While it is inactive, the ReferenceCursor level is
        /// skipped. Warning indicators are registered on their own, whatever ShowStatistics is.
        /// </summary>
        private void InitialiseStatisticsManager()
        {
            if (ShowStatistics)
            {
                foreach (var statisticLevelOption in GetCurrentStatisticLevelOptionSelections().Where(x => x.Value != StatisticOption.None))
                {
                    if (IsReferenceCursorActive)
                    {
                        if (ReferenceCursorUses != ReferenceCursorStatisticLevel.None && statisticLevelOption.Key == GetStatisticLevelFromReferenceCursorStatisticLevel(ReferenceCursorUses))
                        {
                            // dont register if the reference cursor is active otherwise double registration
                        }
                        else
                        {
                            RegisterStatisticLevelOption(statisticLevelOption.Key, statisticLevelOption.Value, nameof(ShowStatistics));
                        }
                    }
                    else
                    {
                        if (statisticLevelOption.Key == StatisticLevel.ReferenceCursor)
                        {
                            // dont register as it is controlled by the mode
                        }
                        else
                        {
                            RegisterStatisticLevelOption(statisticLevelOption.Key, statisticLevelOption.Value, nameof(ShowStatistics));
                        }
                    }
                }
            }
            else
            {
                // With statistics hidden but the reference cursor active, only the default
                // reference cursor columns are made visible; no levels are registered.
                if (IsReferenceCursorActive)
                {
                    SetDefaultReferenceCursorColumnsVisibility(true);
                }
            }

            if (LegendShowWarningIndicators)
            {
                // Registered under the LegendShowWarningIndicators name, separate from the
                // statistics registrations made under ShowStatistics.
                RegisterStatisticLevelOption(Constants.WarningIndicatorPeriodStatisticLevel, Constants.WarningIndicatorPeriodStatisticOption, nameof(LegendShowWarningIndicators));
            }
        }

        /// <summary>
        /// Creates the end-of-session data requests manager from the display's services, subscribes
        /// to its completion event, and then pushes the current generic x-axis mode and the
        /// retrieval flag into it.
        /// </summary>
        private void InitialiseEosStatisticsManager()
        {
            eosDataRequestsManager = new EosDataRequestsManager(
                circuitInformationProvider,
                circuitService,
                componentResolver,
                CompositeSessionContainerController,
                displayCache,
                parameterSetProvider,
                performanceSettingsProvider,
                sessionService,
                statisticsController,
                timebaseValidator,
                xAxisMappingsController,
                Logger,
                SignalBus,
                InGenericXAxisMode);

            eosDataRequestsManager.EosStatisticsCompleted += HandleEosStatisticCompleted;
            eosDataRequestsManager.UpdateInGenericXAxisMode(InGenericXAxisMode);
            eosDataRequestsManager.ShouldRetrieveData = ShouldRetrieveData;
        }

        /// <summary>
        /// Treats a missing container controller as no primary session, so callers need no separate
        /// null check.
        /// </summary>
        private bool IsPrimaryCompositeSessionAvailable(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController == null)
            {
                return false;
            }
            
            return compositeSessionContainerController.IsPrimaryCompositeSessionAvailable();
        }
        
        /// <summary>
        /// Opens display properties only on an active display with no active child display, and
        /// only on the instance whose identifier matches the key input's ViewModelId.
        /// </summary>
        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            if (!Display.IsActive || Display.Displays.Any(d => d.IsActive))
            {
                return;
            }

            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName);
            }
        }

        /// <summary>
        /// Reads the saved time-difference settings, passing StartOfLap and false as the values to
        /// use for the start and visibility.
        /// </summary>
        private void LoadTimeDiffSettings()
        {
            TimeDiffStart = GetPropertyValue(TimeDiffStart.StartOfLap, nameof(TimeDiffStart));
            TimeDiffVisible = GetPropertyValue(false, nameof(TimeDiffVisible));
        }

        /// <summary>
        /// Does nothing until isInitialised is set. A null controller falls back to the current
        /// CompositeSessionContainerController. Sample and end-of-session requests are then made
        /// against the same controller.
        /// </summary>
        private void MakeDataRequests(ICompositeSessionContainerController compositeSessionContainerController = null)
        {
            if (!isInitialised)
            {
                return;
            }

            if (compositeSessionContainerController == null)
            {
                compositeSessionContainerController = CompositeSessionContainerController;
            }

            dataRequestsManager.MakeDataRequests(compositeSessionContainerController);
            eosDataRequestsManager.MakeEosDataRequests(compositeSessionContainerController);
        }

        /// <summary>
        /// Requests data for the parameter set controllers at once using
        /// timebaseValidator.RequestData. Unlike MakeDataRequests, it has no isInitialised check
        /// and makes no end-of-session requests.
        /// </summary>
        private void MakeDataRequestsNow(ICompositeSessionContainerController compositeSessionContainerController = null)
        {
            dataRequestsManager.MakeDataRequestsForParameterSetControllersNow(timebaseValidator.RequestData);
        }

        /// <summary>
        /// Requests the parameter sets' sample data again, after a parameter set was added from outside the display.
        /// </summary>
        internal void RefreshSampleData()
        {
            MakeDataRequestsNow(CompositeSessionContainerController);
        }

        /// <summary>
        /// Ignored on an inactive display. The move is scheduled on the task pool so the key
        /// handler returns at once.
        /// </summary>
        private void MoveToNextSample(object sender, KeyInputInfo keyInputInfo)
        {
            if (!Display.IsActive)
            {
                return;
            }

            Scheduler.Schedule(DispatcherSchedulerProvider.TaskPool, () => MoveToSample(false));
        }

        private void MoveToPreviousSample(object sender, KeyInputInfo keyInputInfo)
        {
            if (!Display.IsActive)
            {
                return;
            }

            Scheduler.Schedule(DispatcherSchedulerProvider.TaskPool, () => MoveToSample(true));
        }

        /// <summary>
        /// Moves the primary session's cursor to the neighbouring sample of the primary parameter
        /// controllers. It does nothing when processing is gated, while panning, or when there are
        /// no primary controllers.
        /// </summary>
        private void MoveToSample(bool moveToPrevious)
        {
            var compositeSessionContainerController = CompositeSessionContainerController;
            if(!ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            // don't do anything if panning
            if (compositeSessionContainerController.PannerState() == PanningState.Panning)
            {
                return;
            }

            if (parameterSetProvider?.AvailablePrimaryParameterControllers == null || parameterSetProvider.AvailablePrimaryParameterControllers.Count == 0)
            {
                return;
            }
            
            SampleDirection direction = SampleDirection.Forward;
            if (moveToPrevious)
            {
                direction = SampleDirection.Backward;
            }

            var point = compositeSessionContainerController.PrimaryCompositeSession.Point;
            var nextCursorPoint = GetNextCursorPoint(parameterSetProvider.AvailablePrimaryParameterControllers, point, direction);
            // long.MaxValue means no point was found. A second search with the extra false
            // argument is tried; if that also returns long.MaxValue, the cursor stays where it is.
            if (nextCursorPoint == long.MaxValue)
            {
                nextCursorPoint = GetNextCursorPoint(parameterSetProvider.AvailablePrimaryParameterControllers, point, direction, false);
                if (nextCursorPoint == long.MaxValue)
                {
                    // no reason left to continue.
                    return;
                }
            }
            compositeSessionContainerController.PrimaryCompositeSession.SetPoint(nextCursorPoint);
        }
        
        /// <summary>
        /// In debug mode, shows the graphics subsystem, the data-retrieval rate and the refresh
        /// rate, each rate being one over the minimum interval in seconds, rounded. Example: 50 ms
        /// gives 1 / 0.05 = 20. The renderer statistics follow on the next line.
        /// </summary>
        private void OnRenderingStatisticsChanged(object sender, IRenderingStatistics statistics)
        {
            if (ShowDebug)
            {
                var dataRetrivalSampleRate = Math.Round(1.0 / dataRequestsManager.DataRequestsMaximumUpdateInterval.TotalSeconds, 0);
                var displayRefreshSampleRate = Math.Round(1.0 / scene.DisplayRefreshMaximumUpdateInterval.TotalSeconds, 0);

                var informationBuilder = new StringBuilder();
                informationBuilder.AppendLine(
                    $"{GraphicsRenderer.SwapChain.SwapChainSubSystem}:{dataRetrivalSampleRate}:{displayRefreshSampleRate}");
                informationBuilder.Append(statistics.ToString());
                DebugInfo = informationBuilder.ToString();
            }
        }

        /// <summary>
        /// The three tooltip handlers forward the event marker's data, position and visibility to
        /// the popup view model, which owns the tooltip's display.
        /// </summary>
        private void OnToolTipDataChanged(object sender, EventMarkerDataChangedEventArgs eventArgs)
        {
            EventMarkerPopupViewModel.Data = eventArgs.Data;
        }

        private void OnToolTipPositionChanged(object sender, EventMarkerPositionChangedEventArgs eventArgs)
        {
            EventMarkerPopupViewModel.PlacementRectangle = eventArgs.Position;
        }

        private void OnToolTipVisibilityChanged(object sender, EventMarkerVisibilityChangedEventArgs eventArgs)
        {
            EventMarkerPopupViewModel.WantToOpen = eventArgs.Visibility;
        }

        /// <summary>
        /// Copies the triggering parameter's WeightedStatistics flag onto every parameter
        /// controller in its set. Statistics are refreshed only if at least one controller changed.
        /// Example: three controllers, two already matching: one is updated and one refresh
        /// follows.
        /// </summary>
        private void ParameterSetControllerWeightedStatisticsChanged(object sender, ParameterControllerEventArgs e)
        {
            if (e.ParameterSetController == null)
            {
                return;
            }

            var weightedStatistics = e.Parameter.WeightedStatistics;
            var changes = false;
            foreach (var parameterController in e.ParameterSetController.ParameterControllers)
            {
                if (parameterController.WeightedStatistics != weightedStatistics)
                {
                    parameterController.WeightedStatistics = weightedStatistics;
                    changes = true;
                }
            }

            if (changes)
            {
                // The x-axis mapping instance is passed only in generic x-axis mode; otherwise
                // default is passed.
                statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : default, e.ParameterSetController, true);
            }
        }

        /// <summary>
        /// Same pattern as the weighted-statistics handler, applied to the IsDifference flag: every
        /// controller in the set takes the triggering parameter's value, and statistics are
        /// refreshed only if any controller changed.
        /// </summary>
        private void ParameterSetControllerIsDifferenceChanged(object sender, ParameterControllerEventArgs e)
        {
            if (e.ParameterSetController == null)
            {
                return;
            }

            var isDifference = e.Parameter.IsDifference;
            var changes = false;
            foreach (var parameterController in e.ParameterSetController.ParameterControllers)
            {
                if (parameterController.IsDifference != isDifference)
                {
                    parameterController.IsDifference = isDifference;
                    changes = true;
                }
            }

            if (changes)
            {
                statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : default, e.ParameterSetController, true);
            }
        }
        #endregion Private Methods
    }
}
