/*
 * Refreshes the waveform display's view-model state after a frame renders or when the session,
 * laps, cursors, x-axis mapping or circuit data change. PostUpdates reads a set of UpdateMode
 * flags and the last rendered trace area, then passes work on to scene re-initialisation,
 * sample-count and timebase revalidation, redraws, legend and cursor updates, and a scheduled
 * circuit stripe refresh. Most data paths first check ShouldDisplayProcessingExecute, then resend
 * or request data and invalidate the scene. Fields such as lastRenderedFrameBorder,
 * lapCollectionRequiresUpdate, sceneRequiresRefresh, circuitStripeUpdateRequired and
 * isDistanceXAxisAssistantSetup carry state from one call to the next. Circuit stripe setup needs
 * the distance x-axis assistant, and sets it up the first time it is needed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Windows;

using ActiproSoftware.Windows.Controls.Grids;
using Autofac;
using SELNEVO.Core;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Input;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using System.Windows.Media;
using ZenteRix.Api.Plugins;
using ZenteRix.Plugins.WaveformDisplay.Automation;
using System.Windows.Interop;
using ZenteRix.Graphics.Api;
using ZenteRix.Automation.Api;
using System.ComponentModel.Composition;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, IStatisticsSettings
    {
        /// <summary>
        /// Each flag is tested on its own, so one call can run several actions. Scene
        /// re-initialisation comes first, so the steps after it work on a scene rebuilt from the
        /// current view-model properties.
        /// </summary>
        private void PostUpdates(IFrameProperties lastRenderedFrameProperties, UpdateMode updates)
        {
            if (updates.HasFlag(UpdateMode.SceneInitialisation))
            {
                ReInitialiseSceneFromViewModel();
            }
            // With no frame properties or border, size handling is skipped and the stored trace
            // area keeps its previous value.
            if (lastRenderedFrameProperties?.Border != null)
            {
                // Both change flags are computed before lastRenderedFrameBorder is overwritten.
                // The field is then always replaced, so the next call compares against this frame.
                bool widthChanged = (lastRenderedFrameBorder.Width != lastRenderedFrameProperties.Border.TraceArea.Width);
                bool heightChanged = (lastRenderedFrameBorder.Height != lastRenderedFrameProperties.Border.TraceArea.Height);
                lastRenderedFrameBorder = lastRenderedFrameProperties.Border.TraceArea;
                // Width wins over height. A width change revalidates and resends all data, which
                // covers the redraw as well. Example: 800x300 to 800x400 only requests a height
                // redraw, while 800x300 to 1000x400 only sets the sample count to 1000.
                if (widthChanged)
                {
                    // The trace area width becomes the sample count, one sample per horizontal
                    // unit. A zero or negative width is ignored by the callee.
                    SetSamplesRequiredCountFromView(lastRenderedFrameBorder.Width);
                }
                else if (heightChanged)
                {
                    RequestRedrawDueToHeightChange();
                }
            }
            if (updates.HasFlag(UpdateMode.LegendValues))
            {
                Legend.UpdateParameterValues(CompositeSessionContainerController);
            }
            if (updates.HasFlag(UpdateMode.UpdateReferenceColumn))
            {
                // ReferenceColumnOn is read only when UpdateReferenceColumn is also set. Otherwise
                // the reference column stays as it is.
                if (updates.HasFlag(UpdateMode.ReferenceColumnOn))
                    legendConfiguration.EnableReferenceColumn();
                else
                    legendConfiguration.DisableReferenceColumn();
            }
            if (updates.HasFlag(UpdateMode.CursorValue))
            {
                // If there is no container or no primary session, the null-conditional chain
                // passes a null epoch date.
                sceneController.UpdateCursorValue(dateNotation, CompositeSessionContainerController?.PrimaryCompositeSession?.SessionEpochDate);
            }
            if (updates.HasFlag(UpdateMode.CircuitStripe))
            {
                // The circuit stripe refresh goes through the scheduler on the task pool instead
                // of running inline in this call.
                Scheduler.Schedule(DispatcherSchedulerProvider.TaskPool, RefreshCircuitStripe);
            }
        }

        /// <summary>
        /// Only the "Name" and "Unit" columns are tracked. The string switch is ordinal and
        /// case-sensitive, so any other column name, or a different casing, is ignored.
        /// </summary>
        private void PrincipleColumnWidthChanged(object sender, LegendColumnWidthEventArgs e)
        {
            switch (e.ColumnName)
            {
                case "Name":
                    NameColumnWidth = e.Width;
                    break;

                case "Unit":
                    UnitColumnWidth = e.Width;
                    break;

                default:
                    return;
            }
        }

        private void ProcessNewXAxisMapping(IXAxisMappingAdapter mapping)
        {
            // The mapping is applied first, so the gradient cursor refresh and any receivers of
            // the signal see the new mapping.
            SetXAxisMapping(mapping);
            if (CursorMode == CursorMode.Gradient)
            {
                scene.RefreshGradientCursor();
            }
            SignalBus.Send(new XAxisMappingChanged());
        }

        /// <summary>
        /// The lap marker pool is reused: its insert index is reset and it is refilled with each
        /// non-null lap. A non-primary session returns before any reset. A null session still
        /// resets the pool and notifies the scene, with no laps added.
        /// </summary>
        private void RebuildLapMarkerCollectionAndNotifyDisplay(ICompositeSessionController session = null)
        {
            if (session != null && !session.IsPrimary)
                return;
            lapMarkerPool.ResetInsertIndex();
            if (session?.Laps != null)
            {
                for (int i = 0; i < session.Laps.Count; i++)
                {
                    ILap lap = session.Laps[i];
                    if (lap != null)
                    {
                        // In time mode the axis nano value stays 0. It is only resolved in generic
                        // x-axis mode.
                        long startTimeNanoSeconds = 0;

                        if (InGenericXAxisMode)
                        {
                            startTimeNanoSeconds = genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(session, lap.StartTime);

                            // A zero from the assistant means the lap start could not be placed on
                            // the generic axis.
                            if (startTimeNanoSeconds == 0)
                            {
                                bool lapIsFirstInTimebase = i == 0;
                                bool triggerSourceIsLocal = lap.TriggerSource != TriggerSource.Unknown && lap.TriggerSource != TriggerSource.Live;

                                // Only the first lap, with a trigger source other than Unknown or
                                // Live, while left-to-right drawing is possible, falls back to the
                                // validator's left-to-right timebase start time.
                                bool leftToRightEnabledForFirstLapInTimebase = lapIsFirstInTimebase && triggerSourceIsLocal && CanDrawLeftToRight();

                                if (leftToRightEnabledForFirstLapInTimebase)
                                {
                                    startTimeNanoSeconds = genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(session, timebaseValidator.LeftToRightTimebaseStartTime);
                                }
                                else
                                {
                                    // Any other unresolved lap marks the collection for a later
                                    // rebuild, and is still added this time with a start value of
                                    // 0.
                                    lapCollectionRequiresUpdate = true;

                                    if (IsLive)
                                    {
                                        // The latest lap is the last index but never index 0.
                                        // Example: with 5 laps, i == 4 qualifies; with a single
                                        // lap, i == 0 never sets sceneRequiresRefresh.
                                        bool lapIsLatest = i > 0 && i == session.Laps.Count - 1;

                                        if (lapIsLatest)
                                        {
                                            sceneRequiresRefresh = true;
                                        }
                                    }
                                }
                            }
                        }

                        string lapName = lap.Name;
                        // Fastest laps get an "f" suffix unless the name already ends in lowercase
                        // "f" (ordinal match). Example: "Lap 3" becomes "Lap 3f", "Lap 3f" stays
                        // the same, and "Lap 3F" becomes "Lap 3Ff".
                        if (lap.IsFastest && !lap.Name.EndsWith("f", StringComparison.Ordinal))
                        {
                            lapName = lap.Name + "f";
                        }

                        // The x-axis start value is looked up by lap index and is 0 when there is
                        // no mapping instance.
                        lapMarkerPool.AddItemToPool(lap.StartTime, startTimeNanoSeconds, lapName, xAxisMappingInstance?.GetLapXAxisStartValue(i) ?? 0);
                    }
                }
            }

            // The scene is notified even when no markers were added. ShowLapMarkers is passed on
            // with the pool.
            scene.NotifyLapCollectionHasChanged(lapMarkerPool, ShowLapMarkers);
        }

        private void RefreshCircuitStripe()
        {
            bool isPreview = this.CompositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.Preview;
            // isPanned is true only for a primary session in Preview state whose panner is in
            // Inspect. A live or missing session always gives false.
            bool isPanned = isPreview && this.CompositeSessionContainerController?.PannerState() == PanningState.Inspect;

            // The first argument is true in time mode and false in generic x-axis mode.
            timebaseValidator.RefreshCircuitStripeOffsets(!InGenericXAxisMode, CompositeSessionContainerController?.PrimaryCompositeSession, isPanned);
        }

        private void RefreshCursorMode()
        {
            Legend.UpdateCursorMode(CursorMode);
        }

        private void RefreshReferenceCursorState()
        {
            var container = CompositeSessionContainerController;
            // With no container or no primary session, the reference cursor is forced off.
            if (container == null || !IsPrimaryCompositeSessionAvailable(container))
            {
                UpdateReferenceCursorState(false);
                return;
            }

            bool refCursorEnabled = container.PrimaryCompositeSession.IsReferenceCursorEnabled;

            UpdateReferenceCursorState(refCursorEnabled);

            // The start point is pushed only when the cursor is enabled. A disabled cursor keeps
            // whatever start point the scene controller last held.
            if (refCursorEnabled)
            {
                sceneController.SetReferenceCursorStartPoint(container.PrimaryCompositeSession.ReferencePoint);
            }
        }

        private void RefreshSessionData(CompositeSessionKey compositeSessionKey, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
        {
            // Only refreshes that name this display's container act. Refreshes for other
            // containers are ignored.
            if (compositeSessionContainerIdentifier == CompositeSessionContainerController.InstanceIdentifier)
            {
                // Order matters here. The session's cached data is cleared and the display
                // invalidated, queued updates are dropped, and only then are fresh data requests
                // made, so pending work from before the clear is not applied afterwards.
                displayCache.ClearSessionParameterData(compositeSessionKey);
                scene.InvalidateTheDisplay(true);
                ClearPendingUpdates();
                MakeDataRequests(null);
            }
        }

        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.CycleXAxisMappingInstance, CycleXAxisMappingInstance, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetXAxisMappingInstanceAllDisplays, CycleXAxisMappingInstanceAndUpdateAllWorkbookDisplaysToMatch, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetXAxisMappingInstancePageDisplays, CycleXAxisMappingInstanceAndUpdateAllPageDisplaysToMatch, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties, false);

            // The two sample-stepping commands are the only ones in this list registered with true
            // as the last argument.
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.MoveToNextSample, MoveToNextSample, true);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.MoveToPreviousSample, MoveToPreviousSample, true);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectHiddenCursor, HandleSelectHiddenCursor, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.CancelZoomBox, HandleCancelZoomBox, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectValueCursor, HandleSelectValueCursor, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectCrosshairCursor, HandleSelectCrosshairCursor, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectGradientCursor, HandleSelectGradientCursor, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.HideShowTrace, HandleHideShowTrace, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.DeleteTrace, HandleDeleteTrace, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowScatterplot, HandleShowScatterplot, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowStatistics, HandleShowStatistics, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.StatisticsDelta, HandleShowDeltaStatistics, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.StatisticsMin, HandleShowMinimumStatistics, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.StatisticsMax, HandleShowMaximumStatistics, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.StatisticsMean, HandleShowMeanStatistics, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.StatisticsStdDev, HandleShowStdDevStatistics, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ZoomIn, HandleZoomInCommand, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ZoomOut, HandleZoomOutCommand, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.UndoZoom, HandleUndoZoomCommand, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.UndoAllZoom, HandleUndoAllZoomCommand, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ZoomBox, HandleZoomBoxCommand, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ToggleReferenceMode, HandleToggleReferenceMode, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDockingArea, HandleShowDockingArea, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetZeroTimeReference, HandleSetZeroTimeReferenceCommand, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDebug, HandleShowDebug, false);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.CopyLegend, HandleCopyLegendCommand, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectAll, HandleSelectAllCommand, false);

            // Print and print preview use the single-display registration, and their lambdas
            // ignore the sender and event arguments.
            keyHandlingService.RegisterSingleDisplayKeyInputHandler(InputCommandId.Print, (s, e) => ExecuteSystemPrintDialogCommand(), false);
            keyHandlingService.RegisterSingleDisplayKeyInputHandler(InputCommandId.PrintPreview, (s, e) => ExecutePrintCommand(), false);
        }

        private void RegisterStatisticLevelOption(StatisticLevel level, StatisticOption option, string owner = "ShowStatistics")
        {
            // The x-axis mapping instance is passed only in generic x-axis mode. In time mode null
            // is passed. The owner defaults to "ShowStatistics".
            statisticsManager.Register(CompositeSessionContainerController, InGenericXAxisMode ? xAxisMappingInstance : null, GetAllStatisticsConsciousParameterControllers(), owner, level, option);
        }

        private void ReInitialiseSceneFromViewModel()
        {
            // Display properties and event filters are always re-applied. The print-mode event
            // filters run after the view-model values are set.
            UpdateDisplayProperties();

            eventRetrievalAndVisibility.InitialiseValuesFromViewModel(MaskEventsAll, MaskEventsHigh, MaskEventsMedium, MaskEventsLow, ShowEventIndicators);
            ApplyEventFiltersForPrintMode();

            var session = CompositeSessionContainerController;
            // Timebase validation and the data resend are skipped when display processing should
            // not execute.
            if (!ShouldDisplayProcessingExecute(session))
                return;

            ValidateTimebaseAndResendAllDataToControl(session);
        }

        private void ReloadSavedXAxisMappingInstance()
        {
            // A saved name of "Time" leaves the current mapping alone. Otherwise the first mapping
            // whose name matches exactly is applied, and no match also leaves the mapping
            // unchanged.
            string mapping = XAxisMappingInstanceName;
            if (mapping == "Time")
            {
                return;
            }
            foreach (var m in xAxisMappingsController.XAxisMappings)
            {
                if (m.Name == mapping)
                {
                    SetXAxisMapping(m);
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike a width change, a height change only invalidates the scene. The sample count is
        /// not changed and no timebase revalidation runs.
        /// </summary>
        private void RequestRedrawDueToHeightChange()
        {
            var session = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(session))
                return;

            scene.InvalidateTheDisplay(false);
        }

        private void ResendAllDataToControl(ICompositeSessionController session)
        {
            var container = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(container))
                return;
            // The session argument is only checked for null. The steps below work on the
            // container.
            if (session == null)
                return;
            CheckIfOverlayModeHasChanged();
            SendBackgroundImageVarsToDisplayControl();
            // Marks the lap markers for a rebuild after data is resent.
            lapCollectionRequiresUpdate = true;
            Legend.UpdateParameterValues(CompositeSessionContainerController);
            // The parameter property cache is not synced in print mode.
            if (!IsInPrintMode)
            {
                parameterPropertyCache.SyncAllParameters(parameterSetProvider, container);
            }
            sceneController.SendPointDataToDisplayControl(container, InGenericXAxisMode);

            // The scene is invalidated before new data requests are made, so it redraws from the
            // point data just sent.
            scene.InvalidateTheDisplay(false);
            MakeDataRequests(null);
        }

        /// <summary>
        /// Does nothing unless left-to-right drawing is possible. Example in time mode:
        /// PreviousLapStartTime 10e9 and LapDuration 90e9 give an end of 100e9 ns.
        /// </summary>
        private void ResetLeftToRightTimebaseAndRequestPreviousTimebaseData()
        {
            if (!CanDrawLeftToRight())
                return;
            long startTimeNanoSeconds = PreviousLapStartTime;
            long endTimeNanoSeconds = PreviousLapStartTime + LapDuration;
            if (InGenericXAxisMode)
            {
                if (this.CompositeSessionContainerController?.PrimaryCompositeSession != null)
                {
                    // In generic x-axis mode with a primary session, the end time comes from the
                    // lap distance measured from the previous lap start instead of from
                    // LapDuration.
                    endTimeNanoSeconds = genericXAxisAssistant.GetTimeFromRelativeDistance(this.CompositeSessionContainerController.PrimaryCompositeSession, LapDistance, PreviousLapStartTime);
                }
            }
            timebaseValidator.SetLeftToRightOverlayLapDataRequest(startTimeNanoSeconds, startTimeNanoSeconds, endTimeNanoSeconds, !InGenericXAxisMode, false);
            dataRequestsManager.MakeLeftToRightDataRequests(this.CompositeSessionContainerController);
            // After the requests are made, the start and end values are overwritten with the
            // current left-to-right range. That range, not the computed one, is what gets
            // validated.
            dataRangesManager.GetCurrentLeftToRightTimeRange(this.CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode, out startTimeNanoSeconds, out endTimeNanoSeconds);
            timebaseValidator.ValidateTimebase(this.CompositeSessionContainerController, this.CompositeSessionContainerController?.PrimaryCompositeSession, displayCache, false, dataRequestsManager.ThrottleDataRequestsCurrentInterval, InGenericXAxisMode, startTimeNanoSeconds, endTimeNanoSeconds, SampleCount, true, CanDrawLeftToRight(), LapDistance, LivePrivateTimebaseGenericInterval);
        }

        private void ResetSceneAndReferenceCursor()
        {
            // Print mode keeps its zoom and reference cursor state.
            if (IsInPrintMode)
                return;
            sceneController.ResetZoom();
            // Only a flag is set here, so the reference cursor refresh happens later.
            refreshReferenceCursorStateRequired = true;
        }

        private void ResetUnderlyingStatisticLevelSelections(StatisticLevel level)
        {
            // Re-applies the level's current option with false as the last argument, putting the
            // underlying selections back in line with it.
            UpdateUnderlyingStatisticLevelSelections(level, GetCurrentStatisticLevelOption(level), false);
        }

        private void SendBackgroundImageVarsToDisplayControl()
        {
            // The logger and signal bus are handed over together with the image settings, and the
            // display is then invalidated so the change shows.
            scene.SetBackgroundImageVars(BackgroundImagePath, ShowBackgroundImage, BackgroundImageOffsetLeft, BackgroundImageOffsetTop, Logger, SignalBus);
            scene.InvalidateTheDisplay(false);
        }

        private void SetDefaultReferenceCursorColumnsVisibility(bool visible)
        {
            // Visible registers the Session level with the Reference option under
            // "ShowStatistics". Hidden unregisters the Session level for that owner. The legend is
            // updated in both cases.
            if (visible)
                RegisterStatisticLevelOption(StatisticLevel.Session, StatisticOption.Reference, "ShowStatistics");
            else
                UnregisterStatisticLevel(StatisticLevel.Session, "ShowStatistics");
            Legend.SetDefaultReferenceCursorColumnsVisibility(visible);
        }

        private void SetGradientCursorMultiplier(double gradient, long xAxisStartNanoValue, long xAxisEndNanoValue)
        {
            double xAxisRangeValue = 0;
            var session = CompositeSessionContainerController?.PrimaryCompositeSession;
            // With no primary session the legend multiplier is left unchanged.
            if (session == null)
                return;
            // In generic mode the range is in mapping units, taken from the absolute axis values
            // at both timestamps. In time mode nanoseconds are converted to seconds. Example: 2e9
            // to 5e9 ns gives 3 s, so a gradient of 6 gives a multiplier of 2.
            if (InGenericXAxisMode)
            {
                double xAxisStartValue = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, xAxisStartNanoValue);
                double xAxisEndValue = xAxisMappingInstance.GetAbsoluteAxisValueIntoSessionAtTimestamp(session, xAxisEndNanoValue);

                xAxisRangeValue = xAxisEndValue - xAxisStartValue;
            }
            else
            {
                xAxisRangeValue = (xAxisEndNanoValue - xAxisStartNanoValue) / 1e9;
            }

            Legend.UpdateGradientCursorMultiplier(gradient / xAxisRangeValue);
        }

        private void SetHiddenStateForParameters(IEnumerable<IParameterController> parametersToUpdate, bool hide)
        {
            // Each parameter's hidden flag is set and synced to the cache one at a time. The
            // display is invalidated once after the loop, even for an empty sequence.
            foreach (var parameterName in parametersToUpdate)
            {
                parameterName.IsHidden = hide;
                parameterPropertyCache.SyncParameterWithCache(parameterName);
            }
            scene.InvalidateTheDisplay(false);
        }

        private void SetSamplesRequiredCountFromView(int samplesRequired)
        {
            if (samplesRequired <= 0)
                return;
            // SampleCount is stored before the processing check, so it keeps the new width even
            // when no revalidation follows.
            SampleCount = samplesRequired;
            var session = CompositeSessionContainerController;
            if (!ShouldDisplayProcessingExecute(session))
                return;
            ValidateTimebaseAndResendAllDataToControl(session);
        }

        private void SetupCircuitStripe()
        {
            // With the stripe source set to None, nothing is cleared or rebuilt.
            if (CircuitStripeSource == CircuitStripeSource.None)
                return;

            // The queue and the validator's stripe data are cleared before the circuit lookup, so
            // a failed lookup leaves the stripe empty.
            circuitStripeInformationQueue.Clear();
            timebaseValidator.ClearCircuitStripeData();

            IList<CircuitResolutionErrors> resolutionErrors = new List<CircuitResolutionErrors>();
            CircuitData circuitData;

            // The circuit is resolved with the global resolution mode when
            // UseGlobalCircuitDefinition is set, and with CircuitDefinition otherwise.
            if (circuitInformationProvider.TryGetCircuitForCompositeSession(CompositeSessionContainerController?.PrimaryCompositeSession, UseGlobalCircuitDefinition ? CircuitInformationProvider.GlobalCircuitResolutionMode : CircuitDefinition, out circuitData, ref resolutionErrors))
            { 
                // Sector markers are cleared only after a successful lookup, then rebuilt from
                // sectors or from segments.
                timebaseValidator.Sectors.Clear();

                if (CircuitStripeSource == CircuitStripeSource.Sector)
                {
                    foreach (var sector in circuitData.Circuit.Sectors)
                    {
                        // A sector with no colour of its own is drawn yellow.
                        timebaseValidator.Sectors.Add(new SectorMarker
                        {
                            Distance = sector.Distance,
                            SectorLabel = sector.Name,
                            Color = sector.Colour ?? AtlasColors.Yellow
                        });
                    }
                }
                else
                {
                    foreach (var segment in circuitData.Circuit.Segments)
                    {
                        // Corner segments are drawn yellow and every other segment type green.
                        timebaseValidator.Sectors.Add(new SectorMarker
                        {
                            Distance = segment.Distance,
                            SectorLabel = segment.Name,
                            Color = segment.Type == SegmentType.Corner ? AtlasColors.Yellow : AtlasColors.Green
                        });
                    }
                }

                // The distance assistant is set up lazily. The flag is then read again because
                // setup can return without finishing.
                if (!isDistanceXAxisAssistantSetup)
                {
                    SetupDistanceXAxisMappingAssistantForCurrentContainer();
                }

                // The stripe is flagged for update and the scene invalidated only when the
                // assistant is ready and the display should update.
                if (isDistanceXAxisAssistantSetup && ShouldDisplayUpdate())
                {
                    circuitStripeUpdateRequired = true;
                    scene.InvalidateTheDisplay(false);
                }
            }
        }

        private void SetupDistanceXAxisMappingAssistantForCurrentContainer()
        {
            IXAxisMappingAdapter distanceAdapter = null;
            // The first mapping whose name is not "Time" is taken as the adapter.
            foreach (var mapping in xAxisMappingsController.XAxisMappings)
            {
                if (mapping.Name != "Time")
                {
                    distanceAdapter = mapping;
                    break;
                }
            }

            // If no such mapping exists, isDistanceXAxisAssistantSetup stays false, so
            // SetupCircuitStripe tries again on its next call.
            if (distanceAdapter == null)
                return;

            IXAxisMappingInstance distanceInstance = xAxisMappingsController.GetXAxisMappingInstanceFor(distanceAdapter, CompositeSessionContainerController);
            distanceXAxisAssistant.UpdateInstance(distanceInstance);

            // The flag is set only after the assistant has its instance.
            isDistanceXAxisAssistantSetup = true;
        }
    }
}
