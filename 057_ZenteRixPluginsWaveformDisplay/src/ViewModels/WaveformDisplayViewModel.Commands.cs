/*
 * Holds the lifecycle overrides, command handlers, can-execute checks and helper queries of the
 * waveform display view model. OnInitialised prepares the legend, scene, statistics managers,
 * event filters and x-axis mapping registration, and sets isInitialised only as its last step.
 * Session-change overrides return early unless ShouldRetrieveData, then request data and refresh
 * statistics for the primary composite session. Commands read the parameter selection from the
 * parameter set provider or the legend and pass work on to the scene controller, the signal bus,
 * the filter services and the x-axis mapping selector. The event-filter state in
 * currentEventFilters is shared by OnInitialised, ApplyEventFilters and
 * ExecuteShowMaskedEventsCommand.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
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
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.FilterProviders;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Automation.Api;
using ZenteRix.Plugins.Automation;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.Views.Enums;
using SELNEVO.Core;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel,
        IPrintableDisplayViewModel, ISessionValidator, IAutomationRangeValueControl, IDroppable,
        IKeyHandlingSupported, IUpdateable, IStatisticsSettings, IDockableDisplay, IDisplayPrivateTimeBase,
        IXAxisMappingConsumer, IAutomationServiceProvider<IWaveformDisplayService>
    {
        /// <summary>
        /// Steps run in a fixed order: legend cursor mode, scene, both statistics managers, event
        /// filters, display subscription, statistics view model, print options and x-axis
        /// registration. isInitialised becomes true only after all of them, so any check of it
        /// reads false while setup is still under way.
        /// </summary>
        protected override void OnInitialised()
        {
            base.OnInitialised();

            Legend.UpdateCursorMode(CursorMode);

            scene.Initialise(true, true);

            InitialiseStatisticsManager();

            InitialiseEosStatisticsManager();

            // The grouped-filter id is registered for this display's identity before the filters
            // for it are requested, and the resulting group map is kept in currentEventFilters for
            // later reuse.
            eventFilterProvider.RegisterGroupedFiltersId(ScopeIdentity.Identity);

            var groupedFilterResult = eventFilterProvider.GetGroupedFiltersToUseFor(ScopeIdentity.Identity);

            currentEventFilters = groupedFilterResult.GroupIdsToFilters;

            // At start-up the filter is applied with every priority; ApplyEventFilters later
            // narrows it to the mask from eventRetrievalAndVisibility.
            eventFilterService.UpdateFilter(currentEventFilters, EventPriority.All);

            Display.PropertyChanged += HandleDisplayModelPropertyChanged;

            RefreshCursorMode();

            // For example, ReferenceCursorStatisticLevel.Session maps to
            // StatisticLevel.SessionOVP; a value that matches no case maps to None.
            referenceCursorSharedStatisticLevel = GetStatisticLevelFromReferenceCursorStatisticLevel(ReferenceCursorUses);
            Legend.ReferenceCursorUses = referenceCursorSharedStatisticLevel;
            Legend.ShowStatistics = ShowStatistics;

            // The existing statistics view model is disposed before it is replaced. The new one
            // receives true only when the reference cursor level is not None, so Session gives
            // true and an unmapped level gives false.
            Statistics.Dispose();
            Statistics =
                new StatisticsViewModel (SignalBus, InstanceIdentifier,
                                         referenceCursorSharedStatisticLevel != StatisticLevel.None)
                    {
                        ShowStatistics = ShowStatistics
                    };

            InitialisePrintOptions ();

            // Registering here lets the cycle handlers below address this display by ScopeIdentity
            // through the selector.
            xAxisMappingSelector.RegisterDisplay(ScopeIdentity, this);

            isInitialised = true;
        }

        protected override void OnIsActiveChanged()
        {
            base.OnIsActiveChanged();

            // Only deactivation clears the legend and scene flags; activation does not set them
            // here.
            if (!IsActive)
            {
                LegendIsActive = false;
                SceneIsActive = false;
            }
        }

        protected override void OnSecondarySessionDataRangeChanged(ICompositeSessionController session)
        {
            if (!ShouldRetrieveData) {
                return;
            }

            // Only a secondary session in compare mode triggers a reload. Statistics ranges are
            // cleared and rebuilt only when that session is loaded and statistics are active. Even
            // then, the rebuild uses the primary session, with the x-axis mapping passed only in
            // generic x-axis mode.
            if (CompositeSessionContainerController.InCompareMode && session.SessionCompareMode == SessionCompareMode.Secondary)
            {
                MakeDataRequestsNow ();
                if (session.State == SessionState.Loaded && StatisticsActive) {
                    statisticsController.ClearStatisticsRanges (ParameterSetProvider.ParameterSetControllers);
                    statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers);
                }
            }
        }

        protected override void OnSessionCompareModeChanged(CompositeSessionKey sessionKey) 
        {
            if (!ShouldRetrieveData) {
                return;
            }

            MakeDataRequestsNow ();
            // Unlike the secondary-range handler, existing ranges are not cleared first, and the
            // extra true argument is passed to the refresh.
            if (StatisticsActive) {
                statisticsController.RefreshDataStatistics(CompositeSessionContainerController?.PrimaryCompositeSession, InGenericXAxisMode ? xAxisMappingInstance : null, ParameterSetProvider.ParameterSetControllers, true);
            }
        }

        /// <summary>
        /// The body is empty, so a call to RefreshData on this view model does nothing.
        /// </summary>
        protected override void RefreshData()
        {
        }

        internal void AddParameters(IEnumerable<ParameterSetModel> parameterSetModels, int targetIndex = -1)
        {
            // A null sequence is ignored. Otherwise the models go to the extension method along
            // with the session objects and the provider, and targetIndex keeps its -1 default
            // unless the caller gives one.
            if (parameterSetModels != null)
            {
                parameterSetModels.AddParameters(SessionService, CompositeSessionContainerController,
                                                 ParameterSetProvider, targetIndex);
            }
        }

        internal void AddParameters(IEnumerable<string> parameterIdentifiers, int targetIndex = -1)
        {
            // Same forwarding as the model overload, but the parameters are given by identifier
            // strings.
            if (parameterIdentifiers != null)
            {
                parameterIdentifiers.AddParameters (SessionService, CompositeSessionContainerController,
                                                 ParameterSetProvider, targetIndex);
            }
        }

        void ApplyEventFilters()
        {
            // This uses ApplicableScopeIdentity rather than ScopeIdentity, and the priority mask
            // from the retrieval settings rather than All. Event data is then requested again so
            // the cache matches the new filter.
            var groupedFilterResult = eventFilterProvider.GetGroupedFiltersToUseFor(ApplicableScopeIdentity);

            currentEventFilters = groupedFilterResult.GroupIdsToFilters;

            eventFilterService.UpdateFilter (currentEventFilters, eventRetrievalAndVisibility.ToPriorityMask);

            eventDataService.RequestEventDataForTimebaseAndUpdateCache (CompositeSessionContainerController, InGenericXAxisMode, DrawLeftToRight);
        }

        void CallBaseOnCompositeSessionContainerChanged()
        {
            // In print mode the base handler is skipped entirely.
            if (IsInPrintMode)
            {
                return;
            }

            base.OnCompositeSessionContainerChanged();
        }

        bool CanDeselectAll(DeselectSource source)
        {
            // Deselection is refused only when it comes from the waveform display while nested
            // displays exist; any other source is allowed.
            if (source == DeselectSource.WaveformDisplay)
            {
                if (NestedDisplays.Any ())
                {
                    return false;
                }
            }
            return true;
        }

        bool CanDrawCircuitStripe()
        {
            // This needs a stripe source other than None and at least one sector from the timebase
            // validator.
            return CircuitStripeSource != CircuitStripeSource.None && timebaseValidator.Sectors.Any ();
        }

        bool CanDrawLeftToRight()
        {
            // The lap distance is checked only in generic x-axis mode. For example,
            // DrawLeftToRight true, LapDuration 90, generic mode and LapDistance 0 gives false.
            // When the conditions hold, the panner must also be at the current live time.
            if (DrawLeftToRight && LapDuration > 0 && ((InGenericXAxisMode && LapDistance > 0) || !InGenericXAxisMode))
            {
                return CompositeSessionContainerController?.PannerState() == PanningState.AtCurrentTimeLive;
            }

            return false;
        }

        bool CanExecuteCopyLegendCommand()
        {
            return LegendVisible && ParameterSetProvider.ParameterSetControllers.Any();
        }

        bool CanExecuteCopyLegendSelectedCommand()
        {
            return LegendVisible && Legend.HasSelectedParameters;
        }

        bool CanExecuteDeleteParameters()
        {
                // The command is enabled when any parameter in any set is selected.
                return parameterSetProvider.ParameterSetControllers.Any(parameterSetController => parameterSetController.ParameterControllers.Any(s => s.IsSelected));
        }

        bool CanExecuteHideParameters()
        {
            return parameterSetProvider.GetSelectedParameters().Count > 0;
        }

        bool CanUndoZoom()
        {
            // A missing container or primary session counts as "cannot undo".
            return CompositeSessionContainerController?.PrimaryCompositeSession?.CanUndoZoom ?? false;
        }

        void CheckIfOverlayModeHasChanged()
        {
            var sessionContainer = CompositeSessionContainerController;

            // When the processing check fails, the overlay flag, key list and count all keep their
            // previous values.
            if (!ShouldDisplayProcessingExecute(sessionContainer))
            {
                return;
            }

            // Two or more composite sessions mean overlay mode. The key list is rebuilt from
            // scratch, and compositeSessionCount caches its size.
            inOverlayMode = sessionContainer.CompositeSessions.Count > 1;

            compositeSessionKeys.Clear ();
            foreach (var compositeSession in sessionContainer.CompositeSessions)
            {
                compositeSessionKeys.Add (compositeSession.Key);
            }
            compositeSessionCount = compositeSessionKeys.Count;
        }

        void ClearPendingUpdates()
        {
            // Pending updates are dropped in all four pipeline stages together, so none of them is
            // left holding work queued for the others.
            dataRequestsManager.ClearPendingUpdates();
            dataRangesManager.ClearPendingUpdates();
            sceneController.ClearPendingUpdates();
            scene.ClearPendingUpdates();
        }

        void CopyReferenceCursorStatisticOptionsFrom (StatisticLevel levelToCopy)
        {
            // The reference-cursor level is deregistered before its options are reset, so no
            // registration refers to a stale selection.
            if (statisticsManager.IsStatisticLevelActive(StatisticLevel.ReferenceCursor) && ShowStatistics)
            {
                UpdateStatisticLevelRegistration(StatisticLevel.ReferenceCursor, false);
            }

            ResetUnderlyingStatisticLevelSelections (StatisticLevel.ReferenceCursor);

            // The options of levelToCopy are copied in; an unknown level falls back to Min through
            // GetCurrentStatisticLevelOption.
            UpdateUnderlyingStatisticLevelSelections (StatisticLevel.ReferenceCursor,
                                                       GetCurrentStatisticLevelOption (levelToCopy), true);

            // Re-registration needs an active cursor, statistics shown and at least one copied
            // option selected; otherwise the level stays unregistered.
            if (IsReferenceCursorActive && ShowStatistics && StatisticLevelHasUnderlyingSelectedOptions(StatisticLevel.ReferenceCursor))
            {
                UpdateStatisticLevelRegistration(StatisticLevel.ReferenceCursor, true);
            }
        }

        void CycleXAxisMappingInstance(object sender, KeyInputInfo keyInputInfo)
        {
            // The three cycle handlers act only while the display is active. They differ in scope:
            // this display only, every display on the parent page, or the whole workbook.
            if (Display.IsActive)
            {
                xAxisMappingSelector.CycleXAxisMappingForDisplay(ScopeIdentity);
            }
        }

        void CycleXAxisMappingInstanceAndUpdateAllPageDisplaysToMatch(object sender, KeyInputInfo keyInputInfo)
        {
            if (Display.IsActive)
            {
                xAxisMappingSelector.CycleXAxisMappingForPage(ScopeIdentity, Display.ParentIdentity);
            }
        }

        void CycleXAxisMappingInstanceAndUpdateAllWorkbookDisplaysToMatch(object sender, KeyInputInfo keyInputInfo)
        {
            if (Display.IsActive)
            {
                xAxisMappingSelector.CycleXAxisMappingForWorkbook(ScopeIdentity);
            }
        }

        void Disable()
        {
            updateLoop.Unregister(this);
            scene.GraphicsRenderer.RendererEnabled = false;
            Legend.Disable();
        }

        void ExecuteCopyLegendCommand()
        {
            Legend.CopyToClipboard(false);
        }

        void ExecuteCopyLegendSelectedCommand()
        {
            Legend.CopyToClipboard(true);
        }

        void ExecuteCycleXAxisMappingsFromContextMenu()
        {
            // The mapping after the current adapter is chosen and then handled like any newly
            // selected mapping.
            IXAxisMappingAdapter nextMapping = xAxisMappingsController.GetNextXAxisMapping (xAxisMappingAdapter);

            ProcessNewXAxisMapping (nextMapping);
        }

        /// <summary>
        /// Any set that contains at least one selected parameter is removed as a whole, including
        /// its unselected parameters.
        /// </summary>
        void ExecuteDeleteParameters()
        {
            var controllers =
                parameterSetProvider.ParameterSetControllers.Where(
                    parameterSetController => parameterSetController.ParameterControllers.Any(s => s.IsSelected)).ToList();
            // The query is materialised first, so the set is fixed before controllers are removed.
            // Removing an entry does not change the list being enumerated.
            foreach (var controller in controllers)
            {
                parameterSetProvider.RemoveParameterSetController(controller);
            }
        }

        void ExecuteDeselectAllCommand(DeselectSource source)
        {
            Legend.DeselectAll();
        }

        void ExecuteDragCompositeSessionOffsetCommand(ICompositeSessionController compositeSession)
        {
            SignalBus.Send(new DragSessionOffsetStart(compositeSession));
        }

        void ExecuteHideParameters()
        {
            UpdateSelectedParametersHiddenState();
        }

        void ExecuteSetXAxisMappingCommandFromContextMenu(IXAxisMappingAdapter newXAxisMapping)
        {
            // After the mapping is set, a signal announces the change to other listeners on the
            // bus.
            SetXAxisMapping (newXAxisMapping);

            SignalBus.Send(new XAxisMappingChanged());
        }

        void ExecuteShowEventFiltersCommand ()
        {
            windowLoader.ShowEventFilterWindow ();
        }

        void ExecuteShowMaskedEventsCommand()
        {
            // Without a primary session nothing happens, and the filter is left untouched.
            var compositeSession = CompositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSession == null)
            {
                return;
            }

            // The filter is widened to every priority, with the extra true flag, so the query
            // below returns events the normal mask hides.
            eventFilterService.UpdateFilter(currentEventFilters, EventPriority.All, true);

            IReadOnlyList<SessionEventItem> sessionEvents = eventFilterService.GetFilteredEventsForCompositeSession(compositeSession.Key, compositeSession.StartTime, compositeSession.EndTime);

            // Events are grouped by DisplayId and only the first of each group is kept, so an id
            // seen three times gives one row. Each row's text is "[id] " followed by the display
            // text with trailing whitespace trimmed.
            var maskedEventsData = sessionEvents
                                                     .GroupBy(e=>e.DisplayId)
                                                     .Select(g=>g.First())
                                                     .Select(sessionEvent => new MaskedEventData(sessionEvent.Priority,
                                                                             $"[{sessionEvent.DisplayId}] {sessionEvent.DisplayText.TrimEnd()}",
                                                                             sessionEvent.DisplayGroup, sessionEvent.DisplayId)).ToList();

            if (maskedEventsData.Count > 0)
            {
                // The list is built with ToList before scheduling, so the dispatcher action works
                // on a fixed snapshot.
                Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
                {
                    maskedEventsViewModel.MaskedEventData = maskedEventsData;
                    maskedEventsViewModel.ShowMaskedEventsWindow();
                });
            }
            else
            {
                DialogProvider.ShowOkMessageBox(Resources.NoMaskedEventsText);
            }

            // The normal priority mask is restored whether or not any masked events were found.
            eventFilterService.UpdateFilter(currentEventFilters, eventRetrievalAndVisibility.ToPriorityMask);
        }

        void ExecuteShowScatterplotCommand()
        {
            var compositesSessionController = CompositeSessionContainerController;
            if (compositesSessionController == null)
            {
                return;
            }

            var selectedParameters = GetSelectedParameters();
            // The command works only with exactly two selected parameters; index 0 becomes X and
            // index 1 becomes Y.
            if (selectedParameters.Count != 2)
            {
                return;
            }


            IDisplayViewModel scatterplotDisplay = null;
            // The subscription is active only while AddDisplay is sent, and it captures the view
            // model reported by DisplayAdded. It is disposed right after, so later displays are
            // not picked up.
            using (SignalBus.Subscribe<DisplayAdded>(payload => { scatterplotDisplay = payload.Data; }))
            {
                SignalBus.Send(new AddDisplay(new AddDisplayArgs("Scatterplot", "")));
            }

            if (scatterplotDisplay == null)
            {
                return;
            }

            //
            // Get references to the parameterSets from the current WfD
            //
            var xParameter = compositesSessionController.Parameters.FirstOrDefault(p =>
                p.Identifier == selectedParameters[0].DataAccessIdentifier);

            if (xParameter == null)
            {
                return;
            }

            var yParameter = compositesSessionController.Parameters.FirstOrDefault(p =>
                p.Identifier == selectedParameters[1].DataAccessIdentifier);

            if (yParameter == null)
            {
                return;
            }

            //
            // Transfer the two parameter sets to the scatterplot
            // NB: The order in which they are transferred determines the order of the X/Y axis parameters:
            // Y parameter must go in first.
            //

            scatterplotDisplay.ParameterSetProvider.AddParameterSet(yParameter, null, false);
            scatterplotDisplay.ParameterSetProvider.AddParameterSet(xParameter, null, false);
        }

        void ExecuteToggleReferenceCursor()
        {
            IsReferenceCursorActive = !IsReferenceCursorActive;
        }

        void ExecuteZoomBoxCommandFromContextMenu()
        {
            sceneController.SetZoomMode();
        }

        void ExecuteZoomCommandFromContextMenu()
        {
            sceneController.ZoomIntoZoomBox();
        }

        IReadOnlyList<IParameterController> GetAllStatisticsConsciousParameterControllers()
        {
            // Parameter sets marked as background are left out before the sets are flattened into
            // their parameter controllers.
            return ParameterSetProvider.ParameterSetControllers.Where(psc => !psc.IsBackgroundParameter).SelectMany(psc => psc.ParameterControllers).ToList();
        }

        StatisticLevel GetContextMenuAndShortCutKeyStatisticLevel()
        {
            // The reference-cursor level is used only when the cursor is active and the
            // configuration enables the override; otherwise the configured level applies.
            return sceneController.IsReferenceCursorActive && waveformConfigurationService.GetOverrideContextMenuAndKeyShortcutStatisticLevel() ? StatisticLevel.ReferenceCursor : waveformConfigurationService.GetContextMenuAndKeyShortcutStatisticLevel();
        }

        StatisticOption GetCurrentStatisticLevelOption(StatisticLevel level)
        {
            var currentLevelOptions = GetCurrentStatisticLevelOptionSelections ();

            if (!currentLevelOptions.ContainsKey (level))
            {
                // A level with no recorded selection falls back to Min.
                return StatisticOption.Min;
            }

            return currentLevelOptions.First(x => x.Key == level).Value;
        }

        long GetNextCursorPoint(IEnumerable<IParameterController> parametersToCheck, long currentPoint, SampleDirection sampleDirection, bool selectedParameters = true)
        {
            // nextSample starts at long.MaxValue, so if no parameter qualifies, long.MaxValue is
            // returned. The start distance is MaxValue minus currentPoint, so any real candidate
            // nearer than that wins.
            var nextSample = long.MaxValue;
            var closestDistance = nextSample - currentPoint;
            foreach (var parameterController in parametersToCheck)
            {
                // A parameter is skipped if it is null, unavailable or not in the requested
                // selection state; with selectedParameters false, only unselected parameters are
                // checked.
                if (parameterController == null || parameterController.IsSelected != selectedParameters || !parameterController.IsAvailable)
                {
                    continue;
                }

                // This changes each checked controller's Point as a side effect, and it is left
                // there afterwards.
                parameterController.Point = currentPoint;
                // A previous MoveReferenceCursor at boundary sets cursor time to next timestamp (boundary timestamp).
                // Setting parameter point to boundary timestamp lead to problems (latest artifact cleanup in tablet native code seems to have fixed the problem).
                // We need explicit back off when walking to the past.
                if (sampleDirection == SampleDirection.Previous)
                {
                    parameterController.Point--;
                }

                // The nearest candidate by absolute distance wins. For example, at 1000 with
                // candidates 1200 and 1100, the result is 1100 with distance 100; on a tie, the
                // earlier parameter is kept.
                var candidateNextSample = parameterController.TryGetNextSampleTimestamp(sampleDirection, IsLive);

                var candidateClosestDistance = Math.Abs(currentPoint - candidateNextSample);
                if (candidateClosestDistance < closestDistance)
                {
                    nextSample = candidateNextSample;
                    closestDistance = candidateClosestDistance;
                }
            }

            return nextSample;
        }

        IList<IParameterController> GetSelectedParameters()
        {
            return ParameterSetProvider.ParameterSetControllers.SelectMany(x => x.ParameterControllers).Where(x => x.IsSelected).ToList();
        }

        StatisticLevel GetStatisticLevelFromReferenceCursorStatisticLevel(ReferenceCursorStatisticLevel level)
        {
            switch (level)
            {
                case ReferenceCursorStatisticLevel.Lap:
                    return StatisticLevel.Lap;
                case ReferenceCursorStatisticLevel.Display:
                    return StatisticLevel.DisplayMode;
                case ReferenceCursorStatisticLevel.Session:
                    return StatisticLevel.SessionOVP;
                default:
                    return StatisticLevel.None;
            }
        }

        long GetXAxisNanoValue(long xAxisNanoValue)
        {
            var compositeSession = CompositeSessionContainerController?.PrimaryCompositeSession;
            // Outside generic x-axis mode, or without a primary session, the input is returned
            // unchanged as a time.
            if (!InGenericXAxisMode || compositeSession == null)
            {
                return xAxisNanoValue;
            }

            // Nanoseconds are converted to seconds, so 2,500,000,000 becomes 2.5, which is then
            // turned back into a time measured from session start.
            var xAxisValue = xAxisNanoValue / 1e9;

            return genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(compositeSession, xAxisValue);
        }

        void HandleActiveDisplayManagerActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            // The flag is true only when the newly active scope equals this display's identity;
            // any other display's activation clears it.
            IsDisplayActive = Equals (e.ScopeIdentity, ScopeIdentity);
        }

        void HandleAutoScaleChanged(AutoScaleChanged signalPayload)
        {
            // The signal is ignored by inactive displays and in print mode, so only the active
            // display rescales.
            if (!Display.IsActive || IsInPrintMode)
                return;

            var selectedParameters = GetSelectedParameters();
            var hasSelectedParameters = selectedParameters != null && selectedParameters.Count > 0;

            // Scaling or resetting runs under the redraw lock, while the cache sync and
            // invalidation run after the lock is released.
            lock (lockRedrawDisplay)
            {
                if (signalPayload.Data)
                {
                    AutoScaleAssistant.AutoScale(parameterSetProvider, scene.BoxedTimebaseData, hasSelectedParameters);
                }
                else
                {
                    AutoScaleAssistant.Reset(parameterSetProvider, hasSelectedParameters);
                }
            }
            parameterPropertyCache.SyncAllParameters(parameterSetProvider, CompositeSessionContainerController);
            scene.InvalidateTheDisplay(false);
        }

        void HandleCancelZoomBox(object sender, KeyInputInfo inputInfo)
        {
            // Key input is shared, so only input addressed to this view model instance cancels its
            // zoom box.
            if (inputInfo.ViewModelId == InstanceIdentifier)
            {
                sceneController.CancelZoomMode();
            }
        }

        void HandleCircuitInformationProviderCircuitInformationRefreshed(object sender, CircuitInformationEventArgs e)
        {
            // This is captured before SetupLapDuration, which may change LapDistance. A redraw
            // happens only when left-to-right drawing had a zero lap distance that has now become
            // positive.
            var redrawRequired = DrawLeftToRight && LapDistance == 0;
            SetupLapDuration();

            SetupCircuitStripe();

            if (LapDistance > 0 && redrawRequired)
            {
                // LapDuration could be defaulted at this point and hence the queued request below
                // could fail with a -ve timebase. This will be resolved when circuit strip and left to right 
                // gap is resolved: the issue being that activedisplay-manager tries to set corresponding parameters
                // while initialising multiple plugins simultaneously.
                ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();
            }
        }
    }
}
