/*
 * Exposes the waveform display's settings and state as bindable properties on one part of a
 * partial view model. Most properties read through GetPropertyValue with a fallback default and
 * write through SetPropertyValue. Only when that call reports a change do they push the new value
 * on to the scene, scene controller, legend, event services, data request managers or timebase
 * helper, usually followed by a redraw or invalidation. A few settings are cached in nullable
 * fields or behind load flags, so the stored value is read once and later reads come from memory.
 * Left-to-right drawing, generic x-axis mode and the overlay choice share one sequence: recompute
 * the lap duration, then reset the left-to-right timebase and re-request earlier data.
 */
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Events;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Automation.Api;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DataRanges;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.Views;
using SELNEVO.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed partial class WaveformDisplayViewModel : DisplayViewModelBase, IWaveformDisplayViewModel, IPrintableDisplayViewModel, ISessionValidator, IAutomationRangeValueControl, IDroppable, IKeyHandlingSupported, IUpdateable, IStatisticsSettings, IDockableDisplay, IDisplayPrivateTimeBase, IXAxisMappingConsumer, IAutomationServiceProvider<IWaveformDisplayService>
    {
        #region Public Properties

        /// <summary>
        /// Horizontal offset of the background image, with 0 as the default; a change resends all
        /// background image settings to the display control through
        /// SendBackgroundImageVarsToDisplayControl.
        /// </summary>
        public int BackgroundImageOffsetLeft
        {
            get { return this.GetPropertyValue(0); }
            // The getter's current value is passed as the value to compare against, and the resend
            // runs only when SetPropertyValue returns true, so assigning an unchanged offset does
            // nothing further.
            set { if (this.SetPropertyValue(this.BackgroundImageOffsetLeft, value)) { SendBackgroundImageVarsToDisplayControl(); } }
        }

        /// <summary>
        /// Vertical counterpart of BackgroundImageOffsetLeft, with the same default and the same
        /// resend on change.
        /// </summary>
        public int BackgroundImageOffsetTop
        {
            get { return this.GetPropertyValue(0); }
            set { if (this.SetPropertyValue(this.BackgroundImageOffsetTop, value)) { SendBackgroundImageVarsToDisplayControl(); } }
        }

        /// <summary>
        /// Background image path, empty by default; like the offsets, a changed path resends the
        /// background image settings.
        /// </summary>
        public string BackgroundImagePath
        {
            get { return this.GetPropertyValue(string.Empty); }
            set { if (this.SetPropertyValue(this.BackgroundImagePath, value)) { SendBackgroundImageVarsToDisplayControl(); } }
        }

        /// <summary>
        /// True only when there is more than one composite session, at least one parameter set
        /// controller exists, and the primary session is not both loaded and panning.
        /// </summary>
        private bool CanDragSessionOffset
        {
            get
            {
                // # of sessions greater than one
                // panner not loaded
                // session loaded
                bool sessionCount = this.CompositeSessionContainerController.CompositeSessions.Count > 1;
                bool sessionState = this.CompositeSessionContainerController.PrimaryCompositeSession?.State == SessionState.Loaded;
                bool panner = this.CompositeSessionContainerController.PannerState() == PanningState.Panning;

                // parameter sets exist
                bool parameters = this.ParameterSetProvider.ParameterSetControllers.Count > 0;

                // Worked example: with two sessions, a loaded primary and the panner panning,
                // sessionState and panner are both true, so the middle term is false and dragging
                // is refused; if the primary session is null, sessionState is false and the middle
                // term passes.
                return sessionCount && (!sessionState || !panner) && parameters;
            }
        }

        /// <summary>
        /// Circuit definition setting, "Auto" by default; a changed value clears the circuit
        /// information provider's cache so cached information for the old definition is discarded.
        /// </summary>
        public String CircuitDefinition
        {
            get { return this.GetPropertyValue("Auto"); }
            set
            {
                if (this.SetPropertyValue(this.CircuitDefinition, value))
                {
                    this.circuitInformationProvider.ClearCache();
                }
            }
        }

        /// <summary>
        /// Source that feeds the circuit stripe, None by default; any value other than None sets
        /// the stripe up and tells the timebase validator to show it.
        /// </summary>
        public CircuitStripeSource CircuitStripeSource
        {
            get
            {
                // Use a nullable backing value because we need this information before the preferences are loaded.
                // return a default value until it's loaded.
                if (this.circuitStripeSource == null)
                {
                    // The stored value is read at most once here; after that the nullable field
                    // answers every get.
                    this.circuitStripeSource = this.GetPropertyValue(CircuitStripeSource.None);
                }

                return this.circuitStripeSource.Value;
            }

            set
            {
                // The backing field, not the getter, is passed as the current value, so a set made
                // before any get passes null as the current value.
                if (this.SetPropertyValue(this.circuitStripeSource, value))
                {
                    this.circuitStripeSource = value;

                    // Because we explicitly use this.circuitStripeSource in SetUpCircuitStripe, we need to set it eagerly.
                    if (this.circuitStripeSource != CircuitStripeSource.None)
                    {
                        // Setup runs only for a real source; switching back to None skips it, and
                        // the validator flag below is then set false.
                        SetupCircuitStripe();
                    }

                    // Updated on every changed value, including a change to None, so the
                    // validator's stripe flag matches the setting.
                    this.timebaseValidator.ShowCircuitStripe = (this.circuitStripeSource != CircuitStripeSource.None);
                }
            }
        }

        /// <summary>
        /// Commands behind the context menu entries; each has a private setter, so they are
        /// assigned inside the view model and bindings only read them.
        /// </summary>
        public ICommand ContextMenuCopyLegendCommand { get; private set; }
        public ICommand ContextMenuCopyLegendSelectedCommand { get; private set; }
        public ICommand ContextMenuCursorCommand { get; private set; }
        public ICommand ContextMenuCycleXAxisModesCommand { get; private set; }
        public ICommand ContextMenuDeleteParametersCommand { get; private set; }
        public ICommand ContextMenuDragCompositeSessionOffsetCommand { get; private set; }
        public ICommand ContextMenuHideParametersCommand { get; private set; }
        /// <summary>
        /// Rebuilt by GetContextMenuItemsForDisplay on every read rather than held in a stored
        /// list.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => this.GetContextMenuItemsForDisplay();
        public ICommand ContextMenuReferenceCursorCommand { get; private set; }
        public ICommand ContextMenuSetXAxisMappingCommand { get; private set; }
        public ICommand ContextMenuShowDockingAreaCommand { get; private set; }
        public ICommand ContextMenuShowEventFiltersCommand { get; private set; }
        public ICommand ContextMenuShowMaskedEventsCommand { get; private set; }
        public ICommand ContextMenuShowScatterplotCommand { get; private set; }
        public ICommand ContextMenuShowStatisticsCommand { get; private set; }
        public ICommand ContextMenuShowStatisticsDeltaCommand { get; private set; }
        public ICommand ContextMenuShowStatisticsMaxCommand { get; private set; }
        public ICommand ContextMenuShowStatisticsMeanCommand { get; private set; }
        public ICommand ContextMenuShowStatisticsMinCommand { get; private set; }
        public ICommand ContextMenuShowStatisticsStdDevCommand { get; private set; }
        public ICommand ContextMenuUndoZoomCommand { get; private set; }
        public ICommand ContextMenuZeroTimeDifferenceCommand { get; private set; }
        public ICommand ContextMenuZoomBoxCommand { get; private set; }
        public ICommand ContextMenuZoomCommand { get; private set; }

        /// <summary>
        /// Start time of the current lap, null when not known; a change raises the lap-reset flags
        /// for both the data ranges manager and the scene controller.
        /// </summary>
        private long? CurrentLapStartTime
        {
            get
            {
                return this.currentLapStartTime;
            }

            set
            {
                // Lifted nullable comparison: null to null or the same time is ignored, while null
                // to a value, a value to null, or a new time all set both flags.
                if (this.CurrentLapStartTime != value)
                {
                    this.currentLapStartTime = value;
                    this.dataRangesManagerLapReset = true;
                    this.sceneControllerLapReset = true;
                }
            }
        }

        /// <summary>
        /// Current, minimum and maximum values come straight from the scene, with no caching here.
        /// </summary>
        public long CurrentValue => this.scene.CurrentValue;

        /// <summary>
        /// Graphics cursor for the display; change notification is raised only when a different
        /// cursor is assigned.
        /// </summary>
        public GraphicsCursor Cursor
        {
            get => this.cursor;

            set
            {
                if (this.cursor == value)
                {
                    return;
                }

                this.cursor = value;
                this.NotifyPropertyChanged(nameof(this.Cursor));
            }
        }

        /// <summary>
        /// Minimum cursor precision, 3 by default and clamped to 0..9 before it is stored.
        /// </summary>
        public short CursorMinimumPrecision
        {
            get { return this.GetPropertyValue((short)3); }
            set
            {
                // Clamp example: 12 is stored as 9 and -2 as 0; only a changed clamped value
                // refreshes the display properties and redraws the interactive graphics.
                if (value < 0)
                {
                    value = 0;
                }
                else if (value > 9)
                {
                    value = 9;
                }
                if (this.SetPropertyValue(this.CursorMinimumPrecision, value))
                {
                    this.UpdateDisplayProperties();
                    this.scene.RedrawInteractiveGraphics();
                }
            }
        }

        /// <summary>
        /// Cursor mode, Value by default, mirrored to the legend on change; Gradient mode needs its
        /// gradient cursor initialised and the display invalidated.
        /// </summary>
        public CursorMode CursorMode
        {
            get { return this.GetPropertyValue(CursorMode.Value); }
            set
            {
                // Read before the set so that a move away from Gradient can still be detected
                // after the new value is stored.
                CursorMode prevValue = this.CursorMode;

                // Trace: Value to Gradient initialises the gradient cursor in the first inner
                // test; Gradient to Value only invalidates through the prevValue test; Gradient to
                // Gradient reports no change and falls through to the else branch.
                if (this.SetPropertyValue(this.CursorMode, value))
                {
                    this.Legend.UpdateCursorMode(CursorMode);
                    if (CursorMode == CursorMode.Gradient)  // we need to regenerate the graph
                    {
                        scene.InitialiseGradientCursor();
                        this.scene.InvalidateTheDisplay(true);
                    }

                    // destroy the gradient graph when navigating away
                    if (prevValue == CursorMode.Gradient)
                    {
                        this.scene.InvalidateTheDisplay(true);
                    }

                } else if (value == CursorMode.Gradient)    // regenerate the graph even when set to the same
                {
                    scene.InitialiseGradientCursor();
                    this.scene.InvalidateTheDisplay(true);
                }
            }
        }

        /// <summary>
        /// Maximum interval between data requests; the getter reloads the backing field from the
        /// performance settings on every read, and the setter forwards a changed value to the data
        /// requests manager.
        /// </summary>
        private TimeSpan DataRequestsMaximumUpdateInterval
        {
            get
            {
                this.dataRequestsMaximumUpdateInterval = this.performanceSettingsProvider.GetWaveformDataRequestsMaximumUpdateInterval();
                return this.dataRequestsMaximumUpdateInterval;
            }

            set
            {
                // The comparison is against the backing field, which holds the provider's latest
                // value only if a read happened since the last set.
                if (this.dataRequestsMaximumUpdateInterval != value)
                {
                    this.dataRequestsMaximumUpdateInterval = value;
                    this.dataRequestsManager.DataRequestsMaximumUpdateInterval = value;
                }
            }
        }

        /// <summary>
        /// Types that may be dropped on the display, as reported by the scene controller.
        /// </summary>
        public Type[] DataTypes => this.sceneController.DroppableDataTypes;

        /// <summary>
        /// Debug text for the view; notification fires only for a different string.
        /// </summary>
        public string DebugInfo
        {
            get => this.debugInfo;

            set
            {
                if (this.debugInfo == value)
                {
                    return;
                }

                this.debugInfo = value;
                this.NotifyPropertyChanged(nameof(this.DebugInfo));
            }
        }

        public ICommand DeselectAllCommand { get; set; }

        /// <summary>
        /// Print mode always uses white regardless of the stored background color; otherwise the
        /// stored color is used, with default(Color) as the fallback.
        /// </summary>
        private Color DisplayBackgroundColor =>
            this.IsInPrintMode ?
            Colors.White :
            this.GetPropertyColorValue(default(Color));

        public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;

        /// <summary>
        /// Display refresh counterpart of DataRequestsMaximumUpdateInterval: each read reloads from
        /// the performance settings, and a changed set is forwarded to the scene.
        /// </summary>
        private TimeSpan DisplayRefreshMaximumUpdateInterval
        {
            get
            {
                this.displayRefreshMaximumUpdateInterval = this.performanceSettingsProvider.GetWaveformDisplayRefreshMaximumUpdateInterval();
                return this.displayRefreshMaximumUpdateInterval;
            }

            set
            {
                if (this.displayRefreshMaximumUpdateInterval != value)
                {
                    this.displayRefreshMaximumUpdateInterval = value;
                    this.scene.DisplayRefreshMaximumUpdateInterval = value;
                }
            }
        }

        public IList<string> DisplaysNotToClose { get; }
        /// <summary>
        /// Whether traces are drawn left to right, false by default and cached in a nullable field
        /// after the first read.
        /// </summary>
        public bool DrawLeftToRight
        {
            get
            {
                if (this.drawLeftToRight == null)
                {
                    this.drawLeftToRight = this.GetPropertyValue(false);
                }

                return this.drawLeftToRight.Value;
            }

            set
            {
                // Like CircuitStripeSource, the nullable field is passed as the current value; it
                // is updated before the follow-up calls so that they all read the new mode.
                if (this.SetPropertyValue(this.drawLeftToRight, value))
                {
                    this.drawLeftToRight = value;

                    if (this.drawLeftToRight.Value)
                    {
                        // Lap duration is recomputed only when turning the mode on; turning it off
                        // still drops the cache, invalidates and resets the timebase.
                        SetupLapDuration();
                    }

                    // clear the cache so we can re-request data in the scene - with a different duration
                    this.displayCache.DropCache();
                    this.scene.InvalidateTheDisplay(false);

                    // this makes us re-request the previous time range when released
                    ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();

                    // don't consider 'event' data for left-to-right
                    this.dataRequestsManager.IsLeftToRight = CanDrawLeftToRight();
                }
            }
        }

        public IEventMarkerPopupViewModel EventMarkerPopupViewModel { get; set; }
        /// <summary>
        /// The scene controller serves as the graphics interaction object.
        /// </summary>
        public IGraphicsInteraction GraphicsInteraction => this.sceneController;

        public IGraphicsRenderer GraphicsRenderer => this.scene.GraphicsRenderer;

        /// <summary>
        /// Grid drawing mode, Behind by default; a change refreshes the display properties and
        /// invalidates the display.
        /// </summary>
        public ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.GridDisplayMode GridDisplayMode
        {
            get => this.GetPropertyValue(ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.GridDisplayMode.Behind);

            set
            {
                if (this.SetPropertyValue(this.GridDisplayMode, value))
                {
                    this.UpdateDisplayProperties();
                    this.scene.InvalidateTheDisplay(false);
                }
            }
        }

        /// <summary>
        /// Header visibility, true by default, with no action beyond storing the value.
        /// </summary>
        public bool HeaderVisible
        {
            get => this.GetPropertyValue(true);

            set => this.SetPropertyValue(this.HeaderVisible, value);
        }

        /// <summary>
        /// Highlight transparency, 64 by default, clamped to the 0..255 alpha range; for example,
        /// 300 is stored as 255 and -5 as 0.
        /// </summary>
        public int HighlightAlpha
        {
            get => this.GetPropertyValue(64);
            set
            {
                if (value < 0)
                {
                    value = 0;
                }

                if (value > 255)
                {
                    value = 255;
                }

                if (this.SetPropertyValue(this.HighlightAlpha, value))
                {
                    this.UpdateDisplayProperties();
                    this.scene.InvalidateTheDisplay(false);
                }
            }
        }

        /// <summary>
        /// Highlight mode, Flash by default; a change refreshes the display properties and
        /// invalidates the display.
        /// </summary>
        public HighlightMode HighlightMode
        {
            get => this.GetPropertyValue(HighlightMode.Flash);
            set
            {
                if (this.SetPropertyValue(this.HighlightMode, value))
                {
                    this.UpdateDisplayProperties();
                    this.scene.InvalidateTheDisplay(false);
                }
            }
        }

        /// <summary>
        /// Generic x-axis mode is held on the legend rather than in stored preferences; the setter
        /// has no equality check, so every assignment reruns the lap duration and timebase reset.
        /// </summary>
        private bool InGenericXAxisMode
        {
            get => this.Legend.InGenericXAxisMode;

            set
            {
                // update across the board in response to the main view model, obviously not vice  versa!

                this.Legend.InGenericXAxisMode = value;
                // The update is skipped when eosDataRequestsManager is null.
                this.eosDataRequestsManager?.UpdateInGenericXAxisMode(value);

                // Read back from the legend after assignment, so the lap duration is recomputed
                // only when entering generic mode.
                if (this.InGenericXAxisMode)
                {
                    SetupLapDuration();
                }

                // this makes us re-request previous time range when changing between different generic x axis modes
                ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();
            }
        }

        /// <summary>
        /// True only when overlay mode and generic x-axis mode are both on.
        /// </summary>
        private bool IsComputingTimeDelta => this.inOverlayMode && this.InGenericXAxisMode;

        /// <summary>
        /// Context menu and display activity are plain field-backed flags raised through
        /// SetProperty, not stored display preferences.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get => this.isContextMenuOpen;

            set => this.SetProperty(ref this.isContextMenuOpen, value, nameof(this.IsContextMenuOpen));
        }

        public bool IsDisplayActive
        {
            get => this.isDisplayActive;

            set => this.SetProperty(ref this.isDisplayActive, value, nameof(this.IsDisplayActive));
        }
        
        /// <summary>
        /// On change, the focus state is copied to LegendIsActive, so losing focus also clears it.
        /// </summary>
        public bool IsLegendKeyboardFocusWithin
        {
            get => this.GetPropertyValue(false);

            set
            {
                if (this.SetPropertyValue(this.IsLegendKeyboardFocusWithin, value))
                {
                    // Focus in the legend sets LegendIsActive.
                    this.LegendIsActive = value; 
                }
            }
        }

        /// <summary>
        /// A change is forwarded to the scene controller through SetReferenceCursorIsActive.
        /// </summary>
        public bool IsReferenceCursorActive
        {
            get => this.GetPropertyValue(false);

            set
            {
                if (this.SetPropertyValue(this.IsReferenceCursorActive, value))
                {
                    this.sceneController.SetReferenceCursorIsActive(this.IsReferenceCursorActive);
                }
            }
        }

        /// <summary>
        /// On change, scene keyboard focus is mirrored into SceneIsActive, including clearing it
        /// when focus leaves.
        /// </summary>
        public bool IsSceneKeyboardFocusWithin
        {
            get => this.GetPropertyValue(false);

            set
            {
                if (this.SetPropertyValue(this.IsSceneKeyboardFocusWithin, value))
                {
                    this.SceneIsActive = value;
                }
            }
        }

        public override string Key => Resources.DisplayKey;

        /// <summary>
        /// Lap distance, lap duration and the previous lap start time are private state, not stored
        /// preferences.
        /// </summary>
        private long LapDistance { get; set; }

        private long LapDuration { get; set; }

        /// <summary>
        /// Left-to-right gap percentage, 0 by default and cached after the first read; values are
        /// stored without clamping, and a change invalidates the display.
        /// </summary>
        public int LeftToRightGapPercentage
        {
            get
            {
                if (this.leftToRightGapPercentage == null)
                {
                    this.leftToRightGapPercentage = this.GetPropertyValue(0);
                }

                return this.leftToRightGapPercentage.Value;
            }

            set
            {
                if (this.SetPropertyValue(this.leftToRightGapPercentage, value))
                {
                    this.leftToRightGapPercentage = value;
                    this.scene.InvalidateTheDisplay(false);
                }
            }
        }

        /// <summary>
        /// Which lap the left-to-right view overlays, FastestLap by default; a change recomputes
        /// the lap duration before resetting the timebase and re-requesting earlier data.
        /// </summary>
        public LeftToRightOverlay LeftToRightOverlay
        {
            get
            {
                if (this.leftToRightOverlay == null)
                {
                    this.leftToRightOverlay = this.GetPropertyValue(LeftToRightOverlay.FastestLap);
                }

                return this.leftToRightOverlay.Value;
            }

            set
            {
                if (this.SetPropertyValue(this.leftToRightOverlay, value))
                {
                    this.leftToRightOverlay = value;
                    this.SetupLapDuration();
                    this.ResetLeftToRightTimebaseAndRequestPreviousTimebaseData();
                }
            }
        }

        public LegendViewModel Legend { get; private set; }

        /// <summary>
        /// All three conditions must hold; for example, a visible legend with parameter sets but no
        /// composite sessions is not available.
        /// </summary>
        public bool LegendAvailable => this.LegendVisible && this.ParameterSetProvider.ParameterSetControllers.Any() && this.CompositeSessions.Any();

        /// <summary>
        /// Legend font size with DefaultLegendFontSize as the fallback, stored with no further
        /// action.
        /// </summary>
        public int LegendFontSize
        {
            get => this.GetPropertyValue(DefaultLegendFontSize);

            set { this.SetPropertyValue(this.LegendFontSize, value); }
        }

        /// <summary>
        /// Setting true makes the display active: if it already is, OnIsActiveChanged is called
        /// directly so activation handling still runs; otherwise IsActive is set. Setting false
        /// only stores the value.
        /// </summary>
        public bool LegendIsActive
        {
            get => this.GetPropertyValue(false);

            set
            {
                if (this.SetPropertyValue(this.LegendIsActive, value))
                {
                    if (value)
                    {
                        if (this.IsActive)
                        {
                            this.OnIsActiveChanged();
                        }
                        else
                        {
                            this.IsActive = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Legend layout options, stored with no further action here.
        /// </summary>
        public Dock LegendPosition
        {
            get => this.GetPropertyValue(Dock.Left);

            set { this.SetPropertyValue(this.LegendPosition, value); }
        }

        public bool LegendShowGrid
        {
            get => this.GetPropertyValue(true);

            set { this.SetPropertyValue(this.LegendShowGrid, value); }
        }

        public bool LegendShowTitleBar
        {
            get => this.GetPropertyValue(false);

            set { this.SetPropertyValue(this.LegendShowTitleBar, value); }
        }

        /// <summary>
        /// A change is pushed to the legend's ShowUnits.
        /// </summary>
        public bool LegendShowUnits
        {
            get => this.GetPropertyValue(true);

            set
            {
                if (this.SetPropertyValue(this.LegendShowUnits, value))
                {
                    this.Legend.ShowUnits = value;
                }
            }
        }

        /// <summary>
        /// A change updates the legend's warning indicators through UpdateLegendWarningIndicators.
        /// </summary>
        public bool LegendShowWarningIndicators
        {
            get => this.GetPropertyValue(false);

            set
            {
                if (this.SetPropertyValue(this.LegendShowWarningIndicators, value))
                {
                    this.UpdateLegendWarningIndicators(value);
                }
            }
        }

        public AtlasHorizontalAlignment LegendValueAlignment
        {
            get => this.GetPropertyValue(AtlasHorizontalAlignment.Right);

            set { this.SetPropertyValue(this.LegendValueAlignment, value); }
        }

        public bool LegendVisible
        {
            get => this.GetPropertyValue(true);

            set { this.SetPropertyValue(this.LegendVisible, value); }
        }

        /// <summary>
        /// Live interval for generic mode, held by the timebase helper; the first read loads the
        /// stored value, 500 by default, and the load flag stops later reads from reloading it.
        /// </summary>
        public double LivePrivateTimebaseGenericInterval
        {
            get
            {
                if (!this.liveGenericZoomLoaded)
                {
                    this.timebaseHelper.LivePrivateTimebaseGenericInterval = this.GetPropertyValue(500d);
                    // A stored zero, or any magnitude below double.Epsilon, is replaced with 500,
                    // so the generic interval is not zero after loading.
                    if (Math.Abs(this.timebaseHelper.LivePrivateTimebaseGenericInterval) < double.Epsilon)
                    {
                        this.timebaseHelper.LivePrivateTimebaseGenericInterval = 500d;
                    }
                    this.liveGenericZoomLoaded = true;
                }

                return this.timebaseHelper.LivePrivateTimebaseGenericInterval;
            }
            // The setter updates only the timebase helper and leaves the load flag alone, so a set
            // made before the first read is overwritten by the stored value on that read;
            // differences below double.Epsilon count as equal.
            set
            {
                if (Math.Abs(this.timebaseHelper.LivePrivateTimebaseGenericInterval - value) < double.Epsilon)
                {
                    return;
                }

                this.timebaseHelper.LivePrivateTimebaseGenericInterval = value;
            }
        }

        /// <summary>
        /// Time-based live interval, loaded once from the stored value with 0 as the default;
        /// unlike the generic interval, a zero is kept as loaded.
        /// </summary>
        public long LivePrivateTimebaseInterval
        {
            get
            {
                if (!this.liveZoomLoaded)
                {
                    this.timebaseHelper.LivePrivateTimebaseInterval = this.GetPropertyValue(0L);
                    this.liveZoomLoaded = true;
                }

                return this.timebaseHelper.LivePrivateTimebaseInterval;
            }
            set
            {
                if (this.timebaseHelper.LivePrivateTimebaseInterval == value)
                {
                    return;
                }

                this.timebaseHelper.LivePrivateTimebaseInterval = value;
            }
        }

        /// <summary>
        /// Masks events of every priority; a change sets the mask and re-requests event data for
        /// the current timebase, but unlike the per-priority masks it does not rebuild the event
        /// filter.
        /// </summary>
        public bool MaskEventsAll
        {
            get => this.GetPropertyValue(false);
            set
            {
                if (this.SetPropertyValue(this.MaskEventsAll, value))
                {
                    this.eventRetrievalAndVisibility.MaskAll = value;
                    this.eventDataService.RequestEventDataForTimebaseAndUpdateCache(this.CompositeSessionContainerController, this.InGenericXAxisMode, this.DrawLeftToRight);
                }
            }
        }

        public bool MaskEventsHigh
        {
            get => this.GetPropertyValue(false);
            set
            {
                if (this.SetPropertyValue(this.MaskEventsHigh, value))
                {
                    // The mask flag is set first so that ToPriorityMask includes it when the
                    // filter is rebuilt; the re-request then uses the current generic x-axis and
                    // left-to-right modes.
                    this.eventRetrievalAndVisibility.MaskHigh = value;
                    this.eventFilterService.UpdateFilter(this.currentEventFilters, this.eventRetrievalAndVisibility.ToPriorityMask, false);
                    this.eventDataService.RequestEventDataForTimebaseAndUpdateCache(this.CompositeSessionContainerController, this.InGenericXAxisMode, this.DrawLeftToRight);
                }
            }
        }

        public bool MaskEventsLow
        {
            get { return this.GetPropertyValue(false); }
            set
            {
                if (this.SetPropertyValue(this.MaskEventsLow, value))
                {
                    // Same order as MaskEventsHigh: mask flag, then filter rebuild, then event
                    // data request.
                    this.eventRetrievalAndVisibility.MaskLow = value;
                    this.eventFilterService.UpdateFilter(this.currentEventFilters, this.eventRetrievalAndVisibility.ToPriorityMask, false);
                    this.eventDataService.RequestEventDataForTimebaseAndUpdateCache(this.CompositeSessionContainerController, this.InGenericXAxisMode, this.DrawLeftToRight);
                }
            }
        }

        public bool MaskEventsMedium
        {
            get { return this.GetPropertyValue(false); }
            set
            {
                if (this.SetPropertyValue(this.MaskEventsMedium, value))
                {
                    // Same order again for the medium priority mask.
                    this.eventRetrievalAndVisibility.MaskMedium = value;
                    this.eventFilterService.UpdateFilter(this.currentEventFilters, this.eventRetrievalAndVisibility.ToPriorityMask, false);
                    this.eventDataService.RequestEventDataForTimebaseAndUpdateCache(this.CompositeSessionContainerController, this.InGenericXAxisMode, this.DrawLeftToRight);
                }
            }
        }

        public long MaxValue => this.scene.MaxValue;

        public long MinValue => this.scene.MinValue;

        /// <summary>
        /// Name column width persisted as an invariant-culture string, so it reads back the same
        /// under any UI culture, with DataGridLengthAuto as the fallback string.
        /// </summary>
        public DataGridLength NameColumnWidth
        {
            get => (DataGridLength)DataGridLengthConverter.ConvertFromInvariantString(this.GetPropertyValue(DataGridLengthAuto));

            // Uses the one-argument SetPropertyValue overload, passing only the converted string
            // and no current value.
            set => this.SetPropertyValue(DataGridLengthConverter.ConvertToInvariantString(value));
        }

        public override string ParameterPropertiesViewName => Resources.ParameterPropertiesViewName;

        /// <summary>
        /// Parameter drawing order, Backmost by default; a change refreshes the display properties
        /// and invalidates the display.
        /// </summary>
        public ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.ParameterZOrder ParameterZOrder
        {
            get => this.GetPropertyValue(ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.ParameterZOrder.Backmost);

            set
            {
                if (this.SetPropertyValue(this.ParameterZOrder, value))
                {
                    this.UpdateDisplayProperties();
                    this.scene.InvalidateTheDisplay(false);
                }
            }
        }

        private long PreviousLapStartTime { get; set; }

        /// <summary>
        /// There is no equality check: every assignment stores the point and forwards it to the
        /// scene controller, even when the value is unchanged.
        /// </summary>
        public long ReferenceCursorStartPoint
        {
            get => this.referenceCursorStartPoint;

            set
            {
                this.referenceCursorStartPoint = value;
                this.sceneController.SetReferenceCursorStartPoint(value);
            }
        }
        #endregion
    }
}
