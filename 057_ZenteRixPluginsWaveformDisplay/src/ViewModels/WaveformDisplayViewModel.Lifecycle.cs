/*
 * Holds the lifecycle part of the waveform display view model: persisted settings properties, the
 * per-frame update, statistics level selection, drop handling, initialisation and disposal. Most
 * setters store a value through GetPropertyValue/SetPropertyValue and act only when
 * SetPropertyValue reports a change, pushing the new value into the scene, legend, statistics view
 * model or data request pipeline. Several setters only raise flags, such as
 * circuitStripeUpdateRequired, which Update consumes on the next frame. InitialiseModel must run
 * before Update does anything useful, since Update returns early until isInitialised is set.
 * OnDisposeManagedResources removes the subscriptions and disposes the collaborators that
 * initialisation and the setters set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Automation.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Extensions;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, ISessionValidator, IAutomationRangeValueControl, IDroppable, IKeyHandlingSupported, IUpdateable, IStatisticsSettings, IDockableDisplay, IDisplayPrivateTimeBase, IXAxisMappingConsumer, IAutomationServiceProvider<IWaveformDisplayService>
    {



        /// <summary>
        /// Selects which statistic level the reference cursor shares, defaulting to Lap. On a
        /// change, the setter maps the value to a StatisticLevel and rebuilds the statistics view
        /// model if the value moves to or from None. While the reference cursor is active, it also
        /// swaps the statistics manager registrations. It then copies options from the shared
        /// level, refreshes the statistics editor and tells the legend which level to use.
        /// </summary>
        public ReferenceCursorStatisticLevel ReferenceCursorUses
        {
            get { return GetPropertyValue(ReferenceCursorStatisticLevel.Lap); }
            set
            {
                // Read before SetPropertyValue, because afterwards the getter returns the new
                // value and the old one could no longer be compared against None or re-registered.
                ReferenceCursorStatisticLevel priorReferenceCursorStatisticLevel = ReferenceCursorUses;

                if (SetPropertyValue(ReferenceCursorUses, value))
                {
                    // Updated first because the registration swap, the option copy and the legend
                    // all read this field afterwards.
                    referenceCursorSharedStatisticLevel = GetStatisticLevelFromReferenceCursorStatisticLevel(value);

                    // For example, Lap to None or None to Lap rebuilds the view model, while Lap
                    // to another non-None value keeps the existing instance.
                    if (priorReferenceCursorStatisticLevel == ReferenceCursorStatisticLevel.None || value == ReferenceCursorStatisticLevel.None)
                    {
                        // need to recreate entirely as stats viewmodel no longer needs to show the reference cursor column
                        this.Statistics.Dispose();
                        // The constructor flag shows the reference cursor column only for non-None
                        // values, and ShowStatistics is copied so the new instance matches the
                        // current visibility.
                        this.Statistics = new StatisticsViewModel(SignalBus, InstanceIdentifier, value != ReferenceCursorStatisticLevel.None)
                        {
                            ShowStatistics = ShowStatistics
                        };
                    }

                    // Registrations for the shared level exist only while the reference cursor is
                    // active, so nothing needs swapping otherwise.
                    if (IsReferenceCursorActive)
                    {
                        // if moving away from None while active,
                        // registration for the shared level already exists, from SetIsReferenceCursorActive
                        // turn it off, so we can replace it below
                        if ((value != ReferenceCursorStatisticLevel.None) && statisticsManager.IsStatisticLevelActive(referenceCursorSharedStatisticLevel))
                        {
                            // At this point the field already holds the level mapped from the new
                            // value, so this removes any registration for that level before the
                            // options are copied into it.
                            UpdateStatisticLevelRegistration(referenceCursorSharedStatisticLevel, false);
                        }

                        // The previous level is registered again only if it was not None,
                        // statistics are shown, and it still has selected options, so a level with
                        // nothing selected does not get a registration.
                        var priorReferenceCursorLevel = GetStatisticLevelFromReferenceCursorStatisticLevel(priorReferenceCursorStatisticLevel);
                        if ((priorReferenceCursorStatisticLevel != ReferenceCursorStatisticLevel.None) && ShowStatistics &&
                            StatisticLevelHasUnderlyingSelectedOptions(priorReferenceCursorLevel))
                        {
                            UpdateStatisticLevelRegistration(priorReferenceCursorLevel, true);
                        }
                    }

                    // update our shared level with what our new specific value is
                    if (value != ReferenceCursorStatisticLevel.None)
                    {
                        // Skipped for None, because then no level is shared with the reference
                        // cursor.
                        CopyReferenceCursorStatisticOptionsFrom(referenceCursorSharedStatisticLevel);
                    }

                    // refresh because the UI used for editing might have just changed
                    this.Statistics.SetStatistics(GetCurrentStatisticLevelOptionSelections(), isChecked: true, suppressNotification: true);

                    // make sure the legend knows the right level to use
                    this.Legend.ReferenceCursorUses = referenceCursorSharedStatisticLevel;
                }
            }
        }



        /// <summary>
        /// Only a change to true has an effect. If the view model is already active,
        /// OnIsActiveChanged is called directly; otherwise, setting IsActive to true is left to
        /// trigger it. Setting this to false just stores the value.
        /// </summary>
        public bool SceneIsActive
        {
            get { return GetPropertyValue<bool>(false); }
            set
            {
                if (SetPropertyValue(SceneIsActive, value) && value)
                {
                    if (this.IsActive)
                    {
                        OnIsActiveChanged();
                    }
                    else
                    {
                        this.IsActive = true;
                    }
                }
            }
        }

        /// <summary>
        /// On a change, the background image settings are resent to the display control so the
        /// drawing follows the new flag.
        /// </summary>
        public bool ShowBackgroundImage
        {
            get { return GetPropertyValue<bool>(false); }
            set
            {
                if (SetPropertyValue(ShowBackgroundImage, value))
                {
                    SendBackgroundImageVarsToDisplayControl();
                }
            }
        }

        /// <summary>
        /// The value is cached in a nullable field, so the stored property is read only on the
        /// first get. The setter compares against the field, updates the cache and raises
        /// circuitStripeUpdateRequired, which the next Update turns into an
        /// UpdateMode.CircuitStripe request.
        /// </summary>
        public bool ShowCircuitStripeLabels
        {
            get
            {
                if (showCircuitStripeLabels == null)
                {
                    showCircuitStripeLabels = GetPropertyValue<bool>(false);
                }

                return (bool)showCircuitStripeLabels;
            }
            set
            {
                if (SetPropertyValue(showCircuitStripeLabels, value))
                {
                    this.showCircuitStripeLabels = value;
                    circuitStripeUpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The scene is told about date markers on every set, even when SetPropertyValue reports no
        /// change.
        /// </summary>
        public bool ShowDateMarkers
        {
            get { return GetPropertyValue<bool>(false); }
            set
            {
                SetPropertyValue(ShowDateMarkers, value);
                scene.UpdateDateMarker(value);
            }
        }

        /// <summary>
        /// A plain field, not a stored property. Switching it on subscribes to renderer statistics
        /// and switching it off unsubscribes. The equality guard stops the handler from being
        /// attached twice, and disposal removes it only when this flag is still true.
        /// </summary>
        public bool ShowDebug
        {
            get { return showDebug; }
            set
            {
                if (showDebug == value) return;

                showDebug = value;

                NotifyPropertyChanged("ShowDebug");

                if (showDebug)
                    GraphicsRenderer.RenderingStatisticsChanged += OnRenderingStatisticsChanged;
                else
                    GraphicsRenderer.RenderingStatisticsChanged -= OnRenderingStatisticsChanged;
            }
        }


        /// <summary>
        /// Defaults to true. On a change, the event visibility helper is updated and the display is
        /// invalidated so indicators appear or disappear on the next draw.
        /// </summary>
        public bool ShowEventIndicators
        {
            get { return GetPropertyValue(true); }
            set
            {
                if (SetPropertyValue(ShowEventIndicators, value))
                {
                    eventRetrievalAndVisibility.ShowEventIndicators = value;
                    scene.InvalidateTheDisplay();
                }
            }
        }

        /// <summary>
        /// Only stored here; anything that reads lap marker visibility picks it up from this
        /// property.
        /// </summary>
        public bool ShowLapMarkers
        {
            get { return GetPropertyValue(true); }
            set { SetPropertyValue(ShowLapMarkers, value); }
        }

        /// <summary>
        /// Defaults to false. On a change, visibility is pushed to the statistics view model and
        /// the legend, then the statistics level registrations are updated by one of three paths:
        /// reference cursor active and showing, reference cursor active and hiding, or reference
        /// cursor inactive.
        /// </summary>
        public bool ShowStatistics
        {
            get { return GetPropertyValue(false); }
            set
            {
                if (SetPropertyValue(ShowStatistics, value))
                {
                    Statistics.ShowStatistics = value;
                    this.Legend.ShowStatistics = value;

                    // are we dealing with the reference cursor?
                    if (IsReferenceCursorActive)
                    {
                        if (ShowStatistics)
                        {
                            // While statistics are shown with the reference cursor, its default
                            // columns are hidden; the hiding branch below makes them visible
                            // again.
                            SetDefaultReferenceCursorColumnsVisibility(visible: false);

                            // need to register both the reference cursor level and any others
                            // that apply
                            var referenceCursorLevel = GetStatisticLevelFromReferenceCursorStatisticLevel(ReferenceCursorUses);

                            foreach (var levelToOptions in GetCurrentStatisticLevelOptionSelections().
                                Where(s => s.Value != StatisticOption.None))
                            {
                                // Skips the level the reference cursor is mapped to, but always
                                // keeps the ReferenceCursor entry. For example, if
                                // ReferenceCursorUses maps to Lap, the Lap entry is skipped and
                                // the ReferenceCursor entry is registered.
                                if ((levelToOptions.Key == StatisticLevel.ReferenceCursor) || (levelToOptions.Key != referenceCursorLevel))
                                {
                                    UpdateStatisticLevelRegistration(levelToOptions.Key, value);
                                }
                            }

                            this.Legend.UpdateVisibleStatisticsColumns(toggle: true);

                        }
                        else
                        {
                            // we will treat this as if all statistics are off, because they really are off
                            // for all the currentstatisticlevels, even though we don't really change the top-level
                            // showstatistics value

                            foreach (var levelToOptions in GetCurrentStatisticLevelOptionSelections())
                            {
                                // Here value is false, and every level is unregistered, including
                                // levels whose options are None, because this branch has no
                                // filter.
                                UpdateStatisticLevelRegistration(levelToOptions.Key, value);
                            }

                            this.Legend.UpdateVisibleStatisticsColumns(toggle: false);

                            SetDefaultReferenceCursorColumnsVisibility(visible: true);
                        }
                    }
                    else  // normal scenario, not using reference cursor
                    {
                        // The ReferenceCursor level is left out because the reference cursor is
                        // inactive, and levels with no selected options have nothing to register.
                        foreach (var levelToOptions in GetCurrentStatisticLevelOptionSelections().
                            Where(s => (s.Key != StatisticLevel.ReferenceCursor) && (s.Value != StatisticOption.None)))
                        {
                            UpdateStatisticLevelRegistration(levelToOptions.Key, value);
                        }

                        this.Legend.UpdateVisibleStatisticsColumns(toggle: ShowStatistics);
                    }

                }
            }
        }


        /// <summary>
        /// Defaults to ClockTime and is forwarded to the scene on every set, whether or not it
        /// changed.
        /// </summary>
        public TimeOption ShowTimeAs
        {
            get { return GetPropertyValue(TimeOption.ClockTime); }
            set
            {
                SetPropertyValue(ShowTimeAs, value);
                scene.SetXAxisTimeOption(value);
            }
        }

        /// <summary>
        /// Replaced with a new instance by the ReferenceCursorUses setter when that setting moves
        /// to or from None.
        /// </summary>
        public StatisticsViewModel Statistics { get; set; }

        /// <summary>
        /// True when either legend warning indicators or statistics are shown.
        /// </summary>
        private bool StatisticsActive
        {
            get { return (LegendShowWarningIndicators || ShowStatistics); }
        }

        /// <summary>
        /// Defaults to StartOfLap. On a change, the time delta processor gets the new start and new
        /// data is requested. For Cursor, the primary composite session's current point is captured
        /// first; it is null if there is no controller or primary session.
        /// </summary>
        public TimeDiffStart TimeDiffStart
        {
            get { return GetPropertyValue(TimeDiffStart.StartOfLap); }
            set
            {
                if (SetPropertyValue(TimeDiffStart, value))
                {
                    displayCache.TimeDeltaProcessor.Start = value;

                    if (value == TimeDiffStart.Cursor)
                    {
                        displayCache.TimeDeltaProcessor.FromCursorPoint = CompositeSessionContainerController?.PrimaryCompositeSession?.Point;
                    }

                    MakeDataRequests();
                }
            }
        }

        /// <summary>
        /// The getter reads the time delta controller, not the stored value, while the setter
        /// compares against the stored value before pushing to the controller.
        /// </summary>
        public bool TimeDiffVisible
        {
            get { return timeDeltaController.Visible; }
            set
            {
                if (SetPropertyValue(TimeDiffVisible, value))
                {
                    timeDeltaController.Visible = value;
                }
            }
        }

        /// <summary>
        /// Stored as an invariant string and converted back on every read, with DataGridLengthAuto
        /// as the default.
        /// </summary>
        public DataGridLength UnitColumnWidth
        {
            get { return (DataGridLength)DataGridLengthConverter.ConvertFromInvariantString(GetPropertyValue(DataGridLengthAuto)); }
            set { SetPropertyValue(DataGridLengthConverter.ConvertToInvariantString(value)); }
        }

        /// <summary>
        /// Defaults to true. The circuit cache is cleared on a change so circuit data is not served
        /// from the other definition source.
        /// </summary>
        public bool UseGlobalCircuitDefinition
        {
            get { return GetPropertyValue(true); }
            set
            {
                if (SetPropertyValue(UseGlobalCircuitDefinition, value))
                {
                    circuitInformationProvider.ClearCache();
                }
            }
        }

        IXAxisMappingAdapter IXAxisMappingConsumer.XAxisMappingAdapter => xAxisMappingAdapter;

        /// <summary>
        /// Defaults to "Time" when nothing has been stored.
        /// </summary>
        public string XAxisMappingInstanceName
        {
            get { return GetPropertyValue("Time"); }
            set { SetPropertyValue(XAxisMappingInstanceName, value); }
        }

        /// <summary>
        /// Null when no x-axis mapping instance has been set.
        /// </summary>
        public override string XAxisMappingName => xAxisMappingInstance?.MappingName;

        /// <summary>
        /// Asks for confirmation only when parameters are loaded, ForceRemove is not set and the
        /// workbook is not closing. Any answer other than Yes returns false and keeps the display
        /// open. Otherwise, shutdown runs and ForceRemove is reset, so a forced removal applies to
        /// one close only.
        /// </summary>
        public override bool ShouldCloseWithChildren()
        {
            if (ParameterSetProvider != null && !ParameterSetProvider.IsEmpty && !ForceRemove && !workbookService.IsCurrentWorkbookClosing)
            {
                if (DialogProvider.ShowYesNoMessageBox(string.Format(Resources.ConfirmCloseDisplay, this.Title)) != DialogResult.Yes)
                {
                    return false;
                }
            }

            HandleShutdownDown();

            ForceRemove = false;

            return true;
        }

        /// <summary>
        /// Returns null without a primary composite session. For a session in OpenRead, the first
        /// call records the timebase length, detected by the interval still equalling
        /// DateTime.MinValue.Ticks (zero). Later calls made while panning forward or backward
        /// return a window of that recorded length ending at the timebase end; for example, a
        /// recorded length of 10 with end 100 gives 90 to 100. All other cases return the session
        /// timebase unchanged.
        /// </summary>
        public IDataRange GetPrivateTimeBase()
        {
            var compositeSessionController = CompositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSessionController == null)
            {
                return null;
            }

            var timeBase = compositeSessionController.Timebase;

            if (compositeSessionController.State == SessionState.OpenRead)
            {
                if (LivePrivateTimebaseInterval == DateTime.MinValue.Ticks)
                {
                    LivePrivateTimebaseInterval = timeBase.Length;
                }
                else
                {
                    var pannerState = CompositeSessionContainerController.PannerState();

                    switch (pannerState)
                    {
                        case PanningState.Backward:
                        case PanningState.Forward:

                            timeBase = new DataRange(compositeSessionController.Timebase.End - LivePrivateTimebaseInterval, compositeSessionController.Timebase.End);
                            break;
                    }
                }
            }

            return timeBase;
        }



        /// <summary>
        /// Accepts only DraggedParameters that came from a different display, so dropping onto the
        /// source display is refused. Parameters go to the drop target's index when there is a
        /// target, otherwise to AddParameters' default position. Returns whether the drop was
        /// taken.
        /// </summary>
        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            if (data is DraggedParameters dragged && InstanceIdentifier != dragged.SourceDisplayIdentifier)
            {
                if (dropTarget != null)
                {
                    AddParameters(dragged.ParameterSetModels, dropTarget.TargetIndex);
                }
                else
                {
                    AddParameters(dragged.ParameterSetModels);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both checks must pass: the display must want updating and the controller must have a
        /// primary composite session.
        /// </summary>
        public bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            return ShouldDisplayUpdate() && IsPrimaryCompositeSessionAvailable(compositeSessionContainerController);
        }

        /// <summary>
        /// Called once per frame, and does nothing until initialisation has completed. The steps
        /// run in a fixed order, and each step ORs its UpdateMode flags into updateMode so
        /// PostUpdates sees everything requested in this frame.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            if (!isInitialised)
                return;

            UpdateDataRanges(elapsedTime);

            var updateMode = UpdateMode.None;

            UpdateDataRequests(elapsedTime);

            UpdateRedrawRequests(elapsedTime, out IFrameProperties frameProperties, out bool animatedFrameUpdates, out UpdateMode redrawRequestUpdateMode);
            updateMode |= redrawRequestUpdateMode;

            // The controller update needs to happen before we add and remove markers at the end of the frame. Otherwise there will be an unneccessary repeated add followed by removal
            // on the next frame. It is much easier to handle markers being added and removed from the collection before the controller update happens than after it has happened.
            // This also handles enabling/disableing of feature visibility.
            // the controllerUpdate will tell the Scene how to Invalidate the screen. All visualisations set InvalidateTheDisplay to true when required.
            UpdateController(elapsedTime, frameProperties, animatedFrameUpdates, out UpdateMode controllerUpdateMode);
            // Flags from the redraw requests and the controller are combined, not replaced, so
            // neither request is lost.
            updateMode |= controllerUpdateMode;

            // handle the trace highlighter. We can do this before we draw the scene because the trace highlighter will pans the data as it scrolls.
            UpdateTraceHighlighter(elapsedTime);

            // updates if required
            if (circuitStripeUpdateRequired)
            {
                // The flag is cleared once it has been folded into updateMode, so one setting
                // change causes one circuit stripe update.
                updateMode |= UpdateMode.CircuitStripe;
                circuitStripeUpdateRequired = false;
            }

            // Do some extra tasks if empty, such as validatedata, and updating flags.
            // We have to do this after the controllerupdate otherwise the markers will be removed again a few of a frames later.

            var forceRefreshRequired = false;

            // Lap markers are fully rebuilt when flagged, and otherwise updated incrementally. A
            // forced refresh is requested only when sceneRequiresRefresh is set and either a
            // rebuild happened or the incremental update returned true. sceneRequiresRefresh stays
            // set until one of those cases uses it.
            if (lapCollectionRequiresUpdate)
            {
                RebuildLapMarkerCollectionAndNotifyDisplay(CompositeSessionContainerController?.PrimaryCompositeSession);
                lapCollectionRequiresUpdate = false;
                if (sceneRequiresRefresh)
                {
                    forceRefreshRequired = true;
                    sceneRequiresRefresh = false;
                }
            }
            else
            {
                if (UpdateLapMarkerCollectionAndNotifyDisplay(CompositeSessionContainerController?.PrimaryCompositeSession) && sceneRequiresRefresh)
                {
                    forceRefreshRequired = true;
                    sceneRequiresRefresh = false;
                }
            }

            if (refreshReferenceCursorStateRequired)
            {
                // The reference cursor refresh and the full resend run later on the dispatcher.
                // Because of that, the else branch's immediate resend is skipped this frame, since
                // the scheduled work already resends everything.
                Scheduler.Schedule(DispatcherSchedulerProvider.Dispatcher, () =>
                {
                    // only do after automation!
                    RefreshReferenceCursorState();

                    ValidateTimebaseAndResendAllDataToControl(CompositeSessionContainerController);
                });

                // Cleared right after scheduling, so the refresh is queued once per request rather
                // than on every frame.
                refreshReferenceCursorStateRequired = false;
            }
            else if (forceRefreshRequired)
            {
                // Runs only when lap markers changed the scene and no reference cursor refresh is
                // already queued.
                ValidateTimebaseAndResendAllDataToControl(CompositeSessionContainerController);
            }


            // status line updating. It is vital that this happens last because the frame properties are only updated
            // after UpdateRedrawRequest and UpdateController
            PostUpdates(frameProperties, updateMode);
        }

        /// <summary>
        /// Builds a new dictionary from the stored EnabledStatistics, or an empty one if nothing is
        /// stored, so callers can change the result without altering the stored selections.
        /// </summary>
        public IDictionary<StatisticLevel, StatisticOption> GetCurrentStatisticLevelOptionSelections()
        {
            var levelsToCopy = new Dictionary<StatisticLevel, StatisticOption>();

            var enabledStatistics =
                GetPropertyValue<
                    Dictionary<StatisticLevel, StatisticOption>>(
                    new Dictionary<StatisticLevel, StatisticOption>(), EnabledStatistics);

            foreach (var level in enabledStatistics.Keys)
            {
                levelsToCopy[level] = enabledStatistics[level];
            }

            return levelsToCopy;
        }

        /// <summary>
        /// For the Visible level, the option must be set on every stored level, and an empty
        /// selection gives false. For example, with Lap = Minimum|Maximum and Session = Minimum,
        /// Minimum gives true and Maximum gives false. Other levels check only their own entry, and
        /// a missing entry gives false.
        /// </summary>
        public bool GetStatisticStateForLevel(StatisticLevel statisticLevel, StatisticOption statistic)
        {
            var currentLevelOptions = GetCurrentStatisticLevelOptionSelections();

            if (statisticLevel == StatisticLevel.Visible)
            {
                // for visible, you need a positive value for ALL levels
                return currentLevelOptions.Any() && currentLevelOptions.All(s => s.Value.HasFlag(statistic));
            }

            return (currentLevelOptions.TryGetValue(statisticLevel, out var option) && option.HasFlag(statistic));
        }

        /// <summary>
        /// Splits a combined flag value into Minimum, Maximum, Average, StandardDeviation and
        /// Median, and applies each set flag separately in that order. For example, Minimum|Average
        /// produces two calls. Any other bits are ignored.
        /// </summary>
        public void SetStatisticStateForLevel(StatisticLevel statisticLevel, StatisticOption statistic, bool updatedState)
        {
            if (statistic.HasFlag(StatisticOption.Minimum))
            {
                UpdateStatisticLevelOption(statisticLevel, StatisticOption.Minimum, updatedState);
            }

            if (statistic.HasFlag(StatisticOption.Maximum))
            {
                UpdateStatisticLevelOption(statisticLevel, StatisticOption.Maximum, updatedState);
            }

            if (statistic.HasFlag(StatisticOption.Average))
            {
                UpdateStatisticLevelOption(statisticLevel, StatisticOption.Average, updatedState);
            }

            if (statistic.HasFlag(StatisticOption.StandardDeviation))
            {
                UpdateStatisticLevelOption(statisticLevel, StatisticOption.StandardDeviation, updatedState);
            }

            if (statistic.HasFlag(StatisticOption.Median))
            {
                UpdateStatisticLevelOption(statisticLevel, StatisticOption.Median, updatedState);
            }
        }

        /// <summary>
        /// Returns immediately. Processing the new mapping is queued on the task pool, so it
        /// completes after this call returns.
        /// </summary>
        void IXAxisMappingConsumer.SetXAxisMapping(IXAxisMappingAdapter xAxisMappingAdapter)
        {
            // because the mapping instances are created on AST thread, but changed on a UI thread
            // we don't want ANY locking taking place
            Scheduler.Schedule(DispatcherSchedulerProvider.TaskPool, () =>
            {
                ProcessNewXAxisMapping(xAxisMappingAdapter);
            });
        }

        #region Initialisation

        /// <summary>
        /// Pushes stored settings into the time delta processor, legend configuration, scene and
        /// scene controller before the first frame. The legend gets delegates rather than values
        /// for the controller and enabled sessions, so it reads the current state each time it
        /// needs them. The legend is registered for disposal with this view model.
        /// </summary>
        public override void InitialiseModel()
        {
            displayCache.TimeDeltaProcessor.Start = TimeDiffStart;
            legendConfiguration.UpdateVisibility(LegendVisible);

            Legend = factory.CreateLegendViewModel(SignalBus,
                keyHandlingService,
                 clipboardService,
                 sessionService,
                 DispatcherSchedulerProvider,
                 parameterSetProvider,
                 displayCache,
                 genericXAxisAssistant,
                 ShouldDisplayProcessingExecute,
                 () => CompositeSessionContainerController,
                 () => this.CompositeSessions.Where(c => c.Enabled).ToList(),
                 this,
                 windowLoader, InstanceIdentifier, LegendShowWarningIndicators, LegendShowUnits,
                 IsReferenceCursorActive,
                 referenceCursorSharedStatisticLevel
             );

            Disposables.Add(Legend);

            Legend.NameColumnWidth = NameColumnWidth;
            Legend.UnitColumnWidth = UnitColumnWidth;
            Legend.PrincipleColumnWidthChanged += PrincipleColumnWidthChanged;

            // Must follow legend creation, because the throttle wraps Legend.UpdateParameterValues
            // to limit how often legend values are refreshed.
            throttleUpdateLegend = invalidateThrottleFactory.Create<ICompositeSessionContainerController>(Legend.UpdateParameterValues, TimeSpan.FromMilliseconds(ThrottleLegendUpdateIntervalMilliseconds));

            dataRequestsManager.DataRequestsMaximumUpdateInterval = DataRequestsMaximumUpdateInterval;
            scene.DisplayRefreshMaximumUpdateInterval = DisplayRefreshMaximumUpdateInterval;
            scene.UpdateDateMarker(ShowDateMarkers);
            scene.SetXAxisTimeOption(ShowTimeAs);

            sceneController.SetReferenceCursorIsActive(IsReferenceCursorActive);
            sceneController.SetReferenceCursorStartPoint(ReferenceCursorStartPoint);

            LoadTimeDiffSettings();
            SetupLapDuration();
            SetupCircuitStripe();

            // Fixed at 500.0 on each initialisation.
            LivePrivateTimebaseGenericInterval = 500.0d;
        }

        protected override void ProcessModel()
        {
            base.ProcessModel();
            // Set after base processing, passing the ApplicableScopeIdentity value available at
            // that point to the scene controller.
            sceneController.SetDisplayIdentity(ApplicableScopeIdentity);
        }

        #endregion


        #region Dispose

        /// <summary>
        /// Undoes what initialisation and the setters set up. Scene events are removed before the
        /// scene is disposed, and the renderer handler is removed only while ShowDebug is on,
        /// matching when it was attached. Collaborators are disposed, the x-axis mapping and
        /// display registrations are removed, and the view model is unregistered from the update
        /// loop last, just before base disposal.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            if (showDebug)
            {
                GraphicsRenderer.RenderingStatisticsChanged -= OnRenderingStatisticsChanged;
            }

            UnsubscribeFromSceneEvents();
            scene.Dispose();
            Display.PropertyChanged -= HandleDisplayModelPropertyChanged;

            lapMarkerPool.Dispose();
            keyHandlingService.Dispose();
            statisticsController.Dispose();
            dataRangesManager.Dispose();
            dataRequestsManager.Dispose();
            eosDataRequestsManager.Dispose();
            throttleUpdateLegend.Dispose();

            UnsubscribeFromEvents();

            // The mapping instance may never have been set, so the handler is removed only when
            // one exists.
            if (xAxisMappingInstance != null)
            {
                xAxisMappingInstance.MappingSetupComplete -= HandleXAxisMappingInstanceMappingSetupComplete;
            }

            // Unregisters this display from the x-axis mapping selector under its ScopeIdentity.
            xAxisMappingSelector.UnregisterDisplay(ScopeIdentity);

            // unload eventMarkerPopupViewModel before disposables, ensuring on correct thread
            this.EventMarkerPopupViewModel.Dispose();

            // Comes after the popup view model disposal, following the ordering noted above.
            disposables.Dispose();

            UnsubscribeFromAllSessionsAndContainer();

            // After this, the update loop no longer calls Update on this view model.
            updateLoop.Unregister(this);

            base.OnDisposeManagedResources();
        }


        #endregion

    }
}
