using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.F1Timeline.Helpers;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.Properties;
using ZenteRix.Plugins.F1Timeline.Signals;
using ZenteRix.Plugins.F1Timeline.View;
using ZenteRix.Plugins.F1Timeline.ViewModel;
using ZenteRix.Platform.Presentation.Wpf.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Globalization;
using System.ComponentModel.Composition;

namespace ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems
{
    /// <summary>
    /// Represents the horizontal strip in the session list that shows the session's info and laps details.
    /// </summary>
    internal class CompositeSessionItem : DisposableBase, ICompositeSessionItem
    {
        private const string ContexMenuHeader = "Session Details";
        private readonly ISessionDetailsDefaultsConfigurationService configurationService;
        /// <summary>
        /// Unit label used for the offset when the active display maps its x axis to something
        /// other than time but the mapping instance gives no DisplayUnits of its own.
        /// </summary>
        private const string DefaultUnit = "m";
        /// <summary>
        /// Mapping name that counts as plain time; any other non-empty mapping name on the active
        /// display makes the offset text and input be treated in that mapping's units instead of
        /// seconds.
        /// </summary>
        private const string TimeMapping = "Time";

        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        private readonly ISetCompareService setCompareService;
        private readonly ISessionUnloadRequestFactory sessionUnloadRequestFactory;
        private readonly ISignalBus signalBus;
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Collects the signal-bus subscriptions made in SubscribeToSignals so
        /// OnDisposeManagedResources can end all of them with one Dispose call.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        /// <summary>
        /// These Image objects are never added to the canvas; they only hold decoded bitmaps whose
        /// Source is handed to the visible images, so each picture is loaded once per item.
        /// </summary>
        private Image bitmapFastestIcon;             // fastest icon
        private Image bitmapPrevLapIcon;             // prev lap icon
        private Image bitmapNextLapIcon;             // next lap icon
        private VisualBrush visualBrushFastestLap;   // show the fastest lap in the session
        private Color sessionColor;
        /// <summary>
        /// Layout sizes in device-independent units. UiCompareModeDropDownPaddingTotal plus the
        /// drag icon width plus 2 make up the compare controls' share of the row.
        /// UiLapsRectanglePadding and UiLapsRectangleBackgroundPadding are the distances from the
        /// laps drop-down start to the compare controls and to the lap bar. The shortcut constants
        /// place the three lap buttons after the 130-wide laps drop-down.
        /// </summary>
        private const int UiCompareModeDropDownPaddingTotal = 63;
        private const double UiImageIconHeight = 18;
        private const double UiImageIconWidth = 18;
        private const double UiLapRectangleHeight = 10;
        private const double UiLapRectangleTopOffset = 4;
        private const double UiLapsRectanglePadding = 196;
        private const double UiLapsRectangleBackgroundPadding = 203;
        private const double UiShortcutImageFirstItemStartOffsetX = 132;
        private const double UiShortcutImageSpaceBetweenImages = 19;
        private const double UiSessionIconPadding = 32.0;
        private const double UiSessionIconPaddingLeft = 6;
        private const double UiSessionNameLeftPadding = 6;
        private const int ElementsMargin = 2;

        private Canvas canvasCompositeSession;
        private TextBlock textBlockSessionDetails;
        private ComboBox comboDropDownLaps;              // lap times, this is bound to a session marker and display selector
        private ComboBox comboDropDownCompareMode;       // compare mode selector
        private TextBox textBoxSessionOffsetForCompare;  // offset (seconds for now) for a session
        private Label offsetUnits;                       // offset units display
        private Image imagePrevLap;                      // show prev lap in timeline
        private Image imageNextLap;                      // show next lap in timeline
        private Image imageFastestLap;                   // show fastest lap in timeline

        private Canvas canvasSessionLapsBackground; // all the laps in the session
        private Canvas canvasSessionLaps;           // all the laps in the session
        private Canvas canvasFastestLap;            // show the fastest lap in the session
        private Rectangle rectSelectedTimebase;     // selected timebase from shift drag on canvasSessionLaps
        private Rectangle rectMouseDraggingRegion;  // mouse draggging location
        private Rectangle rectSessionIcon;          // a circle icon representing the session in the timeline
        private Rectangle rectSessionIconBackground; // background of a circle icon representing the session in the timeline
        private Line lineCursorPosn;                // cursor position in the session (current timecode position in playback)
        private ToolTip toolTipLapInformation;      // a tooltip showing lap details
        private ToolTip toolTipSessionDetailsInformation;
        private List<string> sessionDetailKeysSelected;
        private Popup popupSessionColourPicker;         // color picker popup
        private ComboBox colorPickerSession;        // color picker
        /// <summary>
        /// Pool of lap marker lines reused across SetLapStartPercentages calls: entries are only
        /// appended and never removed, and each call hides them or re-adds them to
        /// canvasSessionLaps as needed.
        /// </summary>
        private readonly List<Line> lineLapMarkers; // where the vertical lap markers are in the session

        /// <summary>
        /// Fraction of canvasSessionLaps' actual width under the mouse, 0 at the left edge and 1 at
        /// the right; refreshed on every mouse move over the lap bar and read when the lap tooltip
        /// content is built.
        /// </summary>
        private double mouseLastKnownPercentage;    // keeps track of mouse position
        /// <summary>
        /// -1 is the 'no selection start' value: MouseMove and MouseUp ignore drags while it holds
        /// -1, a single click stores the click fraction, and a double click that resolves a range
        /// resets it to -1.
        /// </summary>
        private double mouseDownPercentage;         // keeps track of start of timebase selection (start at left button mouse down and end at left button mouse up)
        /// <summary>
        /// DateTime.MinValue until the first mouse-down; MouseUp compares its ticks with the
        /// current time to filter out presses shorter than a tenth of a second.
        /// </summary>
        private DateTime mouseDownTime;             // keeps track of the time of left button mouse down to determine if a real mouse drag happened

        private List<LapPercentualInfo> lapStartPercentages; // holds all lap start positions for the session - session startTime to session endTime - 0 to 1
        private double cursorStartPercentage;       // start position in the session
        private bool cursorIsVisible;               // indicates the cursor's visibility
        private double timebaseStartPercentage;     // timebase start position in the session
        private double timebaseEndPercentage;       // timebase end position in the session
        /// <summary>
        /// Index into lapStartPercentages of the lap to highlight as fastest; -1 means none, which
        /// collapses the fastest-lap band.
        /// </summary>
        private int fastestLapIndex;

        private readonly CompositeSessionContainerIdentifier compositeSessionContainerId;
        private readonly List<CompositeSessionIdentifier> compositeSessionIds;
        private readonly ICompareSetItem parentItem;
        private string sessionName;
        private Image imageDragOffset;
        private Image bitmapDragOffsetIconBlack; // drag icon in black already loaded as bitmap image
        private Image bitmapResetOffset;
        private Image bitmapDragOffsetIconWhite; // drag icon in white already loaded as bitmap image
        private Image imageResetOffset;
        /// <summary>
        /// Three states drive the session icon in UpdateSessionIcon: true draws a filled square,
        /// false a thin colored outline, and null a thick colored outline.
        /// </summary>
        private bool? sessionIsEnabled = true;
        /// <summary>
        /// Supplied by SetCompositeSessionDetails and read by SetLapMarkerSelectionFromFastestLap;
        /// it stays null until then, which makes that method do nothing.
        /// </summary>
        private ILap fastestLap;

        /// <summary>
        /// Order in the constructor matters. Services are copied first because the UI set-up
        /// already calls FindCompositeSessionController and GetCurrentCompareOffset.
        /// CompositeSessionId is assigned before the UI because the outer canvas takes its Uid from
        /// it, and the view model exists before the UI because the laps drop-down binds to it.
        /// Subscriptions come last, after every element a handler touches has been created.
        /// </summary>
        public CompositeSessionItem(ICompareSetItem parentItem, CompositeSessionContainerIdentifier compositeSessionContainerId, CompositeSessionIdentifier compositeSessionId,
            ITimelineViewModelServices timelineServices)            
        {
            dialogProvider = timelineServices.DialogProvider;
            schedulerProvider = timelineServices.SchedulerProvider;
            sessionService = timelineServices.SessionService;
            setCompareService = timelineServices.SetCompareService;
            sessionUnloadRequestFactory = timelineServices.SessionUnloadRequestFactory;
            signalBus = timelineServices.SignalBus;
            activeDisplayManager = timelineServices.ActiveDisplayManager;
            xAxisMappingsController = timelineServices.XAxisMappingsController;
            configurationService = timelineServices.ConfigurationService;

            this.parentItem = parentItem;
            this.compositeSessionContainerId = compositeSessionContainerId;
            CompositeSessionId = compositeSessionId;
            compositeSessionIds = new List<CompositeSessionIdentifier>(); // to support multi-camera per set

            lineLapMarkers = new List<Line>();

            // Start-up values mean 'nothing yet': no drag start, no cursor position, an empty
            // timebase band from 0 to 0 and no fastest lap, so the first
            // UpdateDisplayPositionOffsets can replay them without drawing anything stray.
            mouseDownPercentage = -1;
            mouseDownTime = DateTime.MinValue;

            lapStartPercentages = new List<LapPercentualInfo>();
            cursorStartPercentage = -1;
            timebaseStartPercentage = 0;
            timebaseEndPercentage = 0;
            fastestLapIndex = -1;

            // The factory receives the lap-marker factory so the view model can build the items
            // shown in the laps drop-down; its SelectedMarkerChanged event is hooked here and
            // unhooked on dispose.
            ViewModel = timelineServices.CompositeSessionItemViewModelFactory.Create(timelineServices.LapMarkerViewModelFactory);
            ViewModel.SelectedMarkerChanged += HandleSelectedMarkerChanged;

            InitialiseGraphicsItemsAndUiElements();

            // Unhooked again in OnDisposeManagedResources; the handler only touches summaries that
            // belong to this item's container.
            sessionService.LiveSessionUpdated += HandleLiveSessionUpdated; // to update state and other properties of the SessionSummary (in this session)

            SubscribeToSignals();
        }

        public ICompositeSessionItemViewModel ViewModel { get; }

        /// <summary>
        /// Returns the single outer canvas; the strip's elements are children of it, so callers add
        /// only this canvas to their own layout.
        /// </summary>
        public Canvas GetCanvas()
        {
            return canvasCompositeSession;
        }

        /// <summary>
        /// Handles what happens when the offset drag ends. 
        /// </summary>
        /// <param name="obj"></param>
        private void HandleDragSessionOffsetEnd(DragSessionOffsetEnd obj)
        {
            // DragSessionOffsetEnd carries a container identifier, so every item of that container
            // returns to the idle state here: black icon and Tag false, which
            // HandleImageDragOffsetMouseDown reads as 'not dragging'.
            if (compositeSessionContainerId != obj.Data)
            {
                return;
            }

            imageDragOffset.Source = bitmapDragOffsetIconBlack.Source;
            imageDragOffset.Tag = false;
        }

        /// <summary>
        /// Handles the data when dragging offset starts.
        /// </summary>
        /// <param name="obj"></param>
        private void HandleDragSessionOffsetStart(DragSessionOffsetStart obj)
        {
            // DragSessionOffsetStart carries a controller object; only the item whose own
            // controller matches it switches to the white icon and Tag true, so a single item
            // shows an active drag.
            var compositeSessionController = FindCompositeSessionController();
            if (compositeSessionController != obj.Data)
            {
                return;
            }

            imageDragOffset.Source = bitmapDragOffsetIconWhite.Source;
            imageDragOffset.Tag = true;
        }

        /// <summary>
        /// Handles the mouse down event of the image drag offset.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void HandleImageDragOffsetMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Acts as a toggle driven by the bool kept in imageDragOffset.Tag, which the two
            // signal handlers above keep in step with the icon; nothing happens once this item's
            // controller is gone.
            var compositeSessionController = FindCompositeSessionController();
            if(compositeSessionController == null)
            {
                return;
            }

            // Idle case: an End goes to every container first so any item showing an active drag
            // returns to black, then a Start naming this controller turns only this item white.
            // Active case: an End for this item's container switches it and its container siblings
            // back.
            if (!(bool)imageDragOffset.Tag)
            {
                foreach (var compositeSessionContainer in sessionService.CompositeSessionContainerControllers)
                {
                    signalBus.Send(new DragSessionOffsetEnd(compositeSessionContainer.InstanceIdentifier));
                }
                signalBus.Send(new DragSessionOffsetStart(compositeSessionController));           
            }
            else
            {
                signalBus.Send(new DragSessionOffsetEnd(compositeSessionContainerId));
            }
        }

        /// <summary>
        /// Announces the offset change with the session key and container identifier, then zeroes
        /// the controller's manual offset. The offset text box is not rewritten by this handler.
        /// </summary>
        private void HandleImageResetOffsetMouseDown(object sender, MouseButtonEventArgs e)
        {
            var compositeSessionController = FindCompositeSessionController();
            if (compositeSessionController == null)
            {
                return;
            }

            signalBus.Send(new SecondarySessionOffsetChanged(compositeSessionController.Key, compositeSessionController.CompositeSessionContainerInstanceIdentifier));
            compositeSessionController.ManualOffset = ManualOffset.Zero;
        }

        /// <summary>
        /// Each live update carries one session summary. Only composite sessions in this item's
        /// container whose summary identifier matches are refreshed, and the loop does not stop at
        /// the first match, so every matching one in the container gets the new properties.
        /// </summary>
        private void HandleLiveSessionUpdated(object sender, LiveSessionSummaryEventArgs e)
        {
            // each composite session (set) can have multi-cams... which is why 'CompositeSessions' is a list
            foreach (var compositeSessionContainer in sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainer.InstanceIdentifier != compositeSessionContainerId)
                {
                    continue;
                }

                foreach (var compositeSession in compositeSessionContainer.CompositeSessions)
                {
                    if (compositeSession.SessionSummary.Identifier != e.SessionSummary.Identifier)
                    {
                        continue;
                    }

                    // update the properties in the SessionSummary that belongs to this camera's session (all the laps, etc.)
                    compositeSession.SessionSummary.RefreshProperties(e.SessionSummary);
                }
            }
        }

        /// <summary>
        /// Synchronizes ViewModel.SelectedMarker when the ViewModel.Markers changes
        /// </summary>
        private void HandleSelectedMarkerChanged(object sender, MarkerViewModel e)
        {
            // Reacts only when the newly selected marker is a lap marker and this item's session
            // still exists and is not the primary; a lap chosen on a secondary session puts the
            // whole set into Single compare mode through the parent item.
            if (!(e is LapMarkerViewModel) || this.FindCompositeSessionController() is not { } compositeSession || compositeSession.IsPrimary)
            {
                return;
            }

            var compositeSessionContainerController =
                this.sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == this.compositeSessionContainerId);

            // Entering single compare mode with the selected secondary session
            parentItem.SetCompareMode(compositeSessionContainerController, SessionCompareMode.Single);
        }

        /// <summary>
        /// Handles offset text field key detection and forwards the messages.
        /// </summary>
        private void HandleTextBoxSessionOffsetForCompareKeyDown(object sender, KeyEventArgs e)
        {
            // Escape discards the typed text by rewriting it from the controller's current offset;
            // Enter parses and applies it. Any other key only edits the text, so nothing is
            // applied until Enter.
            if (e.Key == Key.Escape) // cancel text
            {
                textBoxSessionOffsetForCompare.Text = GetCurrentCompareOffset();
            }
            else if (e.Key == Key.Enter) // confirm
            {
                SetSessionOffset(textBoxSessionOffsetForCompare.Text);
            }
        }

        /// <summary>
        /// Initialises the graphics items and user interface elements. Details are commented within the method.
        /// </summary>
        private void InitialiseGraphicsItemsAndUiElements()
        {
            // create the canvas that holds the representation of the session in the timeline
            // in here. session name, drag icon(not on this one), snapshot icon, lap information, etc... for one session in the timeline
            // they are added to this canvasSessionItem and the canvasSessionItem itself is added to canvasSessions in ATL.F1Timeline that holds
            // all the sessions
            bitmapResetOffset = new Image
                                {
                                    Source = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.F1Timeline;component/" + @"Resources/Images/MetroDark/Zeros.png"))
                                };

            // The two drag icons are swapped into imageDragOffset by the drag-signal handlers:
            // black while idle, white while this item's offset drag is active.
            bitmapDragOffsetIconBlack = new Image
                                 {
                                     Height = 16,
                                     Width = 16,
                                     Source = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.F1Timeline;component/" + @"Resources/Images/MetroDark/DragOffsetBlack.png"))
                                 };

            bitmapDragOffsetIconWhite = new Image
                                 {
                                     Height = 16,
                                     Width = 16,
                                     Source = new BitmapImage(new Uri("pack://application:,,,/ZenteRix.Plugins.F1Timeline;component/" + @"Resources/Images/MetroDark/DragOffsetWhite.png"))
                                 };

            // Loaded from pack URIs in the plugin assembly's resources; the visible lap buttons
            // reuse these Sources rather than loading the files again.
            bitmapFastestIcon = new Image
                                {
                                    Height = UiImageIconHeight,
                                    Width = UiImageIconWidth,
                                    Source = new BitmapImage(new
                                        Uri("pack://application:,,,/ZenteRix.Plugins.F1Timeline;component/" +
                                            @"Resources/Images/MetroDark/MoveToFastestLap_18x18.png"))
                                };

            bitmapPrevLapIcon = new Image
                                {
                                    Height = UiImageIconHeight, Width = UiImageIconWidth,
                                    Source = new BitmapImage(new
                                        Uri("pack://application:,,,/ZenteRix.Plugins.F1Timeline;component/" +
                                            @"Resources/Images/MetroDark/MoveToPrevious_18x18.png"))
                                };

            bitmapNextLapIcon = new Image
                                {
                                    Height = UiImageIconHeight, Width = UiImageIconWidth,
                                    Source = new BitmapImage(new
                                        Uri("pack://application:,,,/ZenteRix.Plugins.F1Timeline;component/" +
                                            @"Resources/Images/MetroDark/MoveToNext_18x18.png"))
                                };

            // Tiles one gray diagonal stroke, drawn in a 15 by 15 box and shown in 5 by 5 tiles,
            // across the fastest-lap band, giving it a hatched look distinct from the plain white
            // lap bar.
            visualBrushFastestLap = new VisualBrush
                                    {
                                        TileMode = TileMode.Tile,
                                        Viewport = new Rect(0, 0, 5, 5),
                                        Viewbox = new Rect(0, 0, 15, 15),
                                        ViewboxUnits = BrushMappingMode.Absolute,
                                        ViewportUnits = BrushMappingMode.Absolute,
                                        Stretch = Stretch.None,
                                        Visual = new Path
                                                 {
                                                     Data = Geometry.Parse("M 0 15 L 15 0"),
                                                     Stroke = Brushes.Gray
                                                 }
                                    };

            // Uid carries the session identifier's string form so the canvas can be told apart per
            // session; the height of 18 matches the drop-downs and icons in the row.
            canvasCompositeSession = new Canvas
                                     {
                                         Uid = CompositeSessionId.ToString(),
                                         Height = 18,
                                         Margin = new Thickness(0, 2, 0, 0),
                                         // thickness padding
                                         Background = Brushes.Transparent // otherwise canvasCompositeSession doesn't catch the mouse events
                                     };

            // Sits behind the icon: 24 wide (32 minus 8) and 20 high (10 plus 10), filled with
            // white at alpha 156 of 255 so the row behind shows through slightly.
            rectSessionIconBackground = new Rectangle { Width = UiSessionIconPadding - 8, Height = UiLapRectangleHeight + 10, Fill = new SolidColorBrush(Color.FromArgb(156, 255, 255, 255)) };
            canvasCompositeSession.Children.Add(rectSessionIconBackground);

            // Left click toggles compare enablement and right click opens the color picker; both
            // handlers are hooked before the icon is styled and shown.
            rectSessionIcon = new Rectangle { Width = 12, Height = 12 };
            rectSessionIcon.MouseLeftButtonDown += HandleRectSessionIconMouseLeftButtonDown;
            rectSessionIcon.MouseRightButtonDown += HandleRectSessionIconMouseRightButtonDown;

            // Styles the icon from sessionIsEnabled, which is true at start, and sessionColor,
            // which keeps its default Color value until SetSessionIconColour is called.
            UpdateSessionIcon();
            canvasCompositeSession.Children.Add(rectSessionIcon);

            // Built once here with Promote To Primary enabled according to the primary state at
            // this moment; UpdateDisplayPositionOffsets rebuilds the menu so that state is
            // evaluated again on each layout.
            ContextMenu sessionContextMenu = CreateSessionContextMenu();

            toolTipSessionDetailsInformation = new ToolTip()
            {
                HasDropShadow = true,
                Placement = PlacementMode.MousePoint
            };

            // Paired with the ToolTipOpening handler below: that one fills the key list and
            // content, this one closes the tooltip as soon as it becomes visible if no keys are
            // selected.
            toolTipSessionDetailsInformation.IsVisibleChanged += ToolTipSessionDetailsInformation_IsVisibleChanged;

            textBlockSessionDetails = new TextBlock
            {
                Foreground = new SolidColorBrush(Colors.Black),
                ContextMenu = sessionContextMenu,
                ToolTip = toolTipSessionDetailsInformation
            };
            textBlockSessionDetails.ToolTipOpening += TextBlockSessionDetails_ToolTipOpening;

            // put it in the canvasSessionItem
            canvasCompositeSession.Children.Add(textBlockSessionDetails);

            // set the marker in the timeline with the 'Primary' marker (the session that will be zoomed in)
            var compositeSession = FindCompositeSessionController();
            // Scheduled on the dispatcher instead of run inline, so marker synchronisation happens
            // after construction returns; skipped if the session cannot be found yet.
            if (compositeSession != null)
            {
                Scheduler.Schedule(schedulerProvider.Dispatcher,
                    () => { ViewModel.SynchroniseMarkers(compositeSession); });
            }

            // laps drop down for a session
            comboDropDownLaps = new ComboBox
                                {
                                    Width = 130,
                                    Height = 18,
                                    SelectedIndex = 0,
                                    DataContext = ViewModel,
                                    Background = new SolidColorBrush(Colors.DimGray)
                                };

            // ItemsSource and SelectedItem bind to the view model's Markers and SelectedMarker
            // through DataContext, so the drop-down and the view model share the selected marker.
            comboDropDownLaps.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ViewModel.Markers)));
            comboDropDownLaps.SetBinding(Selector.SelectedItemProperty, new Binding(nameof(ViewModel.SelectedMarker)));
            // The item container style comes from the timeline resources by key; the template
            // selector set just below picks templates per marker.
            comboDropDownLaps.SetValue(ItemsControl.ItemContainerStyleProperty, TimelineResourceProvider.FindTimelineResource("MarkerComboBoxStyle"));

            canvasCompositeSession.Children.Add(comboDropDownLaps);

            // establishes the Details section of the info on the drop down that shows primary protions the selected lap displayed in at the bottom of the timeline
            comboDropDownLaps.ItemTemplateSelector = new MarkerTemplateSelector();

            // The three lap buttons copy their Source from the preloaded bitmaps;
            // nearest-neighbour scaling keeps the 18 by 18 icons sharp instead of blurred when
            // resampled.
            imagePrevLap = new Image
                           {
                               Height = UiImageIconHeight,
                               Width = UiImageIconWidth,
                               Source = bitmapPrevLapIcon.Source
                           };

            imagePrevLap.MouseDown += HandleImagePreviousLapMouseDown;
            imagePrevLap.ToolTip = "Previous Lap";
            RenderOptions.SetBitmapScalingMode(imagePrevLap, BitmapScalingMode.NearestNeighbor);
            canvasCompositeSession.Children.Add(imagePrevLap);

            imageNextLap = new Image
                           {
                               Height = UiImageIconHeight,
                               Width = UiImageIconWidth,
                               Source = bitmapNextLapIcon.Source
                           };

            imageNextLap.MouseDown += HandleImageNextLapMouseDown;
            imageNextLap.ToolTip = "Next Lap";
            RenderOptions.SetBitmapScalingMode(imageNextLap, BitmapScalingMode.NearestNeighbor);
            canvasCompositeSession.Children.Add(imageNextLap);

            imageFastestLap = new Image
                              {
                                  Height = UiImageIconHeight,
                                  Width = UiImageIconWidth,
                                  Source = bitmapFastestIcon.Source
                              };

            imageFastestLap.MouseDown += HandleImageFastestLapMouseDown;
            imageFastestLap.ToolTip = "Fastest Lap";
            RenderOptions.SetBitmapScalingMode(imageFastestLap, BitmapScalingMode.NearestNeighbor);
            canvasCompositeSession.Children.Add(imageFastestLap);

            // White band under the lap markers; its width and margin are set by
            // SetSessionLapsAndCompareItemsPositions, and every fraction-based position in the bar
            // (cursor, timebase band, fastest lap) is computed from them.
            canvasSessionLapsBackground = new Canvas
                                          {
                                              Height = UiLapRectangleHeight,     
                                              Background = new SolidColorBrush(Colors.White)
                                          };

            canvasCompositeSession.Children.Add(canvasSessionLapsBackground);

            // Hatched fastest-lap band, hidden until SetLapStartPercentages finds the fastest
            // index and collapsed again when that index is -1.
            canvasFastestLap = new Canvas
                               {
                                   Height = UiLapRectangleHeight,
                                   Visibility = Visibility.Hidden,
                                   Background = visualBrushFastestLap
                               };

            canvasCompositeSession.Children.Add(canvasFastestLap);

            // Blue band for the current timebase, placed by SetSelectedTimebase; it is added after
            // the white background and fastest-lap band so it draws over them.
            rectSelectedTimebase = new Rectangle
                                   {
                                       Height = UiLapRectangleHeight,
                                       Opacity = 0.75,
                                       Fill = Brushes.DodgerBlue // timebase fill colour
                                   };

            canvasCompositeSession.Children.Add(rectSelectedTimebase);

            // Green region shown only while a primary session's lap bar is being dragged; MouseUp
            // or ClearSelectedTimebaseRectangle hides it again.
            rectMouseDraggingRegion = new Rectangle
                                      {
                                          Visibility = Visibility.Hidden,
                                          Height = UiLapRectangleHeight,
                                          Opacity = 0.75,
                                          Fill = Brushes.LimeGreen // drag selection fill colour
                                      };

            canvasCompositeSession.Children.Add(rectMouseDraggingRegion);

            // Content is built when the tooltip starts opening, and its horizontal position once
            // it has opened, because the position needs the generated tooltip.
            toolTipLapInformation = new ToolTip();
            toolTipLapInformation.Opened += HandleToolTipLapInformationOpened;

            // A transparent rather than null background makes the whole lap bar hit-testable. It
            // is added after the background, fastest-lap, timebase and drag rectangles so it sits
            // on top, receives the mouse input on the bar and draws its lap marker lines above
            // them. Its width and margin are copied from the background during layout.
            canvasSessionLaps = new Canvas
                                {
                                    Height = UiLapRectangleHeight,
                                    Background = new SolidColorBrush(Colors.Transparent)
                                };

            canvasSessionLaps.MouseDown += HandleCanvasSessionLapsMouseDown;
            canvasSessionLaps.MouseUp += HandleCanvasSessionLapsMouseUp;
            canvasSessionLaps.MouseMove += HandleCanvasSessionLapsMouseMove;

            canvasSessionLaps.ToolTip = toolTipLapInformation;
            canvasSessionLaps.ToolTipOpening += HandleToolTipLapInformationOpening;

            canvasCompositeSession.Children.Add(canvasSessionLaps);

            // Playback cursor: a 1-unit red line from y 4 to 14 spanning the lap bar, aliased and
            // snapped to device pixels so it stays crisp; added after the lap canvas so it draws
            // over the markers.
            lineCursorPosn = new Line
                             {
                                 StrokeThickness = 1,
                                 SnapsToDevicePixels = true
                             };

            RenderOptions.SetEdgeMode(lineCursorPosn, EdgeMode.Aliased);
            lineCursorPosn.Stroke = new SolidColorBrush(Colors.Red);
            lineCursorPosn.Y1 = UiLapRectangleTopOffset;
            lineCursorPosn.Y2 = UiLapRectangleTopOffset + UiLapRectangleHeight;
            lineCursorPosn.Visibility = Visibility.Hidden;
            canvasCompositeSession.Children.Add(lineCursorPosn);

            // The popup is only a 1 by 1 anchor; the colors appear in the drop-down of the combo
            // box placed inside it by HandlerColorPickerOpended. A first picker is created here,
            // though the opened handler replaces it each time.
            popupSessionColourPicker = new Popup { Width = 1, Height = 1 };
            CreateSessionColorPicker();

            // Bound by property name to the parent set item's view model, so the selection belongs
            // to the set rather than to this session; it stays hidden until layout finds this is
            // the primary of a set with more than one session.
            comboDropDownCompareMode = new ComboBox
                                       {
                                           Width = 85,
                                           Height = 18,
                                           DataContext = parentItem.ViewModel,
                                           Background = new SolidColorBrush(Colors.DimGray)
                                       };

            comboDropDownCompareMode.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SessionCompareModes"));
            comboDropDownCompareMode.SetBinding(Selector.SelectedValueProperty, new Binding("SessionCompareMode"));
            comboDropDownCompareMode.ItemTemplate = TimelineResourceProvider.FindTimelineResource("CompareModeComboBoxItemTemplate") as DataTemplate;
            comboDropDownCompareMode.Visibility = Visibility.Hidden;
            canvasCompositeSession.Children.Add(comboDropDownCompareMode);

            // text box for offsets
            textBoxSessionOffsetForCompare = new TextBox
                                             {
                                                 Width = 45,
                                                 Foreground = Brushes.Silver,
                                                 Text = GetCurrentCompareOffset(),
                                                 TextAlignment = TextAlignment.Right,
                                                 Height = 18,
                                                 Padding = new Thickness(0, 1, 0, 0),
                                                 Visibility = Visibility.Hidden
                                             };
            textBoxSessionOffsetForCompare.FontSize = textBoxSessionOffsetForCompare.FontSize - 1;

            textBoxSessionOffsetForCompare.KeyDown += HandleTextBoxSessionOffsetForCompareKeyDown;
            canvasCompositeSession.Children.Add(textBoxSessionOffsetForCompare);

            // Width is 10, borrowed from UiLapRectangleHeight; its content is the time unit or the
            // mapping's display unit, refreshed by RefreshDisplayedOffset.
            offsetUnits = new Label
                          {
                              Width = UiLapRectangleHeight,
                              Foreground = Brushes.Black,
                              Content = GetCurrentCompareOffsetUnits(),
                              Height = 18,
                              Padding = new Thickness(0, 1, 0, 0),
                              Visibility = Visibility.Hidden
                          };
            offsetUnits.FontSize = offsetUnits.FontSize - 1;

            RenderOptions.SetBitmapScalingMode(offsetUnits, BitmapScalingMode.NearestNeighbor);
            canvasCompositeSession.Children.Add(offsetUnits);

            // Tag starts as false, the idle value that HandleImageDragOffsetMouseDown tests; the
            // drag-signal handlers then keep it in step with the icon shown.
            imageDragOffset = new Image
                              {
                                  Height = 16,
                                  Width = 16,
                                  Source = bitmapDragOffsetIconBlack.Source
                              };

            imageDragOffset.MouseDown += HandleImageDragOffsetMouseDown;
            imageDragOffset.ToolTip = "Drag offset";
            imageDragOffset.Visibility = Visibility.Hidden;
            imageDragOffset.Tag = false;
            RenderOptions.SetBitmapScalingMode(imageDragOffset, BitmapScalingMode.NearestNeighbor);
            canvasCompositeSession.Children.Add(imageDragOffset);

            // The reset button is 13 wide; layout uses that width to place the offset text box
            // right after it.
            imageResetOffset = new Image
                               {
                                   Height = 16,
                                   Width = 13,
                                   Source = bitmapResetOffset.Source
                               };

            imageResetOffset.MouseDown += HandleImageResetOffsetMouseDown;
            imageResetOffset.ToolTip = "Reset offset";
            imageResetOffset.Visibility = Visibility.Hidden;
            RenderOptions.SetBitmapScalingMode(imageResetOffset, BitmapScalingMode.NearestNeighbor);
            canvasCompositeSession.Children.Add(imageResetOffset);
        }

        /// <summary>
        /// Closes the session details tooltip when it becomes visible while no session details are selected.
        /// </summary>
        private void ToolTipSessionDetailsInformation_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Keys are read fresh in the opening handler; when that yields none, the tooltip is
            // closed the moment it becomes visible, so an empty box does not stay on screen.
            if ((bool)e.NewValue && sessionDetailKeysSelected.Count == 0)
            {
                toolTipSessionDetailsInformation.IsOpen = false;
            }
        }

        /// <summary>
        /// Tool tip opening event. Reads the selected session details from the settings and shows
        /// one line for each selected session detail with its name
        /// and ", " seperated entries within (some session details will be multiples).
        /// </summary>
        /// <param name="sender">Sender object and method</param>
        /// <param name="e">Standard Event</param>
        private void TextBlockSessionDetails_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Builds one line per selected detail key, each holding the distinct values found
            // across all session controllers of this composite session joined with ', '. A missing
            // controller shows an error box instead.
            var compositeSession = FindCompositeSessionController();
            if(compositeSession == null)      
            {
                MessageBox.Show(Application.Current.MainWindow, "Can't create 'ToolTip'\r\nComposite Session Controller is invalid",
                    @"Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The setting is a comma-separated key list; for example 'Session Type, Laps' becomes
            // the trimmed keys 'Session Type' and 'Laps'. An empty setting leaves the list empty
            // and the visibility handler closes the tooltip.
            var sessionDetailsDefaultsRead = GetSessionDetailsDefaultsSetting();

            // collect properties. Should be the same for all sessions other than Metadata where soemtimes thery are subtles unique deviations
            var propertiesCollected = GetSessionPropertyNames(compositeSession);
            if (propertiesCollected == null)
            {
                return;
            }

            var stackPanel = new StackPanel {Orientation = Orientation.Vertical};
            sessionDetailKeysSelected  = new List<string>();
            if (!string.IsNullOrEmpty(sessionDetailsDefaultsRead))
            {
                var keyWords = sessionDetailsDefaultsRead.Split(',');
                foreach (var s in keyWords)
                {
                    sessionDetailKeysSelected.Add(s.Trim());
                }
            }

            bool noInfo = true;
            // Each key is processed in sorted order, so the tooltip's line order does not follow
            // the order stored in the setting.
            foreach (var prop in sessionDetailKeysSelected.OrderBy(x => x))
            {
                var sessionValues = new List<string>();

                var sbCell = new StringBuilder();
                // dictionary check need to iterate each time
                foreach (var sController in compositeSession.SessionControllers)
                {
                    // Exact key match: the stored value's text is split on commas and each piece
                    // is added once, compared exactly as split without trimming. For two cameras
                    // holding 'A,B' and 'B,C' the list becomes A, B, C.
                    if (sController.SessionSummary.Properties.ContainsKey(prop))
                    {
                        var item = sController.SessionSummary.Properties[prop];
                        if (item != null)
                        {
                            string s = item.ToString();
                            if (!string.IsNullOrEmpty(s))
                            {
                                var strP = s.Split(',');
                                foreach (var sp in strP)
                                {
                                    // avoid repeats
                                    if (!sessionValues.Contains(sp))
                                    {
                                        sessionValues.Add(sp);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // not found, then check metadata from device. Need to find the odd one out, no presence assumed.
                        var dict = sController.SessionSummary.Properties;

                        // No exact key: the dictionary is searched for a key equal after trimming,
                        // removing spaces and lower-casing, so 'Start Time' matches 'starttime';
                        // only the first such key contributes pieces.
                        foreach (var outOfOrderProp in dict)
                        {
                            if (outOfOrderProp.Key.ToString().Trim().Replace(" ", "").ToLower() == prop.Trim().Replace(" ", "").ToLower())
                            {
                                var dataVals = outOfOrderProp.Value.ToString().Split(',');

                                foreach (var sp in dataVals)
                                {
                                    // avoid repeats
                                    if (!sessionValues.Contains(sp))
                                    {
                                        sessionValues.Add(sp);
                                    }
                                }
                                break;
                            }        
                        }

                        // Also asks the fixed summary members; for keys such as 'Start Time' or
                        // 'Laps' this yields a formatted value, appended even if it is already in
                        // the list, and an empty string for any other name.
                        string text = GetSessionSummaryMemberValue(sController.SessionSummary, prop);
                        if (!string.IsNullOrEmpty(text))
                        {
                            sessionValues.Add(text);
                        }
                    }                     
                }

                // Joins with ', ' after every value except the last, so ['A','B','C'] gives 'A, B,
                // C'; a key with no values adds no line.
                if (sessionValues.Count() > 0)
                {
                    // if more than one entry present, nicer to see it seperated with commas, rather than an inconsistent dictionary
                    int cnt = 1;
                    foreach (var s in sessionValues)
                    {
                        if (cnt < sessionValues.Count())
                        {
                            sbCell.Append(s + ", ");
                        }
                        else
                        {
                            sbCell.Append(s);
                        }
                        cnt++;
                    }

                    var sbDisplay = sbCell.ToString();

                    stackPanel.Children.Add(new TextBlock(new Run(prop + ": " + sbDisplay)));
                    noInfo = false;
                }   
            }

            toolTipSessionDetailsInformation.Content = stackPanel;
            // When no key produced a line, the tooltip and its empty panel are hidden rather than
            // shown blank; otherwise the tooltip is made visible again, since an earlier empty
            // result may have hidden it.
            if (noInfo)
            {
                stackPanel.Visibility = Visibility.Collapsed;
                toolTipSessionDetailsInformation.Visibility = Visibility.Hidden;
                return;
            }
            toolTipSessionDetailsInformation.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Calls configuration service to get the selected session details as a comma seperated string.
        /// If no configuration service is available, an empty string is returned.
        /// </summary>
        /// <returns></returns>
        private string GetSessionDetailsDefaultsSetting()
        {
            // Without a configuration service there is no stored selection, so an empty string is
            // returned and no details are shown.
            if (configurationService == null)
            {
                return "";
            }

            return configurationService.GetSessionDetailsDefaultsSetting();
        }

        // keys
        internal List<string> GetSessionPropertyNames(ICompositeSessionController compositeSession)
        {
            // Union of property keys over all session controllers, each controller's keys taken in
            // sorted order and added only if not seen yet; e.g. {B, A} then {C, A} gives [A, B,
            // C]. The result is a list in every case, possibly empty.
            List<string> propertiesCollected = new List<string>();
            foreach (var sController in compositeSession.SessionControllers)
            {
                foreach (var prop in sController.SessionSummary.Properties.OrderBy(x => x.Key))
                {
                    if (!propertiesCollected.Contains(prop.Key))
                    {
                        propertiesCollected.Add(prop.Key);
                    }
                }
            }
            return propertiesCollected;
        }
        /// <summary>
        /// If one of these (not a dictionary but (part of) interface) is selected, then return its value
        /// </summary>
        /// <param name="sessionSummary"></param>
        /// <param name="memberName"></param>

        public static string GetSessionSummaryMemberValue(ISessionSummary sessionSummary, string memberName)
        {
            // Fixed names map to summary members; any other name falls through to the empty
            // string, which the tooltip treats as 'no value'. Names must match exactly, including
            // spaces and case.
            switch (memberName)
            {
                case "Identifier":

                    return sessionSummary.Identifier;

                case "Start Time":

                    // Times are formatted by the ToTimeString extension in its automatic display
                    // format.
                    return sessionSummary.StartTime.ToTimeString(NanosecondExtensions.TimeDisplayFormat.Auto);

                case "End Time":

                    return sessionSummary.EndTime.ToTimeString(NanosecondExtensions.TimeDisplayFormat.Auto);

                case "Key":

                    return sessionSummary.Key.ToString();

                case "Laps":

                    // The lap count is taken with LINQ Count, so the text is the number of laps,
                    // e.g. '12'.
                    var lapCount = sessionSummary.Laps.Count();

                    return lapCount.ToString();

                case "Session Type":

                    return sessionSummary.SessionType;

                case "State":

                    return sessionSummary.State.ToString();

                case "Time of Recording":

                    // Invariant culture keeps the recording time's text independent of the user's
                    // regional settings.
                    return sessionSummary.TimeOfRecording.ToString(CultureInfo.InvariantCulture);

                case "Version":

                    return sessionSummary.Version;
            }

            // if not present in SessionSummarry, maybe its a property.
            return "";
        }

        /// <summary>
        /// Creates the session color picker.
        /// </summary>
        private void CreateSessionColorPicker()
        {
            // Item template that draws each color as a 12 by 12 rectangle with a 4-unit left
            // margin; the Fill binding has no path, so it binds to the item itself and the
            // converter turns that color item into a SolidColorBrush.
            var dataTemplate = new DataTemplate {DataType = typeof (Rectangle)};

            var elementFactory = new FrameworkElementFactory(typeof(Rectangle));
            elementFactory.SetValue(FrameworkElement.WidthProperty, 12.0);
            elementFactory.SetValue(FrameworkElement.HeightProperty, 12.0);
            elementFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));

            var textBinding = new Binding {Converter = new AtlasColorToSolidColorBrushConverter()};
            elementFactory.SetBinding(Shape.FillProperty, textBinding);

            dataTemplate.VisualTree = elementFactory;

            colorPickerSession = new ComboBox
                                 {
                                     Width = 20,
                                     Height = 20,
                                     ItemsSource = AtlasColors.AtlasSystemColoursOrdered,
                                     ItemTemplate = dataTemplate
                                 };

            // Both handlers are removed again by DisposeColorPicker before the picker is dropped,
            // so an old picker no longer changes this session's color.
            colorPickerSession.SelectionChanged += HandleColorPickerSelectionChanged;
            colorPickerSession.DropDownClosed += HandleColorPickerDropDownClosed;
        }

        private void HandleColorPickerDropDownClosed(object sender, EventArgs e)
        {
            // Closing the drop-down without a new selection also closes the popup and discards the
            // picker; the next open creates a fresh one.
            popupSessionColourPicker.IsOpen = false;
            colorPickerSession.Visibility = Visibility.Collapsed;

            DisposeColorPicker();
        }

        private ContextMenu CreateSessionContextMenu()
        {
            // Promote To Primary is disabled for the current primary because IsEnabled is computed
            // once here; the menu is rebuilt on each layout to evaluate it again.
            var sessionContextMenu = new ContextMenu();
            var promoteToPrimary = new MenuItem()
            {
                Header = "Promote To Primary",
                IsEnabled = CanPromoteToPrimary(),
            };

            promoteToPrimary.Click += ExecutePromoteToPrimaryCommand;
            sessionContextMenu.Items.Add(promoteToPrimary);

            // Close Session
            var removeSession = new MenuItem();
            removeSession.Header = Resources.CompositeSessionContextMenuRemoveSession;
            removeSession.Click += ExecuteDeleteSessionCommand;
            sessionContextMenu.Items.Add(removeSession);

            // Select Session details for Session Details 
            var sDetails = new MenuItem();
            sDetails.Header = $"{ContexMenuHeader}";
            sDetails.ToolTip = "Select session details to be shown in Session Identifier Tooltip";
            sDetails.Click += SelectSessionDetailsMenuItemCommand;

            sessionContextMenu.Items.Add(sDetails);
            return sessionContextMenu;
        }

        private void HandleColorPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The popup closes first; the chosen item is then cast to AtlasColor and written to
            // the controller's Color, unless the controller is gone.
            popupSessionColourPicker.IsOpen = false;
            colorPickerSession.Visibility = Visibility.Collapsed;

            var compositeSession = FindCompositeSessionController();
            if(compositeSession == null)
            {
                return;
            }

            compositeSession.Color = (AtlasColor)colorPickerSession.SelectedItem;
        }

        /// <summary>
        /// Method that calculates the start positions for laps column and compare item. 
        /// Column: session item width - offset and lap dropbox start positions - constant flat value - (some of the column width if set to primary)
        /// Compare item: Compare item will be made visible if not primary and if the set container has > 1 session.
        /// </summary>
        private void SetSessionLapsAndCompareItemsPositions(double sessionItemWidth, double lapsDropDownStartPositionX)
        {
            // Decides which compare controls show and how much room they take, then sizes the lap
            // bar from what is left. A primary in a multi-session set shows the compare-mode
            // drop-down; a secondary in such a set shows reset, offset text, units and drag icon;
            // a lone session shows none.
            double compareItemsWidth = 0;
            var compositeSession = FindCompositeSessionController(out var numberOfSessionsInSet);
            if(compositeSession == null)
            {
                return;
            }
            // Worked example for a primary with sessionItemWidth 800 and
            // lapsDropDownStartPositionX 300: compareItemsWidth = 63 + 16 + 2 = 81 (the hidden
            // drag icon's width still counts), the drop-down starts at 300 + 196 = 496, the column
            // is 800 − 300 − 196 − 81 − 7 = 216 wide and the bar starts at 300 + 203 + 81 = 584.
            if (compositeSession.IsPrimary && numberOfSessionsInSet > 1)
            {
                compareItemsWidth += UiCompareModeDropDownPaddingTotal;
                comboDropDownCompareMode.Visibility = Visibility.Visible;
                textBoxSessionOffsetForCompare.Visibility = Visibility.Hidden;
                offsetUnits.Visibility = Visibility.Hidden;
                imageDragOffset.Visibility = Visibility.Hidden; // hide drag icon for primary
                imageResetOffset.Visibility = Visibility.Hidden;
                // inherit the columnstart (x) position, add flat value for drop
                double columnStartX = lapsDropDownStartPositionX + UiLapsRectanglePadding;
                comboDropDownCompareMode.Margin = new Thickness(columnStartX, 0, 0, 0);
                compareItemsWidth += imageDragOffset.Width + 2; // for separator
            }
            else
            {
                comboDropDownCompareMode.Visibility = Visibility.Hidden;
                // Secondary layout with the same inputs: column start 496, reset icon at 498,
                // offset text at 496 + 13 + 2 = 511, units at 496 + 13 + 45 + 4 = 558, drag icon
                // at 511 + 45 + 2 + 10 = 568; compareItemsWidth is again 81, so the bar gets the
                // same width and start as for the primary.
                if (numberOfSessionsInSet > 1)
                {
                    compareItemsWidth += UiCompareModeDropDownPaddingTotal;
                    textBoxSessionOffsetForCompare.Visibility = Visibility.Visible;
                    offsetUnits.Visibility = Visibility.Visible;
                    imageResetOffset.Visibility = Visibility.Visible;
                    // inherit the columnstart (x) position, add flat value for drop
                    double columnStartX = lapsDropDownStartPositionX + UiLapsRectanglePadding;

                    imageResetOffset.Visibility = Visibility.Visible;
                    imageResetOffset.Margin = new Thickness(columnStartX + 2, 1, 0, 0);

                    double offsetInputColumnStartX = columnStartX + imageResetOffset.Width + ElementsMargin;
                    textBoxSessionOffsetForCompare.Margin = new Thickness(offsetInputColumnStartX, 0, 0, 0);
                    double offsetUnitsColumnStartX = columnStartX + imageResetOffset.Width + textBoxSessionOffsetForCompare.Width + 4;
                    offsetUnits.Margin = new Thickness(offsetUnitsColumnStartX, 0, 0, 0);
                    imageDragOffset.Visibility = Visibility.Visible;
                    imageDragOffset.Margin = new Thickness(offsetInputColumnStartX + textBoxSessionOffsetForCompare.Width + ElementsMargin + offsetUnits.Width, 0, 0, 0);
                    compareItemsWidth += imageDragOffset.Width + 2; // for separator
                }
                else
                {
                    // A session alone in its set hides all compare controls and reserves no room:
                    // with the same inputs the column is 800 − 300 − 196 − 7 = 297 wide and starts
                    // at 503.
                    textBoxSessionOffsetForCompare.Visibility = Visibility.Hidden;
                    offsetUnits.Visibility = Visibility.Hidden;
                    imageDragOffset.Visibility = Visibility.Hidden; // hide drag icon for primary
                    imageResetOffset.Visibility = Visibility.Hidden;
                }
            }

            // inherit the column start position, add flat value
            double columnWidth =
             sessionItemWidth
             - lapsDropDownStartPositionX
             - UiLapsRectanglePadding
             - compareItemsWidth
             - 7;

            // A row too narrow to leave a positive width keeps the previous lap bar size and
            // position; the lap-bar drawing methods below test this width themselves before
            // drawing.
            if (columnWidth <= 0)
            {
                return;
            }

            // inherit the column start (x) position, add flat value
            double backgroundStartX = lapsDropDownStartPositionX + UiLapsRectangleBackgroundPadding + compareItemsWidth;

            canvasSessionLapsBackground.Width = columnWidth;
            canvasSessionLapsBackground.Margin = new Thickness(backgroundStartX, UiLapRectangleTopOffset, 0, 0);
            // The transparent input canvas copies the background's size and margin, so mouse
            // fractions measured on it match positions drawn on the background.
            canvasSessionLaps.Width = canvasSessionLapsBackground.Width;
            canvasSessionLaps.Margin = canvasSessionLapsBackground.Margin;
        }

        private void SubscribeToSignals()
        {
            // The four bus subscriptions go into one composite disposable; the active-display
            // event is a plain .NET event and needs its own unhook in OnDisposeManagedResources.
            subscriptions.Add(signalBus.Subscribe<DragSessionOffsetStart>(HandleDragSessionOffsetStart));
            subscriptions.Add(signalBus.Subscribe<DragSessionOffsetEnd>(HandleDragSessionOffsetEnd));
            subscriptions.Add(signalBus.Subscribe<XAxisMappingChanged>(HandleXAxisMappingChanged));
            subscriptions.Add(signalBus.Subscribe<ColorPickerOpened>(HandlerColorPickerOpended));

            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayManagerActiveDisplayChanged;
        }

        protected override void OnDisposeManagedResources()
        {
            // Ends the bus subscriptions and unhooks the service and view-model events hooked in
            // the constructor and SubscribeToSignals, then disposes the view model this item
            // created.
            subscriptions.Dispose();

            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayManagerActiveDisplayChanged;

            // unsubscribe from model
            sessionService.LiveSessionUpdated -= HandleLiveSessionUpdated;
            ViewModel.SelectedMarkerChanged -= HandleSelectedMarkerChanged;
            ViewModel.Dispose();
        }

        /// <summary>
        /// Every item receives ColorPickerOpened; items other than the one named close their
        /// drop-down, drop their picker and close the popup, so only the named item keeps a picker
        /// open.
        /// </summary>
        private void HandlerColorPickerOpended(ColorPickerOpened obj)
        {
            // only show picker for this session, if there is one, hide it
            if (CompositeSessionId != obj.Identifier)
            {
                if (colorPickerSession != null)
                {
                    colorPickerSession.IsDropDownOpen = false;
                    DisposeColorPicker();
                }
                popupSessionColourPicker.IsOpen = false;
                return;
            }

            // after color picker is closed, a new instance has to be created in order
            // to apply colors to rectSessionIcon otherwise there is an exception in release 
            if (colorPickerSession != null)
            {
                DisposeColorPicker();
            }

            // Preselects the current color, then anchors the popup above the session icon and
            // opens both the popup and the drop-down so the colors show at once.
            CreateSessionColorPicker();

            // make sure that the previous session color is set in the drop down
            colorPickerSession.SelectedItem = sessionColor;

            popupSessionColourPicker.Child = colorPickerSession;
            popupSessionColourPicker.PlacementTarget = rectSessionIcon;
            popupSessionColourPicker.Placement = PlacementMode.Top;
            popupSessionColourPicker.IsOpen = true;
            colorPickerSession.IsDropDownOpen = true;
        }

        private void DisposeColorPicker()
        {
            // Unhooks both handlers and drops the reference; colorPickerSession stays null until
            // CreateSessionColorPicker runs again.
            colorPickerSession.SelectionChanged -= HandleColorPickerSelectionChanged;
            colorPickerSession.DropDownClosed -= HandleColorPickerDropDownClosed;
            colorPickerSession = null;
        }

        private void HandleActiveDisplayManagerActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            // The offset value and its units depend on the active display's x-axis mapping, so
            // switching displays rewrites both.
            RefreshDisplayedOffset();
        }

        /// <summary>
        /// Handle the X Axis Mapping Property updates on the canvas models so that the views can be redrawn.
        /// </summary>
        /// <param name="xAxisMappingChanged"></param>
        private void HandleXAxisMappingChanged(XAxisMappingChanged xAxisMappingChanged)
        {
            // garanteed state dependency... radio buttons have not yet changed when signal is fired
            Scheduler.Schedule(schedulerProvider.Dispatcher, RefreshDisplayedOffset);
        }

        /// <summary>
        /// Returns the composite session controller.
        /// </summary>
        internal ICompositeSessionController FindCompositeSessionController()
        {
            // Walks the service's containers for this item's container identifier and then its
            // composite sessions for CompositeSessionId; returns null once the session or
            // container has been removed, which callers check before use.
            foreach (var compositeSessionContainer in sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainer.InstanceIdentifier != compositeSessionContainerId)
                {
                    continue;
                }

                foreach (var compositeSession in compositeSessionContainer.CompositeSessions)
                {
                    if (compositeSession.InstanceIdentifier == CompositeSessionId)
                    {
                        return compositeSession;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the composite session container controller.
        /// </summary>
        public ICompositeSessionContainerController FindCompositeSessionContainerController()
        {
            // Same container search as above without descending into sessions; null when the
            // container no longer exists.
            return sessionService.CompositeSessionContainerControllers.FirstOrDefault(compositeSessionContainerController => compositeSessionContainerController.InstanceIdentifier == compositeSessionContainerId);
        }

        /// <summary>
        /// Returns the composite session controller and number of sessions
        /// </summary>
        /// <param name="numberOfSessionsInSet"></param>
        /// <returns></returns>
        private ICompositeSessionController FindCompositeSessionController(out int numberOfSessionsInSet)
        {
            // Also reports how many sessions the container holds, not counting ones flagged
            // IsRemoving; e.g. three sessions with one being removed gives 2, which still shows
            // compare controls. When not found the count is 0.
            foreach (var compositeSessionContainer in sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainer.InstanceIdentifier != compositeSessionContainerId)
                {
                    continue;
                }

                foreach (var compositeSession in compositeSessionContainer.CompositeSessions)
                {
                    if (compositeSession.InstanceIdentifier != CompositeSessionId)
                    {
                        continue;
                    }

                    numberOfSessionsInSet = compositeSessionContainer.CompositeSessions.Count(c => !c.IsRemoving);
                    return compositeSession;
                }
            }
            numberOfSessionsInSet = 0;
            return null;
        }

        /// <summary>
        /// Pause panner for the session.
        /// </summary>
        private void PausePannerForSession()
        {
            try
            {
                // Walks a copy of the container list; if this item's session is in its container,
                // that container's panner is paused. Any exception thrown is swallowed, so it
                // never reaches the click handler calling this.
                foreach (var compositeSessionContainer in new List<ICompositeSessionContainerController>(sessionService.CompositeSessionContainerControllers))
                {
                    if (compositeSessionContainer.InstanceIdentifier != compositeSessionContainerId)
                    {
                        continue;
                    }

                    foreach (var compositeSession in compositeSessionContainer.CompositeSessions)
                    {
                        if (compositeSession.InstanceIdentifier == CompositeSessionId)
                        {
                            compositeSessionContainer.PausePanner();
                            return;
                        }
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Gets the current compare mode setting for a particular container. Refer 'setCompareService'
        /// </summary>
        /// <returns>SessionCompareMode</returns>
        private SessionCompareMode GetCurrentCompareMode()
        {
            // Compare mode is kept per container by the set compare service, not by this item.
            return setCompareService.GetCurrentCompareMode(compositeSessionContainerId);
        }

        private SessionCompareMode GetCurrentCompareModeOnLapChange(ICompositeSessionController compositeSession)
        {
            // Primary sessions keep the container's mode unchanged.
            var currentMode = GetCurrentCompareMode();

            if(compositeSession.IsPrimary)
            {
                return currentMode;
            }

            // For a secondary session, Disabled, EventToEvent and FastLap become Single, so lap
            // navigation and double clicks on a secondary act in Single mode; any other mode is
            // returned as is.
            if (currentMode == SessionCompareMode.Disabled ||
                currentMode == SessionCompareMode.EventToEvent || 
                currentMode == SessionCompareMode.FastLap)
            {
                return SessionCompareMode.Single;
            }
            return currentMode;
        }

        /// <summary>
        /// Returns the offset for the display, even if it's 00.00 (hence need for compare mode or not)
        /// </summary>
        private string GetCurrentCompareOffset()
        {
            // 'N/A' appears in the text box only when the controller cannot be found.
            var compositeSession = FindCompositeSessionController();
            if(compositeSession == null)
            {
                return "N/A";
            }
            return GetOffsetBasedOnSelectedDisplay(compositeSession);
        }

        private string GetCurrentCompareOffsetUnits()
        {
            // Without a controller, or when the active display uses time or its mapping instance
            // cannot be resolved, the time unit resource is shown; a resolved non-time mapping
            // shows its DisplayUnits, or 'm' if it has none.
            if (FindCompositeSessionController() is not { } compositeSession)
            {
                return Resources.TimeUnit;
            }

            if (ActiveDisplayProvidesDistanceMapping(out var mappingInstance) && mappingInstance != null)
            {
                return mappingInstance.DisplayUnits ?? DefaultUnit;
            }
            return Resources.TimeUnit;
        }

        /// <summary>
        /// Checks if the active display has a non-'Time' mapping and outputs the mapping instance for display use. Important when we implement
        /// support for other mappings.
        /// </summary>
        /// <returns>if a distance mapping</returns>
        private bool ActiveDisplayProvidesDistanceMapping(out IXAxisMappingInstance mappingInstance)
        {
            // Returns true for any non-empty mapping name other than 'Time', even when no mapping
            // instance is found by that name; the out value is then null, so callers that need the
            // instance test it separately.
            mappingInstance = null;

            var activeDisplay = activeDisplayManager.GetActiveDisplay();
            if (!string.IsNullOrEmpty(activeDisplay?.XAxisMappingName) && activeDisplay.XAxisMappingName != TimeMapping)
            {
                mappingInstance = GetXAxisMappingInstance(activeDisplay.XAxisMappingName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get manual broadcast offset for the display - if display default is 'Time', always (on session load) 00.00
        /// </summary>
        /// <param name="compositeSession"></param>
        private string GetOffsetBasedOnSelectedDisplay(ICompositeSessionController compositeSession)
        {
            IXAxisMappingInstance mappingInstance = null;
            if (ActiveDisplayProvidesDistanceMapping(out var mappingName))
            {
                mappingInstance = mappingName;
            }

            // ToGenericOffset receives null for time displays or unresolved mappings, otherwise
            // the mapping instance.
            var offSignConfigured = compositeSession.ToGenericOffset(mappingInstance);

            // Formats to two decimals with the current culture and prefixes '+' for zero and
            // positive values: 1.5 gives '+1.50', 0 gives '+0.00', -0.25 gives '-0.25'; in a
            // culture with thousands separators 1234.5 gives '+1,234.50', text the parser in
            // SetSessionOffset accepts back.
            if (offSignConfigured >= 0)
            {
                return "+" + offSignConfigured.ToString("N2");
            }
            return offSignConfigured.ToString("N2");
        }

        /// <summary>
        /// Returns the x axis mapping instance by name.
        /// </summary>
        /// <param name="mappingName"></param>
        private IXAxisMappingInstance GetXAxisMappingInstance(string mappingName)
        {
            // Looks up the adapter by exact name; null when none matches, otherwise the controller
            // builds the instance for this item's container.
            var xAxisMappingAdapter = xAxisMappingsController.XAxisMappings.FirstOrDefault(x => x.Name == mappingName);
            if (xAxisMappingAdapter == null)
            {
                return null;
            }
            return xAxisMappingsController.GetXAxisMappingInstanceFor(xAxisMappingAdapter, FindCompositeSessionContainerController());
        }

        private void SetSessionOffset(string newOffset)
        {
            // NumberStyles.Any with the current culture accepts a leading sign, group separators
            // and exponents, matching the culture-formatted text the box shows. Text that fails to parse leaves the
            // offset unchanged and reports a failure status.
            if (!double.TryParse(newOffset, NumberStyles.Any, CultureInfo.CurrentCulture, out var forced))
            {
                signalBus.SendStatusMessage("F1 Timeline: Could not parse offset text : " + newOffset, StatusMessageState.Failure);
                return;
            }
            // The parsed number goes down the same path used by UpdateSessionOffset.
            SetSessionOffset(forced);
        }

        private void SetSessionOffset(double newOffset)
        {
            // Announces the change on the bus first, then stores the new offset on the controller.
            var compositeSessionController = FindCompositeSessionController();
            if (compositeSessionController == null)
            {
                return;
            }
            signalBus.Send(new SecondarySessionOffsetChanged(compositeSessionController.Key, compositeSessionController.CompositeSessionContainerInstanceIdentifier));

            // Distance displays: the typed value is in the mapping's units, converted to a time
            // offset through ManualOffset.ToTimeOffset, and both values are kept in the new
            // ManualOffset.
            if(ActiveDisplayProvidesDistanceMapping(out var mappingInstance) && mappingInstance != null)
            {
                var timeOffset = ManualOffset.ToTimeOffset(compositeSessionController, mappingInstance, default, newOffset);
                compositeSessionController.ManualOffset = new ManualOffset(timeOffset, newOffset);
            }
            else
            {
                // Time displays: the value is seconds, scaled to nanoseconds and truncated; 1.5
                // becomes 1,500,000,000 and -0.25 becomes -250,000,000, with no mapped value.
                long timeOffset = (long)(newOffset * 1e9); // nanosecond
                compositeSessionController.ManualOffset = new ManualOffset(timeOffset, default);
            }                
                
            // After a success status, the box is rewritten in the signed two-decimal form read
            // back from the controller and the caret moved to its end; e.g. typing '2' shows
            // '+2.00'.
            signalBus.SendStatusMessage("F1 Timeline: Session Offset applied : " + newOffset.ToString("N2"), StatusMessageState.Success);
            textBoxSessionOffsetForCompare.Text = GetCurrentCompareOffset();
            textBoxSessionOffsetForCompare.SelectionStart = textBoxSessionOffsetForCompare.Text.Length;
        }

        /// <summary>
        /// session lap column's MouseMove event, shows tooltip for hover position and sets dragging region
        /// </summary>
        private void HandleCanvasSessionLapsMouseMove(object sender, MouseEventArgs e)
        {
            // Fraction of the bar width under the mouse, e.g. x 54 on a 216-wide bar gives 0.25.
            var mousePositionOnLaps = e.GetPosition((IInputElement)sender);
            var mousePercentage = mousePositionOnLaps.X / canvasSessionLaps.ActualWidth;

            mouseLastKnownPercentage = mousePercentage;

            // An open tooltip follows the mouse: its content and position are recomputed on every
            // move.
            if (toolTipLapInformation.IsOpen)
            {
                SetToolTipLapInformationContent();
                SetToolTipLapInformationPosition();
            }

            // Drag feedback needs the left button down, a recorded start fraction and a primary
            // session; secondary sessions never show the green region.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (mouseDownPercentage == -1)
            {
                return;
            }

            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            if (!compositeSession.IsPrimary)
            {
                return;
            }

            rectMouseDraggingRegion.Visibility = Visibility.Visible;

            // timebase selection on canvasSessionLaps drag from left to right
            if (mousePercentage >= mouseDownPercentage)
            {
                // Left-to-right drags show the raw range: with start 0.25 and mouse 0.5 on a
                // 216-wide bar the region is 54 wide and starts 54 right of the bar's left margin.
                rectMouseDraggingRegion.Width = canvasSessionLaps.ActualWidth * (mousePercentage - mouseDownPercentage);
                rectMouseDraggingRegion.Margin = new Thickness(canvasSessionLaps.Margin.Left + canvasSessionLaps.ActualWidth * mouseDownPercentage, UiLapRectangleTopOffset, 0, 0);
            }

            // timebase selection on canvasSessionLaps drag from right to left
            if (mousePercentage < mouseDownPercentage)
            {
                // Right-to-left drags snap to whole laps. The two fractions become times; the
                // start is the start of the last lap beginning at or before the mouse time, the
                // end is the end of the first lap ending at or after the press time, and the loop
                // stops there.
                long sessionRange = CompositeSessionHelper.GetSessionRange(compositeSession);
                long mouseDownTime = (long)(compositeSession.StartTime + sessionRange * mouseDownPercentage);
                long mouseTime = (long)(compositeSession.StartTime + sessionRange * mousePercentage);

                long startTime = 0;
                long endTime = 0;

                // Trace with laps 100–200, 200–300, 300–400 in a 0–500 session, press at 350,
                // mouse at 150: lap 0 gives start 100, lap 2 is the first ending at or after 350,
                // so the region covers 100–400. A mouse before the first lap gives the session
                // start; a press after the last lap gives the session end.
                for (int i = 0; i < compositeSession.Laps.Count; i++)
                {
                    if (i == 0)
                    {
                        if (compositeSession.Laps[0].StartTime > mouseTime)
                            startTime = compositeSession.StartTime;
                    }


                    if (compositeSession.Laps[i].StartTime <= mouseTime)
                    {
                        startTime = compositeSession.Laps[i].StartTime;
                    }

                    if (compositeSession.Laps[i].EndTime >= mouseDownTime)
                    {
                        endTime = (long)compositeSession.Laps[i].EndTime;
                        break;
                    }

                    if (i == compositeSession.Laps.Count - 1)
                    {
                        if (compositeSession.Laps[i].EndTime < mouseDownTime)
                        {
                            endTime = compositeSession.EndTime;
                        }
                    }
                }

                // A start before the session start becomes the session start; an end before the
                // session start, such as the initial 0 when no lap set it and the session starts
                // later, becomes the session end.
                if (startTime < compositeSession.StartTime)
                    startTime = compositeSession.StartTime;

                if (endTime < compositeSession.StartTime)
                    endTime = compositeSession.EndTime;

                // The snapped times go back to fractions through the helper so the region lines up
                // with the lap markers.
                var startPercentage = CompositeSessionHelper.CalculatePercentagePosition(startTime, compositeSession, sessionRange);
                var endPercentage = CompositeSessionHelper.CalculatePercentagePosition(endTime, compositeSession, sessionRange);

                rectMouseDraggingRegion.Width = canvasSessionLaps.ActualWidth * (endPercentage - startPercentage);
                rectMouseDraggingRegion.Margin = new Thickness(canvasSessionLaps.Margin.Left + canvasSessionLaps.ActualWidth * startPercentage, UiLapRectangleTopOffset, 0, 0);
            }
        }

        /// <summary>
        /// Set the dragging selection region for this session.
        /// </summary>
        private void HandleCanvasSessionLapsMouseUp(object sender, MouseButtonEventArgs e)
        {
            //protects against potential mouse slip up or one of the 'not available' tooltip as the leading edge of the 'lap.time' comboBox (Markers).
            //it can appear as a long 'dwell'
            var clickDuration = DateTime.Now.Ticks - mouseDownTime.Ticks;
            // DateTime ticks are 100 ns, so 1,000,000 ticks is 0.1 s; a release sooner than that
            // after the press returns at once, leaving the green region and the start fraction
            // untouched.
            if (clickDuration < 1000000)
            {
                return;
            }

            // Any longer release hides the green region; only a primary session with a recorded
            // start continues.
            rectMouseDraggingRegion.Visibility = Visibility.Hidden;

            if (mouseDownPercentage == -1)
            {
                return;
            }

            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            if (!compositeSession.IsPrimary)
            {
                return;
            }

            var mousePositionOnLaps = e.GetPosition((IInputElement)sender);
            var currentMousePercentage = mousePositionOnLaps.X / canvasSessionLaps.ActualWidth;

            // Movement must exceed 0.1% of the start fraction to count: from 0.4 the release must
            // be above 0.4004 for a right drag or below 0.3996 for a left drag, and anything in
            // between selects nothing. From a start of 0 any movement right counts.
            bool dragToRight = currentMousePercentage > mouseDownPercentage + mouseDownPercentage * 0.001;
            if (dragToRight)
            {
                CompositeSessionHelper.GetSessionRange(compositeSession);
                // Right drag: the two fractions become times, and the timebase and then the
                // playback point, their midpoint (e.g. 400 for 200 and 600), are set on a
                // task-pool thread rather than the UI thread.
                long startTime = CompositeSessionHelper.GetTimeFromPercentualIntoSession(compositeSession, mouseDownPercentage);
                long endTime = CompositeSessionHelper.GetTimeFromPercentualIntoSession(compositeSession, currentMousePercentage);

                var point = startTime + (endTime - startTime) / 2;
                Scheduler.Schedule(schedulerProvider.TaskPool,
                                   () =>
                                   {
                                       compositeSession.SetTimebase(startTime, endTime, true);
                                       compositeSession.SetPoint(point);
                                   });
                return;
            }

            bool dragToLeft = currentMousePercentage < mouseDownPercentage - mouseDownPercentage * 0.001;
            if (dragToLeft)
            {
                // Left drag snaps to whole laps with the same rules as in MouseMove, so the
                // selected timebase matches the green region that was shown.
                long sessionRange = compositeSession.EndTime - compositeSession.StartTime;
                long mouseDownTime = (long)(compositeSession.StartTime + sessionRange * mouseDownPercentage);
                long mouseTime = (long)(compositeSession.StartTime + sessionRange * currentMousePercentage);

                long timebaseStartTime = 0;
                long timebaseEndTime = 0;

                for (int i = 0; i < compositeSession.Laps.Count; i++)
                {
                    if (i == 0)
                    {
                        var lapStartTime = compositeSession.Laps[0].StartTime;
                        if (lapStartTime > mouseTime)
                        {
                            timebaseStartTime = compositeSession.StartTime;
                        }
                    }
                    
                    if (compositeSession.Laps[i].StartTime <= mouseTime)
                    {
                        timebaseStartTime = compositeSession.Laps[i].StartTime;
                    }

                    if (compositeSession.Laps[i].EndTime >= mouseDownTime)
                    {
                        timebaseEndTime = (long)compositeSession.Laps[i].EndTime;
                        break;
                    }
                    
                    if (i == compositeSession.Laps.Count - 1)
                    {
                        if (compositeSession.Laps[i].EndTime < mouseDownTime)
                        {
                            timebaseEndTime = compositeSession.EndTime;
                        }
                    }
                }

                if (timebaseStartTime < compositeSession.StartTime)
                    timebaseStartTime = compositeSession.StartTime;

                if (timebaseEndTime < compositeSession.StartTime)
                    timebaseEndTime = compositeSession.EndTime;

                // Timebase, then point at the midpoint of the snapped range, set off the UI thread
                // as for right drags.
                Scheduler.Schedule(schedulerProvider.TaskPool,
                                   () =>
                                   {
                                       long point = timebaseStartTime + (timebaseEndTime - timebaseStartTime) / 2;
                                       compositeSession.SetTimebase(timebaseStartTime, timebaseEndTime,true);
                                       compositeSession.SetPoint(point);
                                   });
            }   
        }

        /// <summary>
        /// session lap column's MouseDown event, remember the position for the dragging region
        /// </summary>
        private void HandleCanvasSessionLapsMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only left-button presses start a selection; the press time is recorded for the
            // duration test in MouseUp, and the second press of a double click records it again.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            // remember when the mouse was pressed down
            mouseDownTime = DateTime.Now;

            // find double click
            var point = e.GetPosition((IInputElement)sender);

            // set the click percentage **************
            switch (e.ClickCount)
            {
                // Double click selects a range without dragging, for primary and secondary
                // sessions alike. The compare mode, container and panner state are read here on
                // the UI thread and used by the scheduled work below.
                case >= 2: // double click selects the lap area that was double clicked on in the session bar.
                    {
                        mouseDownPercentage = point.X / canvasSessionLaps.ActualWidth;
                        
                        var compositeSession = FindCompositeSessionController();
                        if (compositeSession == null)
                        {
                            return;
                        }

                        var compareMode = GetCurrentCompareModeOnLapChange(compositeSession);

                        var compositeSessionContainerController = sessionService.GetCompositeSessionContainerController(compositeSession.Key);
                        if (compositeSessionContainerController == null)
                        {
                            return;
                        }

                        // Playing or fast-forwarding counts as panning; only then is the panner of
                        // a primary session paused before the timebase moves.
                        bool panning = compositeSessionContainerController.PannerState() == PanningState.Playing ||
                                       compositeSessionContainerController.PannerState() == PanningState.FastForwarding;

                        // Select lap under cursor or select timebase from session start to the first lap or last lap to the session end
                        var laps = compositeSession.Laps;
                        long sessionStartTime = compositeSession.StartTime;
                        long sessionEndTime = compositeSession.EndTime;
                        long newTimebaseStartTime = 0;
                        long newTimebaseEndTime = 0;
                        long newTimebasePoint = 0;
                        
                        // Cases are tried in order and the first to set a range wins: no laps
                        // selects the whole session; otherwise the lap under the click; otherwise
                        // the stretch before the first lap or after the last lap. A click matching
                        // none leaves everything as it was, including mouseDownPercentage.
                        bool timebasePercentageHasUpdated = false;

                        // first case: no laps, we need to select timebase from session start to session end
                        if (laps == null || laps.Count == 0)
                        {
                            newTimebaseStartTime = sessionStartTime;
                            newTimebaseEndTime = sessionEndTime;
                            // The point is the range midpoint: a session from 1,000 to 9,000 gives
                            // 5,000.
                            newTimebasePoint = newTimebaseStartTime + (newTimebaseEndTime - newTimebaseStartTime) / 2;
                            timebasePercentageHasUpdated = true;
                        }

                        // second case: laps present - select the lap under cursor
                        if (!timebasePercentageHasUpdated)
                        {
                            // -1 from the helper means the click hit no lap, which moves on to the
                            // before-first and after-last tests.
                            int selectedIndex = LapHelper.FindSelectedLapInSession(compositeSession, mouseDownPercentage);
                            if (selectedIndex != -1)
                            {
                                newTimebaseStartTime = laps[selectedIndex].StartTime;
                                newTimebaseEndTime = (long)laps[selectedIndex].EndTime;
                                newTimebasePoint = newTimebaseStartTime + (newTimebaseEndTime - newTimebaseStartTime) / 2;
                                timebasePercentageHasUpdated = true;
                            }
                        }

                        // third case:
                        // a) laps present - timebase from session start to [first lap start time] or
                        // b) laps present - timebase from [last lap end time] to session end
                        if (!timebasePercentageHasUpdated &&
                            LapHelper.IsCurrentSessionPercentageBeforeFirstLap(laps, sessionStartTime, sessionEndTime, mouseDownPercentage))
                        {
                            newTimebaseStartTime = sessionStartTime;
                            newTimebaseEndTime = laps[0].StartTime;
                            newTimebasePoint = newTimebaseStartTime + (newTimebaseEndTime - newTimebaseStartTime) / 2;
                            timebasePercentageHasUpdated = true;
                        }

                        if (!timebasePercentageHasUpdated && 
                            LapHelper.IsCurrentSessionPercentageAfterLastLap(laps, sessionStartTime, sessionEndTime, mouseDownPercentage))
                        {
                            newTimebaseStartTime = (long)laps.Last().EndTime;
                            newTimebaseEndTime = sessionEndTime;
                            newTimebasePoint = newTimebaseStartTime + (newTimebaseEndTime - newTimebaseStartTime) / 2;
                            timebasePercentageHasUpdated = true;
                        }

                        if (timebasePercentageHasUpdated)
                        {
                            // A resolved double click hides the green region and clears the start
                            // fraction, so the following MouseUp and MouseMove do not treat it as
                            // a drag.
                            rectMouseDraggingRegion.Visibility = Visibility.Hidden;
                            mouseDownPercentage = -1;

                            // Runs on the task pool: pause if needed, set timebase, set point, and
                            // in Single mode (including modes turned into Single for secondaries)
                            // tell the parent item to enter Single compare mode for this
                            // container.
                            Scheduler.Schedule(schedulerProvider.TaskPool, () =>
                            {
                                if (compositeSession.IsPrimary && panning)
                                {
                                    compositeSessionContainerController.PausePanner();
                                }

                                compositeSession.SetTimebase(newTimebaseStartTime, newTimebaseEndTime, true);
                                compositeSession.SetPoint(newTimebasePoint);

                                if(compareMode == SessionCompareMode.Single)
                                {
                                    var containerController =
                                        this.sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == this.compositeSessionContainerId);
                                    this.parentItem.SetCompareMode(containerController, SessionCompareMode.Single);
                                }
                            });
                        }
                    }
                    break;
                
                case 1: // single click
                    // A single click only stores the start fraction for a possible drag.
                    mouseDownPercentage = point.X / canvasSessionLaps.ActualWidth;
                    break;
            }
        }

        private bool CanPromoteToPrimary()
        {
            // Enabled for an existing session that is not already primary.
            var compositeSession = FindCompositeSessionController();
            if(compositeSession == null)
            {
                return false;
            }
            return !compositeSession.IsPrimary;
        }

        private void ExecutePromoteToPrimaryCommand(object sender, RoutedEventArgs routedEventArgs)
        {
            // Asks the session service to make this composite session the primary of its
            // container; stops after the matching container.
            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            foreach (var compositeSessionContainer in this.sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainer.InstanceIdentifier != this.compositeSessionContainerId)
                {
                    continue;
                }

                sessionService.SetPrimaryCompositeSession(compositeSessionContainer.InstanceIdentifier, compositeSession.InstanceIdentifier);
                return;
            }
        }

        private void ExecuteDeleteSessionCommand(object sender, RoutedEventArgs routedEventArgs)
        {
            var compositeSession = FindCompositeSessionController();
            if(compositeSession == null)
            {
                return;
            }

            foreach (var compositeSessionContainer in this.sessionService.CompositeSessionContainerControllers)
            {
                if (compositeSessionContainer.InstanceIdentifier != this.compositeSessionContainerId)
                {
                    continue;
                }

                // Live sessions ask for confirmation first; any answer other than Yes leaves the
                // loop without queuing an unload.
                if (this.sessionService.IsSessionLive(compositeSessionContainer.InstanceIdentifier, compositeSession.InstanceIdentifier))
                {
                    var choice = this.dialogProvider.ShowYesNoMessageBox(Resources.DeleteRecorderWithSessionQuestion, null);
                    
                    if (choice != DialogResult.Yes)
                    {
                        break;
                    }
                }

                // Unloading is queued on the session service with both container and session
                // identifiers and keys rather than done here.
                var unloadRequest = this.sessionUnloadRequestFactory.Create(this.compositeSessionContainerId, compositeSessionContainer.Key, compositeSession.InstanceIdentifier, compositeSession.Key);
                this.sessionService.QueueSessionUnloadRequest(unloadRequest);
                return;
            }
        }

        private void SelectSessionDetailsMenuItemCommand(object sender, RoutedEventArgs e)
        {
            // Opens the detail-key dialog with the stored selection, every property name found on
            // the session's controllers and the selection limit.
            var cSession = FindCompositeSessionController();
            if(cSession == null)
            {
                MessageBox.Show(Application.Current.MainWindow, "Can't create 'Select Session Details' dialog\r\nComposite Session Controller is invalid",
                    @"Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var sessionDetailsDefaultsRead = GetSessionDetailsDefaultsSetting();
            List<string> propertiesCollected = GetSessionPropertyNames(cSession);
            if (propertiesCollected == null)
            {
                return;
            }

            // The dialog caps how many keys can be selected at the service's maximum; without a
            // service it takes the service's own fallback of 5.
            int maxNoOfProps = configurationService?.MaxSelectedProperties ?? 5;
            var sDetailsDlg = new SessionDetailsDlg
            {
                Owner = Application.Current.MainWindow,
            };
                      
            // The dialog is modal; ShowDialog returns only after it has closed.
            sDetailsDlg.SetSessionsDetailsDefaults(sessionDetailsDefaultsRead, propertiesCollected, maxNoOfProps);
            sDetailsDlg.ShowDialog();

            // Once the dialog reports a result, its keys replace the in-memory list and are saved
            // as one string joined with ', ', e.g. ['Laps','State'] becomes 'Laps, State', which
            // the tooltip later splits on commas and trims back into the same keys.
            if (sDetailsDlg.DialogResult.HasValue)
            {
                sessionDetailKeysSelected = sDetailsDlg.GetSessionDetails();
                var sb = new StringBuilder();
                int cnt = 1;
                foreach (var s in sessionDetailKeysSelected)
                {
                    if (cnt < sessionDetailKeysSelected.Count())
                    {
                        sb.Append(s + ", ");
                    }
                    else
                    {
                        sb.Append(s);
                    }
                    cnt++;
                }
                configurationService?.WriteSessionDetailsSetting(sb.ToString());
            }
        }

        /// <summary>
        /// previous lap image.
        /// Moves the session to the previous lap. The primary session pauses its panner first;
        /// a secondary session only moves when it is in single compare mode.
        /// </summary>
        private void HandleImagePreviousLapMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Missing sessions are ignored. A secondary moves only when the mode after
            // GetCurrentCompareModeOnLapChange is Single, and that method turns Disabled,
            // EventToEvent and FastLap into Single, so a secondary is blocked only in the other
            // modes.
            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            var compareMode = GetCurrentCompareModeOnLapChange(compositeSession);

            if (!compositeSession.IsPrimary)
            {
                if(compareMode != SessionCompareMode.Single)
                {
                    return;
                }
            }

            // For the primary session the container's panner is paused before the lap change.
            if (compositeSession.IsPrimary)
            {
                PausePannerForSession();
            }

            // TimebaseHelper moves the timebase with the two direction flags (previous here); the
            // callback then puts the set into Single mode when this is a secondary in Single mode.
            TimebaseHelper.MoveToLapOrTimebase(schedulerProvider, compositeSession, true, false, () =>
            {
                SetNonPrimarySessionSingleLapCompareMode(compositeSession, compareMode);
            });
        }

        /// <summary>
        /// See the notes above ('HandleImagePreviousLapMouseDown') for a description of process
        /// </summary>
        private void HandleImageNextLapMouseDown(object sender, MouseButtonEventArgs e)
        {
            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            var compareMode = GetCurrentCompareModeOnLapChange(compositeSession);

            if (!compositeSession.IsPrimary)
            {
                if (compareMode != SessionCompareMode.Single)
                {
                    return;
                }
            }
            if (compositeSession.IsPrimary)
            {
                PausePannerForSession();
            }

            // Same flow as the previous-lap button, with the direction flags swapped.
            TimebaseHelper.MoveToLapOrTimebase(schedulerProvider, compositeSession, false, true, () =>
            {
                SetNonPrimarySessionSingleLapCompareMode(compositeSession, compareMode);
            });
        }

        /// <summary>
        /// 'fastest lap image'
        /// </summary>
        private void HandleImageFastestLapMouseDown(object sender, MouseButtonEventArgs e)
        {
            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            // Unlike the previous and next buttons, the raw container mode is used here without
            // mapping, so a secondary session moves to its fastest lap only when the set is
            // already in Single mode.
            var compareMode = setCompareService.GetCurrentCompareMode(compositeSessionContainerId);

            if (!compositeSession.IsPrimary)
            {
                if (compareMode != SessionCompareMode.Single)
                {
                    return;
                }
            }
            
            if (compositeSession.IsPrimary)
            {
                PausePannerForSession();
            }

            // After moving to the fastest lap, the same callback applies Single mode for a
            // secondary.
            TimebaseHelper.MoveToFastestLap(schedulerProvider, compositeSession, () =>
            {
                SetNonPrimarySessionSingleLapCompareMode(compositeSession, compareMode);
            });
        }

        private void SetNonPrimarySessionSingleLapCompareMode(ICompositeSessionController compositeSession, SessionCompareMode compareMode)
        {
            // No effect for the primary or for any mode other than Single.
            if(compositeSession.IsPrimary || compareMode != SessionCompareMode.Single)
            {
                return;
            }

            var compositeSessionContainerController =
                this.sessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.InstanceIdentifier == this.compositeSessionContainerId);

            // Entering single compare mode with the selected secondary session
            parentItem.SetCompareMode(compositeSessionContainerController, SessionCompareMode.Single);           
        }

        /// <summary>
        /// Adds a composite session to this container. To support multi-camera per set
        /// </summary>
        public void AddCompositeSession(CompositeSessionIdentifier compositeSessionId)
        {
            // Identifiers are appended without a duplicate check; RemoveCompositeSession removes
            // one occurrence at a time.
            compositeSessionIds.Add(compositeSessionId);
        }

        /// <summary>
        /// Hides the mouse dragging region while a selection is in progress.
        /// </summary>
        public void ClearSelectedTimebaseRectangle()
        {
            // Hides the green region only while a drag start is recorded; with -1 it is left
            // alone.
            if (mouseDownPercentage == -1)
            {
                return;
            }
            rectMouseDraggingRegion.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Removes the composite session from this container.
        /// </summary>
        public void RemoveCompositeSession(CompositeSessionIdentifier compositeSessionId)
        {
            if (compositeSessionIds.Contains(compositeSessionId))
            {
                compositeSessionIds.Remove(compositeSessionId);
            }
        }

        /// <summary>
        /// Refreshes the text field that displays the offset based on the active dispaly.
        /// </summary>
        public void RefreshDisplayedOffset()
        {
            // Do not increase numbers of updates if the field is not visible (infrequently shown). Called
            // too frequently and places heavy load on the framework.
            if (textBoxSessionOffsetForCompare.Visibility == Visibility.Visible)
            {
                // Rewrites value and units from the controller and active display, with the caret
                // placed at the end of the text.
                textBoxSessionOffsetForCompare.Text = GetCurrentCompareOffset();
                textBoxSessionOffsetForCompare.SelectionStart = textBoxSessionOffsetForCompare.Text.Length;
                offsetUnits.Content = GetCurrentCompareOffsetUnits();
            }
        }

        /// <summary>
        /// Sets position of the cursor in the session
        /// </summary>
        /// <param name="cursorStartPercentage">session preview bar position</param>
        public void SetCursorStartPercentage(double cursorStartPercentage, bool showCursor)
        {
            // A hidden cursor is recorded as not visible and the line hidden; no position is
            // stored.
            if (!showCursor)
            {
                cursorIsVisible = false;
                lineCursorPosn.Visibility = Visibility.Hidden;
                return;
            }

            // The line is hidden when the lap bar has no positive width, when the value lies below
            // 0 or above 100, or when the computed x is NaN.
            double columnWidth = canvasSessionLapsBackground.Width;
            if (columnWidth <= 0)
            {
                lineCursorPosn.Visibility = Visibility.Hidden;
                return;
            }

            if (cursorStartPercentage < 0 || cursorStartPercentage > 100)
            {
                lineCursorPosn.Visibility = Visibility.Hidden;
                return;
            }

            this.cursorStartPercentage = cursorStartPercentage;
            lineCursorPosn.Visibility = Visibility.Visible;
            // x is the fraction times the bar width plus the bar's left margin, since the line
            // lives on the outer canvas: 0.25 on a 216-wide bar starting at 584 gives 638.
            double x1 = cursorStartPercentage * columnWidth + canvasSessionLapsBackground.Margin.Left;
            if (double.IsNaN(x1))
            {
                lineCursorPosn.Visibility = Visibility.Hidden;
                return;
            }
            lineCursorPosn.X1 = x1;
            lineCursorPosn.X2 = x1;
        }

        public void SetLapMarkerSelectionFromPoint(long point)
        {
            // Lap-marker selection from a time point is delegated to the view model.
            ViewModel.SetLapMarkerSelectionFromPoint(point);
        }

        public void SetLapMarkerSelectionFromFastestLap()
        {
            if (fastestLap == null)
            {
                return;
            }

            // Passes the fastest lap's start time to the view model as the point.
            ViewModel.SetLapMarkerSelectionFromPoint(fastestLap.StartTime);
        }

        /// <summary>
        /// Synchronises to the primary session active marker, other markers come along for the ride.
        /// </summary>
        public void SynchroniseMarkers()
        {
            // Passes this item's own controller to the view model; it can be null after the
            // session has been removed.
            var primarySessionComposite = FindCompositeSessionController();
            ViewModel.SynchroniseMarkers(primarySessionComposite);
        }

        /// <summary>
        /// Sets and updates the state of the circle icon on the left hand side of the session in the timeline to be either
        /// solid, disabled or enabled mode.
        /// </summary>
        /// <param name="isEnabled">Gets from the session service 'All enabled' message. </param>
        public void UpdateEnabledState(bool? isEnabled)
        {
            // Stores the tri-state value, then restyles the icon from it.
            sessionIsEnabled = isEnabled;
            UpdateSessionIcon();
        }

        private void UpdateSessionIcon()
        {
            // Each call builds a new brush from sessionColor, so a color change shows only once
            // SetSessionIconColour or UpdateEnabledState restyles the icon.
            if (sessionIsEnabled == true) // is no-compare no colored border
            {
                rectSessionIcon.StrokeThickness = 0;
                rectSessionIcon.Fill = new SolidColorBrush(sessionColor);
                return;
            }

            if (sessionIsEnabled == false) // is compare with colored border
            {
                rectSessionIcon.StrokeThickness = 1;
                rectSessionIcon.Stroke = new SolidColorBrush(sessionColor);
                rectSessionIcon.Fill = Brushes.Transparent;
                return;
            }

            // is compare, thick colored border
            rectSessionIcon.StrokeThickness = 4;
            rectSessionIcon.Stroke = new SolidColorBrush(sessionColor);
            rectSessionIcon.Fill = Brushes.Transparent;
        }

        /// <summary>
        /// Sets the icon color for the session (the little round icon at the left hand side of the session session bar). 
        /// </summary>
        /// <param name="sessionIconColour">Acquires an Atlas color from the Composite Session Container Controller.</param>
        public void SetSessionIconColour(Color sessionIconColour)
        {
            // Stores the color used by every later icon restyle and by the picker's preselection,
            // then restyles the icon.
            sessionColor = sessionIconColour;
            UpdateSessionIcon();
        }

        /// <summary>
        /// Sets the bars that represent the laps in the timeline for the current composite session currently running.
        /// </summary>
        /// <param name="lapStartPercentages">list of doubles containing the lap start percentages of the of the session bar canvas (which then gets laid out by the renderer)</param>
        /// <param name="fastestLapIndex">the lap index from the 'lapStartPercentages' list that will be highlighted when rendered. Indicates the fastest lap</param>
        public void SetLapStartPercentages(List<LapPercentualInfo> lapStartPercentages, int fastestLapIndex)
        {
            // Draws one marker line per lap start with a positive fraction, plus the fastest-lap
            // band. Returns without storing the inputs if the lap bar has no usable width, so a
            // later layout replays the previous list instead.
            double columnWidth = canvasSessionLapsBackground.Width;
            if (columnWidth <= 0 || double.IsNaN(columnWidth))
                return;

            this.lapStartPercentages = lapStartPercentages;
            this.fastestLapIndex = fastestLapIndex;

            // The lap canvas is cleared and markers re-added each time; pooled lines beyond the
            // list's length stay out of the canvas, and pooled lines for non-positive fractions
            // are hidden and not re-added.
            canvasSessionLaps.Children.Clear();
            int linesCount = lineLapMarkers.Count;
            int positionsCount = lapStartPercentages.Count;

            for (int i = 0; i < positionsCount; i++)
            {
                double lapOffsetPercentage = lapStartPercentages[i].LapPercentual;
                double thicknessOnCreate = 1;
                double deltaOffsetX = 0;
                double deltaHeight = 0;
                double deltaHeightWithOffset = 0;
                Color lineColour = Colors.DimGray;

                // New-session starts are 4 wide, light green and taller, reaching 4 above and 4
                // below the bar; laps after a gap get the same size in black; plain laps are
                // 1-unit dim gray lines the bar's height. The -2 shift centres the thick line on
                // its position.
                if (lapStartPercentages[i].IsNewSession)
                {
                    thicknessOnCreate = 4;
                    deltaOffsetX = -2;
                    deltaHeight = 4;
                    deltaHeightWithOffset = 4;
                    lineColour = Colors.LightGreen;
                }
                else if (lapStartPercentages[i].HasGapBefore)
                {
                    thicknessOnCreate = 4;
                    deltaOffsetX = -2;
                    deltaHeight = 4;
                    deltaHeightWithOffset = 4;
                    lineColour = Colors.Black;
                }

                // pooling
                if (i < linesCount)
                {
                    // Reuses the pooled line at this index when one exists; a lap starting at
                    // fraction 0 or below gets no visible line.
                    if (lapOffsetPercentage <= 0)
                    {
                        lineLapMarkers[i].Visibility = Visibility.Hidden;
                        continue;
                    }

                    // x is relative to canvasSessionLaps, whose margin already matches the
                    // background, so no margin is added: 0.4 on a 200-wide bar gives 80, or 78 for
                    // a thick line.
                    lineLapMarkers[i].X1 = lapOffsetPercentage * columnWidth + deltaOffsetX;
                    lineLapMarkers[i].X2 = lineLapMarkers[i].X1;
                    lineLapMarkers[i].Y1 = -deltaHeightWithOffset;
                    lineLapMarkers[i].Y2 = UiLapRectangleHeight + deltaHeight;

                    lineLapMarkers[i].Visibility = Visibility.Visible;
                    lineLapMarkers[i].StrokeThickness = thicknessOnCreate;
                    lineLapMarkers[i].Stroke = new SolidColorBrush(lineColour);
                    canvasSessionLaps.Children.Add(lineLapMarkers[i]);
                }
                else
                {
                    if (lapOffsetPercentage <= 0)
                    {
                        continue;
                    }

                    // New lines are created only when the list outgrows the pool, get an
                    // automation id naming their index, and are kept in the pool for later calls.
                    var lapMarkersLine = new Line
                        {
                            StrokeThickness = thicknessOnCreate,
                            SnapsToDevicePixels = true
                        };
                    RenderOptions.SetEdgeMode(lapMarkersLine, EdgeMode.Aliased);
                    lapMarkersLine.Stroke = new SolidColorBrush(lineColour);
                    lapMarkersLine.X1 = lapOffsetPercentage * columnWidth + deltaOffsetX;
                    lapMarkersLine.X2 = lapMarkersLine.X1;
                    lapMarkersLine.Y1 = -deltaHeightWithOffset;
                    lapMarkersLine.Y2 = UiLapRectangleHeight + deltaHeight;
                    lapMarkersLine.SetValue(AutomationProperties.AutomationIdProperty, $"Lap Index {i} Marker");

                    lineLapMarkers.Add(lapMarkersLine);
                    canvasSessionLaps.Children.Add(lapMarkersLine);
                }
                      
                // The fastest-lap band spans from its start to the next lap's start, or to the
                // bar's end for the last lap. With starts 0.1, 0.4, 0.7, index 1 and width 200 on
                // a bar starting at 584: width 200 × 0.3 = 60, left 584 + 80 = 664. It lives on
                // the outer canvas, so the margin is added here.
                if (i == fastestLapIndex)
                {
                    double percentageX2 = 1;

                    if (i < positionsCount - 1)
                    {
                        percentageX2 = lapStartPercentages[i + 1].LapPercentual;
                    }

                    double percentageX1 = lapStartPercentages[i].LapPercentual;

                    double offsetX = percentageX1 * columnWidth;
                    double fastestLapRectangleWidth = columnWidth * (percentageX2 - percentageX1);
                    double fastestLapRectangleStartPositionX = canvasSessionLapsBackground.Margin.Left + offsetX;

                    if (fastestLapRectangleWidth >= 0 && fastestLapRectangleStartPositionX >= 0)
                    {
                        canvasFastestLap.Visibility = Visibility.Visible;
                        canvasFastestLap.Width = fastestLapRectangleWidth;
                        canvasFastestLap.Margin = new Thickness(fastestLapRectangleStartPositionX, UiLapRectangleTopOffset, 0, 0);
                    }
                }
            }

            // -1 collapses the band; other indices leave its visibility as the branch above set
            // it.
            if (fastestLapIndex == -1)
            {
                canvasFastestLap.Visibility = Visibility.Collapsed;
            }
        }

        public void SetCompositeSessionDetails(ILap updatedFastestLap)
        {
            // Stored only; read later by SetLapMarkerSelectionFromFastestLap.
            fastestLap = updatedFastestLap;
        }

        /// <summary>
        /// Set relative position of the visual 'tag band' when something selected (Lap, Session etc.) in a session bar
        /// </summary>
        /// <param name="timebaseStartPercentage">lap selection range start position</param>
        /// <param name="timebaseEndPercentage">lap selection range end position</param>
        public void SetSelectedTimebase(double timebaseStartPercentage, double timebaseEndPercentage)
        {
            // Stores and draws the blue band from two fractions of the bar. Values must lie
            // between 0 and 100 with start not after end, and the bar must have positive width;
            // otherwise nothing changes and the previous band stays.
            double columnWidth = canvasSessionLapsBackground.Width;
            if (columnWidth <= 0)
                return;

            if (timebaseStartPercentage < 0 || timebaseStartPercentage > 100 ||
                timebaseStartPercentage > timebaseEndPercentage)
            {
                return;
            }

            if (timebaseEndPercentage < 0 || timebaseEndPercentage > 100 ||
                timebaseEndPercentage < timebaseStartPercentage)
            {
                return;
            }

            this.timebaseStartPercentage = timebaseStartPercentage;
            this.timebaseEndPercentage = timebaseEndPercentage;

            // Example: 0.2 to 0.5 on a 200-wide bar starting at 584 gives a band 60 wide at 624.
            // The band sits on the outer canvas, so the bar's margin is added.
            double startOffsetX = timebaseStartPercentage * columnWidth;
            double rectangleWidth = columnWidth * (timebaseEndPercentage - timebaseStartPercentage);
            if (double.IsNaN(canvasSessionLapsBackground.Margin.Left + startOffsetX))
            {
                return;
            }
            rectSelectedTimebase.Margin = new Thickness(canvasSessionLapsBackground.Margin.Left + startOffsetX, UiLapRectangleTopOffset, 0, 0);
            rectSelectedTimebase.Width = rectangleWidth;
        }

        public void UpdateDisplayPositionOffsets(double sessionItemWidth,
                                                 double sessionDetailsStartPositionX, double lapsDropDownStartPositionX, bool showSessionIcon)
        {
            // Called on layout with the row width and column starts. With the icon shown, the icon
            // background goes at the details start, the icon 6 further and the name 32 further;
            // without it only the name shows, 6 from the start.
            if (showSessionIcon)
            {
                rectSessionIconBackground.Margin = new Thickness(sessionDetailsStartPositionX, -1, 0, 0);
                rectSessionIconBackground.Visibility = Visibility.Visible;
                rectSessionIcon.Margin = new Thickness(sessionDetailsStartPositionX + UiSessionIconPaddingLeft, 3, 0, 0);
                rectSessionIcon.Visibility = Visibility.Visible;
                textBlockSessionDetails.Margin = new Thickness(sessionDetailsStartPositionX + UiSessionIconPadding, 1, 0, 0);
            }
            else
            {
                rectSessionIconBackground.Visibility = Visibility.Hidden;
                rectSessionIcon.Visibility = Visibility.Hidden;
                textBlockSessionDetails.Margin = new Thickness(sessionDetailsStartPositionX + UiSessionNameLeftPadding, 1, 0, 0);
            }
            // The menu is rebuilt here so Promote To Primary reflects which session is primary
            // now.
            textBlockSessionDetails.ContextMenu = CreateSessionContextMenu();
            comboDropDownLaps.Margin = new Thickness(lapsDropDownStartPositionX, 0, 0, 0);
            // Lap buttons are placed 132, 151 and 170 right of the laps drop-down start, e.g. 432,
            // 451 and 470 for a start of 300.
            imagePrevLap.Margin = new Thickness(lapsDropDownStartPositionX + UiShortcutImageFirstItemStartOffsetX, 0, 0, 0);
            imageNextLap.Margin = new Thickness(lapsDropDownStartPositionX + UiShortcutImageFirstItemStartOffsetX + UiShortcutImageSpaceBetweenImages, 0, 0, 0);
            imageFastestLap.Margin = new Thickness(lapsDropDownStartPositionX + UiShortcutImageFirstItemStartOffsetX + UiShortcutImageSpaceBetweenImages*2, 0, 0, 0);
            // Order matters: the lap bar gets its new width and margin first, then the stored
            // timebase band, cursor and lap markers are redrawn from their fractions against it.
            SetSessionLapsAndCompareItemsPositions(sessionItemWidth, lapsDropDownStartPositionX);
            SetSelectedTimebase(timebaseStartPercentage, timebaseEndPercentage);
            SetCursorStartPercentage(cursorStartPercentage, cursorIsVisible);
            SetLapStartPercentages(lapStartPercentages, fastestLapIndex);
        }

        public void UpdateSessionOffset(double newOffset)
        {
            // Public entry that applies a numeric offset through the same path as the Enter key.
            SetSessionOffset(newOffset);
        }

        /// <summary>
        /// Set in the constructor before the UI is built; used by every controller lookup and
        /// compared with the identifier in ColorPickerOpened.
        /// </summary>
        public CompositeSessionIdentifier CompositeSessionId { get; set; }

        public string SessionName
        {
            get => sessionName;
            set
            {
                // Shows the name and builds each element's automation id by prefixing it, e.g.
                // 'Canvas_CS_' followed by the name, so UI automation can find this row's parts by
                // session name.
                sessionName = value;
                textBlockSessionDetails.Text = sessionName;
                textBlockSessionDetails.SetValue(AutomationProperties.AutomationIdProperty, "TextBlockName_CS_" + sessionName);
                canvasCompositeSession.SetValue(AutomationProperties.AutomationIdProperty, "Canvas_CS_" + sessionName);
                comboDropDownLaps.SetValue(AutomationProperties.AutomationIdProperty, "ComboBoxLaps_CS_" + sessionName);
                imagePrevLap.SetValue(AutomationProperties.AutomationIdProperty, "ImagePrevLap_CS_" + sessionName);
                imageNextLap.SetValue(AutomationProperties.AutomationIdProperty, "ImageNextLap_CS_" + sessionName);
                imageFastestLap.SetValue(AutomationProperties.AutomationIdProperty, "ImageFastestLap_CS_" + sessionName);
                canvasSessionLapsBackground.SetValue(AutomationProperties.AutomationIdProperty, "CanvasSessionLapsBackground_CS_" + sessionName);
                canvasFastestLap.SetValue(AutomationProperties.AutomationIdProperty, "CanvasFastestLap_CS_" + sessionName);
                rectSelectedTimebase.SetValue(AutomationProperties.AutomationIdProperty, "RectSelectedTimebase_CS_" + sessionName);
                rectMouseDraggingRegion.SetValue(AutomationProperties.AutomationIdProperty, "RectMouseDraggingRegion_CS_" + sessionName);
                canvasSessionLaps.SetValue(AutomationProperties.AutomationIdProperty, "CanvasSessionLaps_CS_" + sessionName);
                lineCursorPosn.SetValue(AutomationProperties.AutomationIdProperty, "LineCursorPosn_CS_" + sessionName);
            }
        }

        /// <summary>
        /// Handles the icon representing the session in the timeline was clicked.
        /// Sends either disabled message or 'Everything's Enabled' message depending on the state of the current state
        /// of the icon (represents if a session is currently in compare mode or not).
        /// </summary>
        private void HandleRectSessionIconMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Primary sessions ignore the click. Others send a request to flip their enabled
            // state: true becomes false, and false or null becomes true, because GetValueOrDefault
            // gives false for null. The icon itself changes when UpdateEnabledState is called, not
            // here.
            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null || compositeSession.IsPrimary)
            {
                return;
            }

            var cmpTo = signalBus;
            var cmd = new ToggleGlobalSessionEnabled(new ToggleGlobalSessionEnabledDetails()
            {
                CompositeSessionContainerInstanceIdentifier = compositeSession.CompositeSessionContainerInstanceIdentifier,
                CompositeSessionKey = compositeSession.Key,
                IsEnabled = !sessionIsEnabled.GetValueOrDefault()
            });

            cmpTo.Send(cmd);
        }

        /// <summary>
        /// Handles the right mouse button down command. Opens the color picker. 
        /// </summary>
        private void HandleRectSessionIconMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right click while the popup is open just closes it; otherwise ColorPickerOpened is
            // broadcast so the named item opens its picker and all others close theirs, and the
            // event is marked handled so it is not routed further.
            if (popupSessionColourPicker.IsOpen)
            {
                popupSessionColourPicker.IsOpen = false;
                colorPickerSession.Visibility = Visibility.Collapsed;
                return;
            }

            signalBus.Send(new ColorPickerOpened(CompositeSessionId));
            e.Handled = true;
        }

        /// <summary>
        /// Handles the tool tip lap information opening event.
        /// This method cannot modify the canvasSessionLaps.ToolTip's position because the tooltip has not been generated yet.
        /// The method below SetToolTipLapInformationPosition() is for that purpose.
        /// </summary>
        private void HandleToolTipLapInformationOpening(object sender, ToolTipEventArgs e)
        {
            SetToolTipLapInformationContent();
        }

        /// <summary>
        /// Handles the tool tip lap information opened event.
        /// </summary>
        private void HandleToolTipLapInformationOpened(object sender, RoutedEventArgs e)
        {
            SetToolTipLapInformationPosition();
        }

        /// <summary>
        /// Sets the content of the tool tip lap information
        /// </summary>
        private void SetToolTipLapInformationContent()
        {
            // A fraction below 0 or above 100 leaves the content as it was. When the mouse is over
            // a lap, three lines show its name, its time with the difference to the fastest lap,
            // and its start and end times; with no lap under the mouse the old content stays.
            if (mouseLastKnownPercentage < 0 ||
                mouseLastKnownPercentage > 100)
                return;

            var compositeSession = FindCompositeSessionController();
            if (compositeSession == null)
            {
                return;
            }

            int selectedLapIndex = LapHelper.FindSelectedLapInSession(compositeSession, mouseLastKnownPercentage);
            if (selectedLapIndex != -1)
            {
                ILap selectedLap = compositeSession.Laps[selectedLapIndex];
                long lapStartTime = compositeSession.Laps[selectedLapIndex].StartTime;
                long lapEndTime = (long)compositeSession.Laps[selectedLapIndex].EndTime;
                string lapTimeString = LapHelper.ConvertLapTimeToString((long)compositeSession.Laps[selectedLapIndex].LapTime, false, true);
                string lapStartTimeString = LapHelper.ConvertLapTimeToString(lapStartTime, true, false);
                string lapEndTimeString = LapHelper.ConvertLapTimeToString(lapEndTime, true, false);
                var lapTimeDelta = LapHelper.CalculateLapTimeDeltaToFastestInSecs(compositeSession, selectedLap);

                // display three lines
                var contentsPanel = new StackPanel { Orientation = Orientation.Vertical };
                contentsPanel.Children.Add(new TextBlock(new Run("Lap : " + selectedLap.Name)));
                // '+0.00;-#.00' gives '+0.50' for 0.5, '+0.00' for 0 and '-1.23' for -1.234; for
                // -0.5 the '#' drops the leading zero, giving '-.50'.
                contentsPanel.Children.Add(new TextBlock(new Run("Time : " + lapTimeString + " (" + lapTimeDelta.ToString("+0.00;-#.00") + ")")));
                contentsPanel.Children.Add(new TextBlock(new Run("@ " + lapStartTimeString + " to " + lapEndTimeString)));
                toolTipLapInformation.Content = contentsPanel;
            }
        }

        /// <summary>
        /// Sets the position of the tool tip lap information
        /// </summary>
        private void SetToolTipLapInformationPosition()
        {
            //horizontal offset adjustment method in the web page comments are marked [*]
            //https://www.codeproject.com/Articles/42491/A-better-MouseEnter-event-with-ToolTipService
            var point = Mouse.GetPosition(canvasSessionLaps);
            // The mouse point relative to the lap canvas is converted with PointFromScreen through
            // both the tooltip and the canvas; their difference plus the point's x is added to the
            // current offset and truncated to an integer before being set as the new horizontal
            // offset.
            var position = toolTipLapInformation.PointFromScreen(point);
            var position1 = canvasSessionLaps.PointFromScreen(point);
            var hOffset = toolTipLapInformation.HorizontalOffset + position.X - position1.X + point.X;
            toolTipLapInformation.HorizontalOffset = (int)hOffset;
        }
    }
}
