using ActiproSoftware.Windows;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Extensions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Zoom;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Signals;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.Distribution;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems;
using static ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionItems.InteractionItemType;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.EventArguments;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.Interfaces;
using static ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.ParameterInteraction;
using static ZenteRix.Plugins.WaveformDisplay.Models.Interaction;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Models.Zoom;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    ///     Contains the logic on the Atlas-side of things graphics-wise.
    ///     Design principals:
    ///     MouseInteractionMode - All Mouse interaction states should be queried through this property.
    ///     The mouse interaction state should be a single state and properties like CursorModeIsAvailable should not exist.
    ///     The state machine will logically know what the next mouse state should be
    ///     based on the mouse event, incoming data, the action of the state, and input from the user.
    ///     Coordinate Systems
    ///     Logical - The coordinate system used for 2d graphics renderings. Independent of DPI.
    ///     The DipsatyContextGraphicsWaveform graphics manager is responsible for converting from
    ///     logical coordinates to pixel coordinates on screen.
    ///     Pixel - The pixel coordinate system for the screen.
    ///     Points passed from the Graphics control are in this coordinate system.
    ///     Points that are cast out of this control are transformed into logical coordinates
    ///     using the FrameProperty GraphicsClientDetails.
    /// </summary>
    /// <remarks>
    ///     "boxedTimebase" is really the full session timebase (ie all the data) when fully cursored out.
    ///     "boxedTimebase" became the timebase of your session when you zoom into the bounding box of the activity
    ///     timebar.
    ///     "boxedTimebase" was meant to be the timebase displayed "boxed" in the activity timebar (ie the focus of the zoom).
    ///     The way the code works in RecentAdditions, if you zoom the timebase of your session to say 30min with "transparent"
    ///     in the trace area,
    ///     the activity timebar will already contain 30min worth of data. However the activity timebar displays the full range
    ///     with "opaque" shading in the non-boxed region.
    ///     When transitioning out of the zoomed state to live the whole session becomes "boxed" (ie the whole timebase of your
    ///     session is within the "boxed" range)
    ///     Client side Interval timebase is the interval min-max range that contains all the values between start-end
    ///     timebase.
    ///     Ex. start timebase 977319619710, end timebase 1027319619710
    ///     Load data to client:  977307369710 - 1027336297290 (client: 977319619710 - 1027319619710)
    ///     977307369710 => static data
    /// </remarks>
    internal sealed class WaveformSceneController : DisposableBase, IWaveformSceneController, IGraphicsInteraction
    {
        /// <summary>
        ///     Offset in pixels between the postion of the mouse and the position of the
        ///     event marker tooltip.
        /// </summary>
        private const int ToolTipYPositionOffset = 4;

        /// <summary>
        /// Wheel is throttled to the refresh rate of the screen. This means that the wheel is sped
        /// up when the refresh rate is faster (ie >= 5ms on a 240hz refresh rate
        /// where as old 60hz refresh is 16.666ms).This slows the wheel down to 
        /// a more uniform speed between different refresh rates.
        /// </summary>
        private const int MouseScrollWheelThrottleIntervalMilliseconds = 20;

        /// <summary>
        /// How long the mouse must be hovered over a UI element to show
        /// tool tip information.
        /// </summary>
        private const int MouseHoverMinimumTimeMilliseconds = 50;

        /// <summary>
        ///     The dispatcher scheduler provider
        /// </summary>
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

        /// <summary>
        ///     The mouse throttle wheel operation
        /// </summary>
        private readonly DispatcherTimer mouseThrottleWheelTimer;
        private readonly IParameterInteractionManager parameterInteractionManager;
        private readonly ISignalBus signalBus;
        private readonly ISignalQueueService<WaveformSceneControllerUpdateContext> signalQueueService;

        private readonly string stringSignNegativeValue;
        private readonly string stringSignPositiveValue;

        /// <summary>
        ///     The mouse move hover timer
        /// </summary>
        private readonly DispatcherTimer timerMouseMoveHover;

        /// <summary>
        ///     Throttle to prohibit signaling rapid updates when dragging offsets
        /// </summary>
        private readonly IInvalidateThrottle<object> updateSessionOffsetThrottle;

        private readonly IWindowLoader windowLoader;

        private readonly IZoomStateManager zoomStateManager;

        private GradientCursorType currentGradientCursorHandle;
        private SizingHandleType currentResizeHandle;

        private int cursorMarkerPositionY;

        // Timebase cache for Atlas (client) side
        // This is client side in the sense that it contains the data for the waveform and sessions timebases. So
        // when we zoom the "time" axis we actually interpolate the values to represent possibly a new set of "sessions"
        // data so when we zoom in we dont have to purge our data and go ask the server for data for that new range, however
        // the caveat is that since we are re-interpolating data that we already have, we never get any new datapoints.
        // Since the caveat here is what it is, if a border becomes visible (whoever wants to see the waveforms all the way
        // in/out is crazy)
        // then the server (in this case the polling service, but this task could be offloaded) then comes back with actual
        // data.
        private IDisplayCache displayCache;
        private IGenericXAxisAssistant distanceXAxisAssistant;
        private ICompositeSessionController draggedCompositeSession;
        private IEventMarkerTooltipManager eventMarkerToolTipManager;
        private IGenericXAxisAssistant genericXAxisAssistant;
        private Guid instanceIdentifier;
        private string displayIdentity;

        private bool isMouseCaptured;

        private bool isReferenceCursorActive;

        private int lastDragOffsetPosition;
        private GraphicsPoint lastMouseLocation;
        private IParameterSetProvider parameterSetProvider;
        private long referenceCursorLength;
        private long referenceCursorOffsetEnd;

        private long referenceCursorOffsetStart;
        private long referenceCursorStartPoint;
        private IWaveformScene scene;
        private ISessionValidator sessionValidator;
        private GraphicsPoint startMouseLocation;
        private TimebasePanAndZoomAssistant timebaseHelper;
        private ITimebaseValidator timebaseValidator;

        private readonly string cursorDayNumberText;
        private readonly long dateTimeMaximumTicks;
        private readonly long dateTimeMinimumTicks;

        public event EventHandler<bool> ContextMenuRequested;
        public event EventHandler<GraphicsCursor> CursorChanged;
        public event EventHandler<MouseInteraction> MouseInteractionModeChanged;
        public event EventHandler<long> ReferenceCursorStartPointChanged;

        /// <summary>
        ///     Gets the cursor percentage.
        /// </summary>
        /// <value>
        ///     The cursor percentage.
        /// </value>
        public double CursorPercentage => lastSessionPointData.TimebaseCursorPercent;

        Type[] IGraphicsInteraction.DroppableDataTypes { get; } = { typeof(DraggedParameters) };

        /// <summary>
        ///     Gets a value indicating whether this instance is mouse over.
        /// </summary>
        public bool IsMouseOver { get; private set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is reference cursor available.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is reference cursor active; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>This is active whether or not it is visible.</remarks>
        public bool IsReferenceCursorActive
        {
            get => isReferenceCursorActive;
            set
            {
                isReferenceCursorActive = value;
                // Turning the mode on takes the primary's current point; turning it off clears the
                // point to zero.
                SetReferenceCursorStartPoint(!value);

                if (!value)
                {
                    EnsureReferenceCursorMouseInteractionModesNotActive();
                }

                signalBus.Send(new ReferenceCursorModeChanged(isReferenceCursorActive));
            }
        }

        /// <summary>
        ///     Gets the current mouse interaction mode.
        /// </summary>
        public MouseInteraction MouseInteractionMode { get; private set; }

        /// <summary>
        ///     Gets or sets the reference cursor location.
        /// </summary>
        /// <value>
        ///     The reference cursor location.
        /// </value>
        public long ReferenceCursorStartPoint
        {
            get => referenceCursorStartPoint;
            private set
            {
                // The change event fires only for a real change.
                if (referenceCursorStartPoint == value)
                {
                    return;
                }
                referenceCursorStartPoint = value;
                ReferenceCursorStartPointChanged?.Invoke(this, value);
            }
        }

        /// <summary>
        ///     Gets the zoom extents.
        /// </summary>
        /// <value>
        ///     The zoom extents.
        /// </value>
        public GraphicsRectangle ZoomExtents { get; private set; }

        /// <summary>
        ///     Gets the zoom offset.
        /// </summary>
        /// <value>
        ///     The zoom offset.
        /// </value>
        public double ZoomOffset
        {
            get => zoomStateManager.GetZoomOffset(displayIdentity);
            private set => zoomStateManager.SetZoomOffset(displayIdentity, value);
        }

        /// <summary>
        ///     Gets the zoom size.
        /// </summary>
        /// <value>
        ///     The zoom size.
        /// </value>
        public double ZoomSize
        {
            get => zoomStateManager.GetZoomSize(displayIdentity);
            private set => zoomStateManager.SetZoomSize(displayIdentity, value);
        }

        /// <summary>
        /// Contains a copy of most recently updated sessionPointData
        /// </summary>
        private readonly SessionPointData lastSessionPointData;

        private readonly WaveformSceneControllerUpdateContext updateContext;

        /// <summary>
        /// Used for tracking to see name of the currently hovered InteractionItem.
        /// </summary>
        private InteractionItem[] interactionItemsForMouseInteraction;

        bool IGraphicsInteraction.CanDragParameters(Point point, Guid identifier)
        {
            return false;
        }

        DragDropEffects IGraphicsInteraction.CanDrop(Point point, Type dataType, object data)
        {
            if (dataType == typeof(DraggedParameters))
            {
                DraggedParameters draggedData = (DraggedParameters)data;
                if (instanceIdentifier != draggedData.SourceDisplayIdentifier)
                {
                    return DragDropEffects.Copy | DragDropEffects.Move;
                }
            }
            return DragDropEffects.None;
        }

        IReadOnlyList<ParameterSetModel> IGraphicsInteraction.GetDragParameters(Point point)
        {
            return null;
        }

        void IGraphicsInteraction.OnDrop(Point point, Type dataType, object data)
        {
            // This particular drag drop logic works like this:
            // A CompositeSessionControl can be "dragged" by the code in WaveformDisplayViewModel.ConfigureGraphicsDragDrop and
            // also "dropped" by it.
            //
            // This method is trying to determine if the new CompositeSessionContainer should be swapped.
            // The first drop can contain the sourceCompositeSession, if it does we swap.
            //
            // On mouseEnter, we have no idea if we are trying to swap the CompositeSessions since
            // the dragged data doesn't know anything about which CompositeSessionContainer is "dragged into" this WaveformDisplay.
            // Hence we swap CompositeSessionContainers on the SECOND drag.

            DraggedParameters pd = data as DraggedParameters;

            if (pd != null && instanceIdentifier != pd.SourceDisplayIdentifier)
            {
                // We get all notifications since we are in mouse drag/drop for all WaveformDisplay
                // The notification is always for the to location, we are only concerned with the
                // "to" location which we can compare the parameter set container identifiers.
                parameterSetProvider.AddParameterSets(pd.ParameterSetModels);
            }
        }

        /// <summary>
        ///     Called when [mouse down].
        /// </summary>
        /// <param name="mouseButtonState">State of the mouse button.</param>
        void IGraphicsInteraction.OnMouseDown(IGraphicsMouseButtonEventState mouseButtonState)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            // Get the Logical Point for the framerate
            // ! NOTE THIS POINT MUST BE LOGICALIZED !
            // There is no conversion that is creating a new point.
            Point pointFromScreen = mouseButtonState.Position;
            GraphicsPoint clientPoint = properties.ClientDetails.ToPixelPoint(pointFromScreen);
            bool doubleClicked = mouseButtonState.ClickCount == 2;

            if (properties.Border.TraceArea.HorizontalSide.Contains(clientPoint.X) == false)
            {
                // X-Axis and Parameter Label Selection (see work 549814
                HasInteractionItemBeenClicked(clientPoint, doubleClicked);
                return;
            }

            startMouseLocation = clientPoint;
            lastMouseLocation = clientPoint;
            scene.ResetZoomBox();
            ZoomExtents = GraphicsRectangle.Empty;

            bool leftButtonDown =
                mouseButtonState.LeftButton == GraphicsMouseButtonState.Pressed;
            bool rightButtonDown =
                mouseButtonState.RightButton == GraphicsMouseButtonState.Pressed;
            bool middleButtonDown =
                mouseButtonState.MiddleButton == GraphicsMouseButtonState.Pressed;
            bool ShiftKeyDown = mouseButtonState.IsShiftPressed;

            if ((mouseButtonState.IsAltPressed) && leftButtonDown)
            {
                SelectTrace(clientPoint);
                return;
            }

            // Mouse event handling happens in priority A, B, C...
            // Priority A : LeftButton & LeftButton must tie to mouse up/down event
            //              for proper behaviors.
            // startAutoPanningMouse && LeftMouseButton Click -> With Clean timebar -> Set Panning Cursor value at clicked position
            if ((doubleClicked) && leftButtonDown)
            {
                SetMouseInteractionMode(MouseInteraction.AutoPanning);
                StartPanner();
                return;
            }

            // Captured only after the Alt selection and double-click paths, so those paths never
            // hold the capture; it is released on mouse up.
            isMouseCaptured = mouseButtonState.CaptureMouse();

            // Priority B : Combine Left and Right mouse button together for pausing/unpausing panning.
            if (leftButtonDown & rightButtonDown | middleButtonDown)
            {
                if (MouseInteractionMode.Equals(MouseInteraction.Panning))
                {
                    // When real Panning then first stop and set cursor, then pause.
                    SetMouseInteractionMode(MouseInteraction.Default);
                    PausePanner();
                    // The cursor is moved on the task pool after pausing, so the move is not
                    // overridden by the panner.
                    Scheduler.Schedule(
                        dispatcherSchedulerProvider.TaskPool,
                        () => SetCursorPosition(clientPoint));
                }
                else
                {
                    SetMouseInteractionMode(MouseInteraction.Panning);
                }

                return;
            }

            // Priority C : LeftButton Handling (Priority div of which is done by ControlMouseDown)
            if (leftButtonDown)
            {
                // in ParameterDistribution mode, Left Button down means reset/pause panning so that distribution can be
                // done through IGraphicsInteraction
                if (MouseInteractionMode == MouseInteraction.SetParameterDistribution ||
                    MouseInteractionMode == MouseInteraction.SetGradientCursor)
                {
                    return;
                }

                // in Drag Offset mode, Left Button down allows the composite session grab opration to continue,
                // so set the last location here (other operations must override this lastMouseLocation)
                if (MouseInteractionMode == MouseInteraction.DragOffset)
                {
                    lastDragOffsetPosition = clientPoint.X;
                }

                // Clickable items such as axes and sizing handles take priority over moving the
                // cursor.
                if (HasInteractionItemBeenClicked(clientPoint, false))
                {
                    return;
                }

                // Priority C-A: Mouse State=AutoPanning and LeftButton -> Exit AutoPanning & Update cursor position
                // Priority C-B: Mouse State=Panning and LeftButton -> Exit Panning
                // Priority C-C: Mouse State=Hovering and LeftButton -> Mouse State=Default
                // Priority C-D: Mouse State=ZoomEnabled and LeftButton
                // Priority C-E: No Mouse State and Clabns timebar with Left Button, Enters the Mouse Sate ZoomEnabled
                // Priority C-F: CursorDisplayed timebar and Left Button -> Set cursor position
                if (MouseInteractionMode == MouseInteraction.AutoPanning)
                {
                    SetMouseInteractionMode(MouseInteraction.Default);
                    SetCursorPosition(clientPoint);
                    return;
                }

                if (MouseInteractionMode == MouseInteraction.Panning)
                {
                    SetMouseInteractionMode(MouseInteraction.Default);
                    PausePanner();
                    return;
                }

                if (MouseInteractionMode == MouseInteraction.ZoomEnabled)
                {
                    scene.SetMouseZoomBoxStart(clientPoint);
                    scene.RedrawInteractiveGraphics();
                    SetCursorPosition(clientPoint);
                    return;
                }

                if (ShiftKeyDown && MouseInteractionMode == MouseInteraction.Default)
                {
                    SetMouseInteractionMode(MouseInteraction.ZoomEnabled);
                    scene.SetMouseZoomBoxStart(clientPoint);
                    scene.RedrawInteractiveGraphics();
                    SetCursorPosition(clientPoint);
                    return;
                }

                if (IsReferenceCursorActive)
                {
                    ICompositeSessionController compositeSession = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;
                    if (compositeSession == null)
                    {
                        return;
                    }

                    if (MouseInteractionMode == MouseInteraction.DragReferenceCursorStartPointOptionAvailable)
                    {
                        SetMouseInteractionMode(MouseInteraction.DragReferenceCursorStartPoint);
                        return;
                    }

                    if (MouseInteractionMode == MouseInteraction.DragReferenceCursorRangeOptionAvailable)
                    {
                        SetMouseInteractionMode(MouseInteraction.DragReferenceCursorRange);
                        // Keep ticks to make values round
                        long cursorTicks =
                            ConvertTimestampToCurrentXAxisValue(compositeSession, GetTraceAreaPointFromCursorIndex(clientPoint.X));
                        long referenceTicks =
                            ConvertTimestampToCurrentXAxisValue(compositeSession, ReferenceCursorStartPoint);
                        long pointTicks = ConvertTimestampToCurrentXAxisValue(compositeSession, compositeSession.Point);

                        // Offsets are kept in sample intervals, the same unit as pixel columns, so
                        // a drag can move both ends by the mouse X while keeping their spacing;
                        // e.g. cursor at 5000, reference at 3000 and 100 ns per sample gives a
                        // start offset of 20.
                        referenceCursorOffsetStart =
                            (cursorTicks - referenceTicks) / timebaseValidator.DisplayedSampleIntervalNanoValue;
                        referenceCursorOffsetEnd =
                            (pointTicks - cursorTicks) / timebaseValidator.DisplayedSampleIntervalNanoValue;
                        // The range length stays in axis units, nanoseconds or generic axis nano
                        // values, so it can be re-added to a new start point while dragging.
                        referenceCursorLength = pointTicks - referenceTicks;

                        return;
                    }
                    

                    SetCursorPosition(clientPoint);
                    return;
                }

                if (scene.HideCursorWhenDraggingWaveformCursor)
                {
                    SetMouseInteractionMode(MouseInteraction.HideCursorOnWaveformDragging);
                    SetCursorPosition(clientPoint);
                    return;
                }

                // Priority C-F Above
                SetCursorPosition(clientPoint);
            }

            // Priority D: RightButton Handling (Priority div of which is done by ControlMouseDown)
            if (rightButtonDown)
            {
                SetMouseInteractionMode(MouseInteraction.ZoomEnabled);
                scene.SetMouseZoomBoxStart(clientPoint);
                scene.RedrawInteractiveGraphics();
            }
        }

        /// <summary>
        ///     Called when [mouse enter].
        /// </summary>
        /// <param name="mouseState">State of the mouse.</param>
        void IGraphicsInteraction.OnMouseEnter(IGraphicsMouseEventState mouseState)
        {
            IsMouseOver = true;
        }

        /// <summary>
        ///     Called when [mouse leave].
        /// </summary>
        /// <param name="mouseState">State of the mouse.</param>
        void IGraphicsInteraction.OnMouseLeave(IGraphicsMouseEventState mouseState)
        {
            timerMouseMoveHover.Stop();
            eventMarkerToolTipManager.IsVisible = false;

            IsMouseOver = false;
        }

        /// <summary>
        ///     Called when [mouse move].
        /// </summary>
        /// <param name="mouseState">State of the mouse.</param>
        void IGraphicsInteraction.OnMouseMove(IGraphicsMouseEventState mouseState)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            // Get the Logical Point for the framerate
            // ! NOTE THIS POINT MUST BE LOGICALIZED !
            // There is no conversion that is creating a new point.
            Point pointFromScreen = mouseState.Position;

            // setup and reset the mouse hover timer; if after a timer tick the mouse hasn't moved and it is over an
            // event marker then the tooltip on the eventmarker will be shown.
            GraphicsPoint pointFromScreenNotClamped = properties.ClientDetails.ToPixelPoint(pointFromScreen);
            // A second copy is clamped to the display area, while the unclamped one is used for
            // the trace area test.
            GraphicsPoint pointFromScreenClamped = properties.ClientDetails.ToPixelPoint(pointFromScreen);
            pointFromScreenClamped = properties.Border.DisplayArea.Clamp(pointFromScreenClamped);
            // Events with no change in the clamped position are dropped, which also keeps the
            // hover timer from restarting.
            if (pointFromScreenClamped == lastMouseLocation)
            {
                return;
            }

            // ignore moves outside the trace area, unless we are on the resize bar
            if (properties.Border.TraceArea.HorizontalSide.Contains(
                pointFromScreenNotClamped.X) == false &&
                MouseInteractionMode != MouseInteraction.SetParameterDistribution)
            {
                return;
            }

            // after movement clamp normalization, the rest of the code must use 'pointFromScreenClamped' for valid calculation
            cursorMarkerPositionY = pointFromScreenClamped.Y;
            // Restarting the timer means the hover tick fires only after the mouse has been still
            // for the full interval.
            timerMouseMoveHover.Stop();
            timerMouseMoveHover.Start();

            bool leftButtonDown =
                mouseState.LeftButton == GraphicsMouseButtonState.Pressed;
            bool rightButtonDown =
                mouseState.RightButton == GraphicsMouseButtonState.Pressed;

            // Ignore moves while selecting a trace (ALT + left button)
            if ((Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt)) & leftButtonDown)
            {
                return;
            }

            //https://msdn.microsoft.com/en-us/library/windows/desktop/ee471422.aspx
            //  Behavior                                                 Mouse Button
            //  Select an interval, and then extend it.                  Left
            //  Select or deselect noncontiguous intervals.              Ctrl+Left
            //  Select a single interval and scroll.                     2xLeft
            //  Zoom in or out on an interval.                           Right

            if (MouseInteractionMode == MouseInteraction.SetParameterDistribution)
            {
                if (leftButtonDown)
                {
                    int mouseYPosition = properties.Border.TraceArea.VerticalSide.Clamp(pointFromScreenClamped.Y);
                    UpdateParameterDistribution(mouseYPosition);
                    return;
                }

                SetMouseInteractionMode(MouseInteraction.Default);
                return;
            }

            if (MouseInteractionMode == MouseInteraction.SetGradientCursor)
            {
                if (leftButtonDown)
                {
                    UpdateGradientCursor(pointFromScreenClamped);
                    return;
                }

                SetMouseInteractionMode(MouseInteraction.Default);
                return;
            }

            if (MouseInteractionMode == MouseInteraction.ZoomEnabled && (leftButtonDown || rightButtonDown))
            {
                //start making a zoom box
                if (Math.Abs(pointFromScreenClamped.X - startMouseLocation.X) >
                    SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(pointFromScreenClamped.Y - startMouseLocation.Y) >
                    SystemParameters.MinimumVerticalDragDistance)
                {
                    SetMouseInteractionMode(MouseInteraction.Zooming);
                }
            }

            if (MouseInteractionMode == MouseInteraction.Zooming)
            {
                scene.SetMouseZoomBoxCurrent(pointFromScreenClamped);
                return;
            }

            if (MouseInteractionMode == MouseInteraction.Panning)
            {
                StartPannerWithRate(pointFromScreenClamped.X, lastMouseLocation.X);
                return;
            }

            if (MouseInteractionMode == MouseInteraction.DragOffset && leftButtonDown)
            {
                // Offset drags are throttled; the throttled call takes the X as an object and
                // casts it back to int.
                updateSessionOffsetThrottle.Post(pointFromScreenClamped.X);
                return;
            }

            if (MouseInteractionMode == MouseInteraction.DragReferenceCursorStartPoint)
            {
                if (IsPointInTraceArea(pointFromScreenClamped.X))
                {
                    UpdateReferenceCursorLimits(GetTraceAreaPointFromCursorIndex(pointFromScreenClamped.X));
                }
                return;
            }

            ICompositeSessionController compositeSession = updateContext.CompositeSessionContainerController?.PrimaryCompositeSession;
            if (MouseInteractionMode == MouseInteraction.DragReferenceCursorRange && compositeSession != null)
            {
                // Both ends move with the mouse by their stored pixel offsets; the drag is refused
                // if either end would leave the trace area, so the range never gets clipped.
                int newLeftPointX = pointFromScreenClamped.X - (int)referenceCursorOffsetStart;
                int newRightPointX = pointFromScreenClamped.X + (int)referenceCursorOffsetEnd;
                if (!IsPointInTraceArea(newLeftPointX) || !IsPointInTraceArea(newRightPointX))
                {
                    return;
                }
                // Keep ticks to make values round
                long newTraceAreaPoint = GetTraceAreaPointFromCursorIndex(newLeftPointX);
                // In generic axis mode equal axis distances do not map to equal time, so the end
                // is found from the distance in seconds rather than added as nanoseconds.
                long newPointRangeEnd = updateContext.InGenericXAxisMode
                    ? genericXAxisAssistant.GetTimeFromRelativeDistance(compositeSession, referenceCursorLength / 1E9,
                        newTraceAreaPoint)
                    : newTraceAreaPoint + referenceCursorLength;
                UpdateReferenceCursorLimits(newTraceAreaPoint, newPointRangeEnd);
                return;
            }

            if (IsReferenceCursorActive && MouseInteractionMode != MouseInteraction.DragOffset && compositeSession != null)
            {
                // Keep ticks to make values round
                long cursorTicks =
                    ConvertTimestampToCurrentXAxisValue(compositeSession, GetTraceAreaPointFromCursorIndex(pointFromScreenClamped.X));
                long referenceTicks =
                    ConvertTimestampToCurrentXAxisValue(compositeSession, ReferenceCursorStartPoint);

                long pointTicks = ConvertTimestampToCurrentXAxisValue(compositeSession, compositeSession.Point);
                // The start point grab zone is tested first, so near the reference line a start
                // point drag wins over a range drag.
                if (ReferenceCursorStartPointHitTest(referenceTicks, cursorTicks))
                {
                    SetMouseInteractionMode(MouseInteraction.DragReferenceCursorStartPointOptionAvailable);
                }
                else if (mouseState.IsControlPressed && ReferenceCursorRangeHitTest(referenceTicks, pointTicks, cursorTicks))
                {
                    SetMouseInteractionMode(MouseInteraction.DragReferenceCursorRangeOptionAvailable);
                }
                else if (MouseInteractionMode == MouseInteraction.DragReferenceCursorStartPointOptionAvailable
                    ||MouseInteractionMode == MouseInteraction.DragReferenceCursorRangeOptionAvailable)
                {
                    SetMouseInteractionMode(MouseInteraction.Default);
                }
            }

            if (leftButtonDown)
            {
                // With no horizontal move the cursor point stays the same, so only the overlay is
                // redrawn.
                if (pointFromScreenClamped.X == lastMouseLocation.X)
                {
                    // Only interactive graphics need updated since no movement has happened on the X axis
                    scene.RedrawInteractiveGraphics();
                }
                else
                {
                    if (scene.HideCursorWhenDraggingWaveformCursor
                        && MouseInteractionMode == MouseInteraction.Default)
                    {
                        SetMouseInteractionMode(MouseInteraction.HideCursorOnWaveformDragging);
                    }
                    SetCursorPosition(pointFromScreenClamped);
                }
                
                if (IsReferenceCursorActive)
                {
                    UpdateReferenceCursorCurrentPoint();
                }
            }

            // Updated only on moves that got this far; early returns keep the old location, so
            // panning rates are measured from it.
            lastMouseLocation = pointFromScreenClamped;
        }

        /// <summary>
        ///     Called when [mouse up].
        /// </summary>
        /// <param name="mouseButtonState">State of the mouse button.</param>
        void IGraphicsInteraction.OnMouseUp(IGraphicsMouseButtonEventState mouseButtonState)
        {
            // If the mousebutton's up then we're no longer interested in keeping
            // ourselves captured.
            if(MouseInteractionMode == MouseInteraction.Zooming)
            {
                // The box is kept for ZoomIntoZoomBox; the button that ended it decides between
                // left and right zoom.
                ZoomExtents = scene.ZoomExtents;
                if (mouseButtonState.ChangedButton ==
                    GraphicsMouseButton.Left)
                {
                    SetMouseInteractionMode(MouseInteraction.LeftZoomed);
                }
                if (mouseButtonState.ChangedButton ==
                    GraphicsMouseButton.Right)
                {
                    SetMouseInteractionMode(
                        MouseInteraction.RightZoomed);
                }
            }

            // The mode is noted before the reset so a right release that finished a zoom box does
            // not also open the context menu.
            var currentMouseInteractionMode = MouseInteractionMode;
            if (MouseInteractionMode == MouseInteraction.LeftZoomed ||
                MouseInteractionMode == MouseInteraction.RightZoomed ||
                MouseInteractionMode == MouseInteraction.ZoomEnabled ||
                MouseInteractionMode == MouseInteraction.SetParameterDistribution ||
                MouseInteractionMode == MouseInteraction.DragReferenceCursorStartPoint ||
                MouseInteractionMode == MouseInteraction.DragReferenceCursorRange)
            {
                // Reset mouse mode to default
                SetMouseInteractionMode(MouseInteraction.Default); // Notification that we are down dragging
            }

            if (mouseButtonState.ChangedButton == GraphicsMouseButton.Right &&
                currentMouseInteractionMode != MouseInteraction.RightZoomed &&
                MouseInteractionMode == MouseInteraction.Default)
            {
                ContextMenuRequested?.Invoke(this, true);
            }

            if (mouseButtonState.ChangedButton == GraphicsMouseButton.Right &&
                 MouseInteractionMode == MouseInteraction.DragOffset)
            {
                signalBus.Send(new DragSessionOffsetEnd(draggedCompositeSession.CompositeSessionContainerInstanceIdentifier));
            }

            if (isMouseCaptured)
            {
                mouseButtonState.ReleaseMouseCapture();
                isMouseCaptured = false;
            }
        }

        /// <summary>
        ///     Called when [mouse wheel].
        /// </summary>
        /// <param name="mouseWheelState">State of the mouse wheel.</param>
        void IGraphicsInteraction.OnMouseWheel(IGraphicsMouseWheelEventState mouseWheelState)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            // Get the Logical Point for the framerate
            // ! NOTE THIS POINT MUST BE LOGICALIZED !
            // There is no conversion that is creating a new point. 
            Point pointFromScreen = mouseWheelState.Position;
            GraphicsPoint pointFromScreenLogicalized = properties.ClientDetails.ToPixelPoint(pointFromScreen);

            // Do nothing unless we are in the trace area
            if (!properties.Border.TraceArea.Contains(pointFromScreenLogicalized))
            {
                return;
            }

            //so that we don't get all of the mouse wheel events queued up at the end
            if (mouseThrottleWheelTimer.IsEnabled)
            {
                return;
            }
            mouseThrottleWheelTimer.Start();

            // The timer still starts while panning, so the throttle also applies then.
            if (MouseInteractionMode == MouseInteraction.Panning)
            {
                return;
            }

            if (mouseWheelState.Delta > 0)
            {
                ZoomIn(true);
            }
            else if (mouseWheelState.Delta < 0)
            {
                ZoomOut(true);
            }

        }

        /// <summary>
        ///     Cancels the zoom mode.
        /// </summary>
        public void CancelZoomMode()
        {
            if (MouseInteractionMode != MouseInteraction.Zooming
                && MouseInteractionMode != MouseInteraction.ZoomEnabled)
            {
                return;
            }
            SetMouseInteractionMode(MouseInteraction.Default);
        }

        public void ClearPendingUpdates()
        {
            signalQueueService.Enqueue<ClearWaveformSceneControllerQueue>();
        }

        /// <summary>
        ///     Converts <paramref name="rectangle"/> into a left/right pair
        /// </summary>
        /// <param name="rectangle">Rectangle to convert</param>
        /// <param name="left">Left edge of the rectangle</param>
        /// <param name="right">Right edge of the rectangle</param>
        public void GetHorizontalZoomRatios(GraphicsRectangle rectangle, out int left, out int right)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                // With no frame the raw rectangle edges are returned unchanged.
                left = rectangle.Left;
                right = rectangle.Right;
                return;
            }

            // Edges are made relative to the trace area's left so they can be used as sample
            // indices.
            left = rectangle.Left - properties.Border.TraceArea.Left;
            right = rectangle.Right - properties.Border.TraceArea.Left;
        }

        /// <summary>
        ///     Converts <paramref name="offset" />,<paramref name="size" /> into a zoomOffset/zoomSize
        /// </summary>
        /// <param name="offset">Top of the Zoom Box</param>
        /// <param name="size">Height of the Zoom Box</param>
        /// <param name="zoomOffset">The Zoom Box offset relative to the trace area</param>
        /// <param name="zoomSize">The Zoom Box height relative to the trace area</param>
        public void GetZoomRatios(int offset, int size, out double zoomOffset, out double zoomSize)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                zoomOffset = 0;
                zoomSize = 1;
                return;
            }

            // Offset and size become fractions of trace area height; e.g. top 100, height 400, box
            // at 200 with size 100 gives 0.25 and 0.25.
            zoomOffset = (double)(offset - properties.Border.TraceArea.Top) / properties.Border.TraceArea.Height;
            zoomSize = (double)size / properties.Border.TraceArea.Height;
        }

        public void ResetZoom()
        {
            ZoomOffset = 0;
            ZoomSize = 1;
        }

        /// <summary>
        ///     Sends the point data to display.
        /// </summary>
        public void SendPointDataToDisplayControl(ICompositeSessionContainerController compositeSessionContainerController, bool inGenericXAxisMode)
        {
            ICompositeSessionController compositeSession = compositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSession == null)
            {
                return;
            }

            // The user should not see 01/01/0001 for cursor timestamp.
            if (compositeSession.EndTime <= compositeSession.StartTime ||
                compositeSession.Point < compositeSession.StartTime ||
                compositeSession.Point > compositeSession.EndTime)
            {
                return;
            }

            PanningState pannerState = compositeSessionContainerController.PannerState();
            bool pannerPaused = pannerState == PanningState.Paused;
            bool timebaseIsAutoPanning = pannerState == PanningState.AutoPanning;

            bool isSessionExecuting = compositeSession.State == SessionState.Executing;

            long cursorLocationForLive = compositeSession.Point;
            bool showDayNumber = false;
            int pointDayNumber = 0;
            // The conversion to DateTime is attempted only inside the representable range, so
            // timestamps out of range cannot throw there.
            if (compositeSession.StartTime > dateTimeMinimumTicks &&
                compositeSession.EndTime < dateTimeMaximumTicks)
            {
                // Figure out if the present session spans multiple days (spanning calendar days--different from spanning 24 hours).
                DateTime sessionStartDateTime = compositeSession.StartTime.ToDateTime(compositeSession.SessionEpochDate);
                DateTime sessionEndDateTime = compositeSession.EndTime.ToDateTime(compositeSession.SessionEpochDate);
                showDayNumber = sessionStartDateTime.Date < sessionEndDateTime.Date;

                if (showDayNumber)
                {
                    // Calendar dates are subtracted, so the value holds across month and year
                    // boundaries.
                    pointDayNumber = (cursorLocationForLive.ToDateTime(compositeSession.SessionEpochDate).Date -
                                        sessionStartDateTime.Date).Days;
                }
            }

            long endTimebase = compositeSession.Timebase.End;
            long startTimebase = compositeSession.Timebase.Start;

            if (updateContext.DrawLeftToRight)
            {
                // Zero is used as "not yet set", so a lap window is started from the lap start or
                // the timebase start the first time.
                if (updateContext.CurrentLeftToRightTimebaseStart == 0)
                {
                    updateContext.CurrentLeftToRightTimebaseStart =
                        updateContext.CurrentLapStartTime ?? compositeSession.Timebase.Start;
                }

                if (updateContext.CurrentLeftToRightTimebaseEnd == 0)
                {
                    updateContext.CurrentLeftToRightTimebaseEnd = updateContext.CurrentLeftToRightTimebaseStart +
                                                                  updateContext.LapDuration;
                }

                // When data runs past the current lap window, a new window of one lap length
                // begins at the newest data.
                if (compositeSession.Timebase.End > updateContext.CurrentLeftToRightTimebaseEnd)
                {
                    updateContext.CurrentLeftToRightTimebaseStart = compositeSession.Timebase.End;
                    updateContext.CurrentLeftToRightTimebaseEnd = updateContext.CurrentLeftToRightTimebaseStart +
                                                                  updateContext.LapDuration;
                }

                startTimebase = updateContext.CurrentLeftToRightTimebaseStart;
                endTimebase = updateContext.CurrentLeftToRightTimebaseEnd;
            }

            long timebaseRange = endTimebase - startTimebase;
            double genericXAxisValue = double.NaN;
            double timebaseCursorPercent;
            if (inGenericXAxisMode)
            {
                genericXAxisValue = genericXAxisAssistant.GetAxisValueIntoLapAtTimestamp(cursorLocationForLive);
                timebaseCursorPercent =
                    (double)(genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSession,
                        cursorLocationForLive) - timebaseValidator.DisplayedStartNanoValue) /
                    timebaseValidator.DisplayedRangeNanoValue;
            }
            else
            {
                // Fraction of the displayed range at the cursor, cast to double so integer
                // nanoseconds do not truncate; e.g. start 1000, end 3000, cursor 1500 gives 0.25.
                // A zero range yields infinity or NaN rather than an exception.
                timebaseCursorPercent = (cursorLocationForLive - startTimebase) / (double)timebaseRange ;
            }

            lastSessionPointData.Update(cursorLocationForLive,
                    isSessionExecuting,
                    pannerPaused,
                    timebaseIsAutoPanning,
                    timebaseCursorPercent,
                    genericXAxisValue,
                    ReferenceCursorStartPoint,
                    showDayNumber,
                    pointDayNumber);

            scene.UpdatePointData(lastSessionPointData);
            updateContext.Updates |= UpdateMode.CursorValue;

        }

        public void SetDisplayIdentity(string displayIdentity)
        {
            this.displayIdentity = displayIdentity;
        }

        public void SetFromViewModel(
            Guid instanceIdentifier,
            ISessionValidator sessionValidator,
            IWaveformScene scene, IGenericXAxisAssistant genericXAxisAssistant,
            IGenericXAxisAssistant distanceXAxisAssistant, IDisplayCache displayCache,
            TimebasePanAndZoomAssistant timebaseHelper,
            ITimebaseValidator timebaseValidator, IParameterSetProvider parameterSetProvider,
            IEventMarkerTooltipManager eventMarkerTooltipManager)
        {
            this.instanceIdentifier = instanceIdentifier;
            this.sessionValidator = sessionValidator;

            this.scene = scene;
            this.genericXAxisAssistant = genericXAxisAssistant;
            this.distanceXAxisAssistant = distanceXAxisAssistant;
            this.displayCache = displayCache;
            this.timebaseHelper = timebaseHelper;
            this.timebaseValidator = timebaseValidator;
            this.parameterSetProvider = parameterSetProvider;
            this.eventMarkerToolTipManager = eventMarkerTooltipManager;
        }

        /// <summary>
        ///     Sets the reference cursor is active.
        /// </summary>
        /// <param name="isActive">if set to <c>true</c> [new state].</param>
        public void SetReferenceCursorIsActive(
            bool isActive)
        {
            IsReferenceCursorActive = isActive;
            scene.RedrawInteractiveGraphics();
        }

        /// <summary>
        /// Sets the reference cursor start point.
        /// </summary>
        /// <remarks>We only store one point of data for a reference cursor. We use the 
        /// level of the primary composite session controller to do all reference
        /// cursor work.</remarks>
        public void SetReferenceCursorStartPoint(long value)
        {
            ReferenceCursorStartPoint = value;
        }

        public void SetZoomMode()
        {
            SetMouseInteractionMode(MouseInteraction.ZoomEnabled);
        }

        public void StartCompositeSessionOffsetDrag(ICompositeSessionController compositeSession)
        {
            SetMouseInteractionMode(MouseInteraction.DragOffset);
            draggedCompositeSession = compositeSession;
            scene.IsInDragOffsetMode = true;
        }

        public void StopCompositeSessionOffsetDrag()
        {
            // The mode change must come before clearing the session, since leaving DragOffset
            // reads it to send the drag end signal.
            SetMouseInteractionMode(MouseInteraction.Default);
            draggedCompositeSession = null;
            scene.IsInDragOffsetMode = false;
        }

        public void UndoZoom(bool undoAll)
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            ZoomItem zoomItem = timebaseHelper.UndoZoom(compositeSessionContainerController, undoAll);
            if (zoomItem == null)
            {
                return;
            }
            var previousZoomOffset = zoomItem.ZoomOffset;
            var previousZoomSize = zoomItem.ZoomSize;
            ZoomOffset = previousZoomOffset;
            ZoomSize = previousZoomSize;
        }

        public void Update(
            TimeSpan elapsedTime,
            ICompositeSessionContainerController compositeSessionContainerController,
            bool inGenericXAxisMode,
            IXAxisMappingInstance xAxisMappingInstance,
            CursorMode cursorMode,
            bool allowHistoricReplay,
            IFrameProperties lastRenderedFrameProperties,
            bool nextFrameInProgress,
            bool drawLeftToRight,
            long lapDuration,
            long? currentLapStartTime,
            bool lapReset,
            out UpdateMode updates)
        {
            updateContext.CompositeSessionContainerController = compositeSessionContainerController;
            updateContext.InGenericXAxisMode = inGenericXAxisMode;
            updateContext.XAxisMappingInstance = xAxisMappingInstance;
            updateContext.CursorMode = cursorMode;
            updateContext.AllowHistoricReplay = allowHistoricReplay;
            updateContext.LastRenderedFrameProperties = lastRenderedFrameProperties;
            updateContext.NextFrameInProgress = nextFrameInProgress;
            updateContext.DrawLeftToRight = drawLeftToRight;
            updateContext.CurrentLapStartTime = currentLapStartTime;
            updateContext.LapDuration = lapDuration;

            // A lap reset clears the left-to-right window so the next point update starts it
            // again.
            if (lapReset)
            {
                updateContext.CurrentLeftToRightTimebaseStart = 0;
                updateContext.CurrentLeftToRightTimebaseEnd = 0;
            }

            // Queued signals are run with this frame's context; the collected update flags are
            // handed out and then cleared so each flag is reported once.
            signalQueueService.Update(updateContext, elapsedTime);
            updates = updateContext.Updates;
            updateContext.Updates = UpdateMode.None;
        }

        public void UpdateCursorValue(
            DateNotation dateNotation,
            DateTime? sessionEpochDate)
        {
            SessionPointData pointData = lastSessionPointData;
            if (pointData == null)
            {
                return;
            }

            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null || !properties.IsDisplayAreaValid)
            {
                return;
            }

            int left = properties.Border.TraceArea.Left;
            int right = properties.Border.TraceArea.Right;
            int width = properties.Border.TraceArea.Width;


            string cursorTimeText;

            if (pointData.SessionSpansMultipleDays)
            {
                string dateText = string.Empty;
                if (dateNotation == DateNotation.DayNumber)
                {
                    // Relative notation shows a day counter rather than a calendar date.
                    dateText = cursorDayNumberText + (pointData.PointDayNumber.ToString() + " ");
                }
                else if (sessionEpochDate.HasValue)
                {
                    dateText = ((double)pointData.CursorPoint).ToDateTimeString(sessionEpochDate.Value) + " ";
                }

                cursorTimeText = dateText + pointData.CursorPoint.ToTimeString(sessionEpochDate, scene.CursorPrecision);
            }
            else
            {
                cursorTimeText = pointData.CursorPoint.ToTimeString(sessionEpochDate, scene.CursorPrecision);
            }

            // overwrite the label text for the cursor to set to the linked controls category axis
            if (updateContext.InGenericXAxisMode)
            {
                cursorTimeText += " / " + pointData.GenericXAxisValue.ToString("N1") +
                                  genericXAxisAssistant.MappingInstance?.DisplayUnits;
            }

            int timebarCursorPosition;
            if (pointData.TimebaseIsPanning || pointData.TimebaseIsAutoPanning || updateContext.InGenericXAxisMode)
            {
                // The +1 keeps the marker off the left border and the check below keeps it left of
                // the right border; e.g. left 10, width 200, 0.5 gives 111.
                timebarCursorPosition = left +
                                        (int)(pointData.TimebaseCursorPercent * width) + 1;
                if (timebarCursorPosition >= right)
                {
                    // hit the right edge
                    timebarCursorPosition = right - 1;
                }

                if (IsReferenceCursorActive)
                {
                    if (updateContext.InGenericXAxisMode)
                    {
                        SetReferenceCursorStartGenericAxis(pointData);
                    }
                    else
                    {
                        SetReferenceCursorStart(pointData);
                    }
                }
            }
            else
            {
                // Outside panning and generic axis mode the position comes from the scene's
                // current min and max, so it follows manual zoom instead of the session timebase.
                double cursorPercentOfTraceArea =
                    (pointData.CursorPoint - scene.MinValue) /
                    (double)(scene.MaxValue - scene.MinValue);
                timebarCursorPosition = left + (int)(cursorPercentOfTraceArea * width);
                if (IsReferenceCursorActive)
                {
                    SetReferenceCursorStart(pointData);
                }
            }

            scene.SetCursorText(cursorTimeText);
            scene.SetCursorPosition(timebarCursorPosition, cursorMarkerPositionY);
        }

        public void ZoomIn(bool isMouseZoom)
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            timebaseHelper.ZoomIn(compositeSessionContainerController, isMouseZoom);
        }

        /// <summary>
        ///     Actually does a "left" zoom into the zoom box.
        /// </summary>
        public void ZoomIntoZoomBox()
        {
            // Extents are copied first because ZoomExtents is cleared below and the Y and height
            // are still needed for the vertical ratios.
            GraphicsRectangle extents = ZoomExtents;

            int zoomBoxLeft;
            int zoomBoxRight;
            GetHorizontalZoomRatios(ZoomExtents, out zoomBoxLeft, out zoomBoxRight);

            // Cleared before any early return so a stale box is never zoomed into twice.
            ZoomExtents = GraphicsRectangle.Empty;

            //update the range and cache to the new boxed timebase
            IDisplayedAxisAndParameterData boxedTimebaseData = scene.BoxedTimebaseData;

            // Box edges in pixels relative to the trace area are turned into axis nanoseconds;
            // e.g. start 1000, interval 10 ns per pixel and left edge 50 give 1500.
            long boxedRangeLeft = boxedTimebaseData.XAxisStartNanoValue + boxedTimebaseData.XAxisNanoInterval * zoomBoxLeft;
            long boxedRangeRight = boxedTimebaseData.XAxisStartNanoValue +
                                            boxedTimebaseData.XAxisNanoInterval * zoomBoxRight;
            long zoomedStart = boxedTimebaseData.XAxisStartNanoValue;
            long zoomedEnd = boxedTimebaseData.XAxisEndNanoValue;

            ICompositeSessionController compositeSession = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;
            if (compositeSession == null)
            {
                return;
            }

            if (updateContext.InGenericXAxisMode)
            {
                boxedRangeLeft = genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(
                    compositeSession, boxedRangeLeft / 1E9);
                boxedRangeRight = genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(
                    compositeSession, boxedRangeRight / 1E9);
                zoomedStart = genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(
                    compositeSession, boxedTimebaseData.XAxisStartNanoValue / 1E9);
                zoomedEnd = genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(
                    compositeSession, boxedTimebaseData.XAxisEndNanoValue / 1E9);
            }

            var newTimebase = new DataRange(zoomedStart, zoomedEnd);
            var newBoxedTimebase = new DataRange(boxedRangeLeft, boxedRangeRight);

            // A box starting at Y 0 zooms only horizontally and keeps the current vertical zoom;
            // otherwise the vertical ratios from the box are applied on top.
            if (extents.Y == 0)
            {
                timebaseHelper.ZoomIn(updateContext.CompositeSessionContainerController, newTimebase,
                    ZoomOffset, ZoomSize, newBoxedTimebase, instanceIdentifier);
            }
            else
            {
                timebaseHelper.ZoomIn(updateContext.CompositeSessionContainerController, newTimebase,
                    ZoomOffset, ZoomSize, newBoxedTimebase, instanceIdentifier);

                double newZoomOffset;
                double newZoomSize;
                GetZoomRatios(extents.Y, extents.Height, out newZoomOffset, out newZoomSize);
                // Box ratios are relative to the current vertical zoom, so they are scaled into
                // absolute terms: offset 0.2, size 0.5 and box offset 0.4, size 0.5 give offset
                // 0.4 and size 0.25. The offset must be updated before the size, because it uses
                // the old size.
                ZoomOffset += newZoomOffset * ZoomSize;
                ZoomSize *= newZoomSize;
            }
        }

        public void ZoomOut(bool isMouseZoom)
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            timebaseHelper.ZoomOut(compositeSessionContainerController, alwaysContinueToZoomOutWhileSingleSessionIsLive: true);
        }

        public void SetCursorPositionFromScene(int cursorIndex)
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            var panState = compositeSessionContainerController.PannerState();
            if (panState == PanningState.AutoPanning || panState == PanningState.Paused)
            {
                // Stop live Sessions from flipping to ReviewControl and having debug code refresh
                compositeSessionContainerController.PausePanner();
                ICompositeSessionController session = compositeSessionContainerController.PrimaryCompositeSession;
                if (session != null && session.State == SessionState.Executing)
                {
                    // The live window width is taken once, at the first manual cursor set, and
                    // reused so the visible span stays fixed while paused.
                    if (timebaseHelper.LivePrivateTimebaseInterval <= 0)
                    {
                        timebaseHelper.LivePrivateTimebaseInterval = session.Timebase.End - session.Timebase.Start;
                    }

                    DataRange range = new DataRange(
                        session.Timebase.End - timebaseHelper.LivePrivateTimebaseInterval,
                        session.Timebase.End);

                    session.SetTimebase(range.Start, range.End, true);
                }
            }

            var newPoint = GetNewPointFromCursorIndex(cursorIndex);

            // setting the cursor at 0 will put the SE axis back to transparent and bad
            if (newPoint <= 0)
            {
                return;
            }

            // Points are set on the task pool, off the UI thread; every primary or whole-session
            // compare session is moved, each shifted by its own offset from the primary.
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool,
                () =>
                {
                    foreach (ICompositeSessionController compositeSession in compositeSessionContainerController.CompositeSessions)
                    {
                        if (compositeSession.IsPrimary || compositeSession.CompositeSessionModel.SessionCompareMode.IsWholeSessionMode())
                        {
                            long manualOffset = compositeSession.ToTimeOffset(updateContext.InGenericXAxisMode ? updateContext.XAxisMappingInstance : null);
                            compositeSession.SetPoint(newPoint + compositeSession.OffsetFromPrimary(manualOffset), false);
                        }
                    }
                });
        }

        public void SetCursorTimestampFromScene(long cursorTimestamp)
        {
            if (cursorTimestamp <= 0)
            {
                return;
            }

            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            var panState = compositeSessionContainerController.PannerState();
            if (panState == PanningState.AutoPanning || panState == PanningState.Paused)
            {
                // Stop live Sessions from flipping to ReviewControl and having debug code refresh
                compositeSessionContainerController.PausePanner();
            }

            ICompositeSessionController primarySession = compositeSessionContainerController.PrimaryCompositeSession;
            if (primarySession == null)
            {
                return;
            }

            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () => primarySession.SetPoint(cursorTimestamp, false));
        }

        /// <summary>
        ///     Called when [dispose managed resources].
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();
            mouseThrottleWheelTimer.Tick -= HandleMouseThrottleWheelTimerTick;
            timerMouseMoveHover.Tick -= HandleMouseMoveHoverTimerTick;
            updateSessionOffsetThrottle.Dispose();
        }

        private long ConvertTimestampToCurrentXAxisValue(ICompositeSessionController compositeSessionController, long timestamp)
        {
            if (!updateContext.InGenericXAxisMode)
            {
                return timestamp;
            }
            return genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController, timestamp);
        }

        private void EnsureReferenceCursorMouseInteractionModesNotActive()
        {
            if (MouseInteractionMode == MouseInteraction.DragReferenceCursorStartPoint
                   || MouseInteractionMode == MouseInteraction.DragReferenceCursorStartPointOptionAvailable
                   || MouseInteractionMode == MouseInteraction.DragReferenceCursorRange
                   || MouseInteractionMode == MouseInteraction.DragReferenceCursorRangeOptionAvailable)
            {
                SetMouseInteractionMode(MouseInteraction.Default);
            }
        }

        /// <summary>
        ///     Executes the Command to Update the Offset
        /// </summary>
        /// <param name="obj">X position of the mouse within the control as an int</param>
        private void ExecuteUpdateSessionOffset(object obj)
        {
            UpdateSessionOffset((int)obj);
        }

        private Rect GetEventMarkerRect(int x, int y, int width, int height)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return Rect.Empty;
            }

            return new Rect(properties.ClientDetails.ToWpfPoint(x, y), new Size(width, height));
        }

        /// <summary>
        /// The index is counted from the trace area's left edge; e.g. start 1000, 10 ns per sample
        /// and index 5 give 1050 before any generic axis mapping.
        /// </summary>
        private long GetNewPointFromCursorIndex(int cursorIndex)
        {
            // Perform this calculation in nanoseconds since the displayedSampleInterval doesn't account for discontinuities.
            long pointTicks = timebaseValidator.DisplayedStartNanoValue +
                              timebaseValidator.DisplayedSampleIntervalNanoValue * cursorIndex;

            ICompositeSessionController compositeSession = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;

            if (updateContext.InGenericXAxisMode && (compositeSession != null))
            {
                // Data from Waveform is in nanoseconds, genericXAxisAssistant needs it in seconds.
                double xAxisValueToConvert = pointTicks / 1E9;

                // Using the data just retrieved, find the corresponding timestamp by iterating.
                return genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(compositeSession, xAxisValueToConvert);
            }

            return pointTicks;
        }

        private IList<EventTooltipData> GetToolTipData(ICompositeSessionContainerController compositeSessionContainerController, bool inGenericXAxisMode,
            long markerAxisNanoValue)
        {
            // When making changes be sure to account for Resume markers, and resume sessions.
            return
                displayCache.GetEventsForEventMarkerBlob(compositeSessionContainerController, inGenericXAxisMode, markerAxisNanoValue);
        }

        private long GetTraceAreaPointFromCursorIndex(int cursorIndex)
        {
            // Converts a control X into a trace-relative index first; this assumes a rendered
            // frame exists.
            return GetNewPointFromCursorIndex(cursorIndex - updateContext.LastRenderedFrameProperties.Border.TraceArea.Left);
        }

        private void HandleMouseMoveHoverTimerTick(object sender, EventArgs e)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            timerMouseMoveHover.Stop();

            // Items are copied into a reused array; only the first copiedItemCount entries are
            // current.
            int copiedItemCount = properties.InteractionItemPool.GetCopyOfItems(ref interactionItemsForMouseInteraction);
            for (int i = 0; i < copiedItemCount; i++)
            {
                InteractionItem interactionItem = interactionItemsForMouseInteraction[i];
                if ((interactionItem != null) && interactionItem.IsHoverable)
                {
                    if (interactionItem.ItemRectangle.Contains(lastMouseLocation))
                    {
                        if (interactionItem.ItemType == InteractionItemType.ItemType.EventMarker)
                        {
                            ShowEventMarkerTooltipAndSetTimebase(interactionItem, false);
                        }

                        // Sizing and gradient handles switch mode on hover only when no mouse
                        // capture is held, so an ongoing drag is not taken over.
                        if (interactionItem.ItemType == InteractionItemType.ItemType.ParameterSizingHandle
                            && isMouseCaptured == false)
                        {
                            currentResizeHandle = (SizingHandleType)interactionItem.ItemData;
                            SetMouseInteractionMode(MouseInteraction.SetParameterDistribution);
                        }

                        if (interactionItem.ItemType == InteractionItemType.ItemType.GradientCursorHandle
                            && isMouseCaptured == false)
                        {
                            currentGradientCursorHandle = (GradientCursorType)interactionItem.ItemData;
                            SetMouseInteractionMode(MouseInteraction.SetGradientCursor);
                        }
                        // Only the first hovered item is handled; the tooltip stays as it is.
                        return;
                    }
                }
            }

            eventMarkerToolTipManager.IsVisible = false;
        }

        /// <summary>
        /// Called when [tick] and [timerMouseThrottleWheelOperation].
        /// </summary>
        /// <param name="sender">
        ///     The sender.
        /// </param>
        /// <param name="e">
        ///     The <see cref="EventArgs" /> instance containing the event data.
        /// </param>
        private void HandleMouseThrottleWheelTimerTick(object sender, EventArgs e)
        {
            mouseThrottleWheelTimer.Stop();
        }

        /// <summary>
        ///     Handles the <see cref="IParameterInteractionManager.Clicked"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ParameterSelectionChangedEventArgs"/> instance containing the event data.</param>
        private void HandleParameterSelectionRequested(object sender, ParameterSelectionChangedEventArgs e)
        {
            switch (e.MouseState)
            {
                case MouseState.LeftClick:
                    parameterSetProvider.DeselectSelectedParameters();
                    parameterSetProvider.SelectParameters(e.SelectedParameters, ParameterSelectionMode.New);
                    break;
                case MouseState.DoubleLeftClick:
                    parameterSetProvider.DeselectSelectedParameters();
                    windowLoader.ShowParameterProperties();
                    parameterSetProvider.SelectParameters(e.SelectedParameters, ParameterSelectionMode.New);
                    break;
                case MouseState.AltLeftClick:
                    parameterSetProvider.SelectParameters(e.SelectedParameters, ParameterSelectionMode.Toggle);
                 break;
            }
        }

        /// <summary>
        /// A trace search starts only when the throttle allows, no frame is in progress and no
        /// earlier search is pending; only the latest request is kept.
        /// </summary>
        private void HandleSelectTrace(WaveformSceneControllerUpdateContext context, TimeSpan elapsedTime)
        {
            context.SelectTraceThrottler.Update(elapsedTime);
            if (!context.SelectTraceThrottler.CanUpdate)
            {
                return;
            }

            if (context.NextFrameInProgress)
            {
                return;
            }

            if (context.CurrentSelectTraceTaskId != Guid.Empty)
            {
                return;
            }

            SelectTrace selectTraceSignal = context.MostRecentSelectTraceSignal;
            if (selectTraceSignal == null)
            {
                return;
            }

            TraceFinder finder = new TraceFinder();
            scene.RegisterTraces(finder);
            GraphicsPoint location = selectTraceSignal.Location;
            Guid taskId = Guid.NewGuid();
            // The search runs off the UI thread; the completion signal is queued in finally so the
            // pending task id is always cleared, even on failure or no match.
            Scheduler.Schedule(dispatcherSchedulerProvider.TaskPool, () =>
            {
                try
                {
                    if (finder.TryFindTrace(location, out IReadOnlyList<Guid> foundTraces))
                    {
                        parameterInteractionManager.Click(foundTraces, MouseState.AltLeftClick);
                    }
                }
                finally
                {
                    // Operation is complete, even if no traces were found
                    signalQueueService.Enqueue(new SelectTraceComplete(taskId));
                }
            });

            context.MostRecentSelectTraceSignal = null;
            context.CurrentSelectTraceTaskId = taskId;
        }

        /// <summary>
        ///     This routine determines if any X-Axis or Label were selected with MouseDown.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="isDoubleClicked"></param>
        /// <returns></returns>
        private bool HasInteractionItemBeenClicked(GraphicsPoint position, bool isDoubleClicked)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return false;
            }

            int copiedItemCount = properties.InteractionItemPool.GetCopyOfItems(ref interactionItemsForMouseInteraction);
            for (int i = 0; i < copiedItemCount; i++)
            {
                InteractionItem interactionItem = interactionItemsForMouseInteraction[i];
                // Unlike the hover loop, this loop does not skip null entries.
                if (interactionItem.IsClickable)
                {
                    if (interactionItem.ItemRectangle.Contains(position))
                    {
                        switch (interactionItem.ItemType)
                        {
                            case InteractionItemType.ItemType.EventMarker:
                                // This handler is used for tooltip interaction based on the eventMakrer item 
                                // (instead of creating a whole new item type or object for tool tips, the EM item is
                                // in the geometry, it does have data associated with it, so re-use it and pass in
                                // rectangle and data). A downside here is that we cant adjust the y location for the tooltip,
                                // it will always be at the top of the entire display geometry. 
                                ShowEventMarkerTooltipAndSetTimebase(interactionItem, true);
                                break;
                            case InteractionItemType.ItemType.YAxis:
                                HashSet<Guid> traceIds = (HashSet<Guid>)interactionItem.ItemData;
                                parameterInteractionManager.Click(traceIds, isDoubleClicked ? MouseState.DoubleLeftClick : MouseState.LeftClick);
                                break;
                            case InteractionItemType.ItemType.ParameterSizingHandle:
                                // Do not call InvalidateTheDisplay here. Instead call it on Mouse Move. Since
                                // we store interactionItems based on MouseDown
                                currentResizeHandle = (SizingHandleType)interactionItem.ItemData;
                                SetMouseInteractionMode(MouseInteraction.SetParameterDistribution);
                                break;
                            case InteractionItemType.ItemType.GradientCursorHandle:
                                // Do not call InvalidateTheDisplay here. Instead call it on Mouse Move. Since
                                // we store interactionItems based on MouseDown
                                currentGradientCursorHandle = (GradientCursorType)interactionItem.ItemData;
                                SetMouseInteractionMode(MouseInteraction.SetGradientCursor);
                                break;
                        }

                        // Any clickable hit counts as handled, even for item types with no case.
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///     Tests if cursorIndex value is in the display area.
        ///     Startpoint and / or endpoint of reference cursor can be updated when the cursor is
        ///     inside the display area.
        /// </summary>
        /// <param name="cursorIndex"></param>
        /// <returns></returns>
        private bool IsPointInTraceArea(int cursorIndex)
        {
            return (updateContext.LastRenderedFrameProperties.Border.TraceArea.HorizontalSide.Contains(cursorIndex));
        }

        private void OnPostUpdates(WaveformSceneControllerUpdateContext context, TimeSpan elapsedTime)
        {
            HandleSelectTrace(context, elapsedTime);
        }

        /// <summary>
        ///     Pauses the panner.
        /// </summary>
        private void PausePanner()
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            timebaseHelper.PausePanner(compositeSessionContainerController);

            //Typically the SendPointDataToDisplayControl would be called on a panner delegate, 
            // however since the panner operation and the control are now async we cant guarantee this 
            // state is sent in a timely manner hence we just call it here.
            SendPointDataToDisplayControl(compositeSessionContainerController, updateContext.InGenericXAxisMode);
            scene.RedrawInteractiveGraphics();
        }

        /// <summary>
        ///     Test cursor position is within reference cursor range.
        ///     Start or end of reference cursor could be swapped by user.
        /// </summary>
        private static bool ReferenceCursorRangeHitTest(long referenceCursorStartGenericXValue,
            long referenceCursorEndGenericXValue,
            long testPointGenericXValue)
        {
            // The test works in either order of start and end, because the reference point may be
            // on either side of the cursor; points exactly on an end are outside.
            return referenceCursorStartGenericXValue < testPointGenericXValue &&
                    referenceCursorEndGenericXValue > testPointGenericXValue ||
                    referenceCursorStartGenericXValue > testPointGenericXValue &&
                    referenceCursorEndGenericXValue < testPointGenericXValue;
        }

        /// <summary>
        ///     Test cursor position is within a three-sample range of reference cursor.
        /// </summary>
        private bool ReferenceCursorStartPointHitTest(long referenceCursorStartGenericXValue,
            long testPointGenericXValue)
        {
            // The grab zone is under three displayed samples on each side; e.g. with 100 ns per
            // sample, a distance of 299 hits and 300 misses.
            return Math.Abs(referenceCursorStartGenericXValue - testPointGenericXValue) <
                    timebaseValidator.DisplayedSampleIntervalNanoValue * 3;
        }

        /// <summary>
        ///     Covert ns between cursor and reference cursors into a string.
        /// </summary>
        /// <param name="referenceDelta"></param>
        /// <returns></returns>
        private string ReferenceDeltaToTimeString(long referenceDelta)
        {
            if (referenceDelta >= 0)
            {
                return stringSignPositiveValue + referenceDelta.ToTimeString(scene.CursorPrecision);
            }

            return stringSignNegativeValue + (-referenceDelta).ToTimeString(scene.CursorPrecision);
        }

        private string ReferenceDeltaToTimeString(double referenceDistanceDelta)
        {
            if (referenceDistanceDelta >= 0)
            {
                return stringSignPositiveValue + referenceDistanceDelta.ToString("N1") +
                        genericXAxisAssistant.MappingInstance?.DisplayUnits;
            }

            return stringSignNegativeValue + (-referenceDistanceDelta).ToString("N1") +
                    genericXAxisAssistant.MappingInstance?.DisplayUnits;
        }

        private void SelectTrace(GraphicsPoint location)
        {
            signalQueueService.Enqueue(new SelectTrace(location));
        }

        /// <summary>
        ///     Sets the Cursor Position from a local coordinate
        ///     In Live Session will pause the timbase
        /// </summary>
        /// <param name="location">A coordinate relative to the trace control</param>
        private void SetCursorPosition(GraphicsPoint location)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            int left = properties.Border.TraceArea.Left;
            int right = properties.Border.TraceArea.Right;
            int locationX = location.X;

            // The X is kept strictly inside the trace area, one pixel from each border, so the
            // resulting index is never 0 or the full width.
            if (location.X <= left)
            {
                locationX = left + 1;
            }
            else if (locationX >= right)
            {
                // hit the right edge
                locationX = right - 1;
            }

            SetCursorPositionFromScene(locationX - left);
        }

        private void SetMouseInteractionMode(MouseInteraction newState)
        {
            if (MouseInteractionMode == newState)
            {
                return;
            }

            GraphicsCursor graphicsCursor = GraphicsCursor.Default;

            switch (newState)
            {
                case MouseInteraction.Panning:
                    // by using the default cursor the panning cursor won't show unless
                    // you are hovering over the default cursor, so this forces the Hand cursor icon for the 
                    // duration of panning (just using RightButton panning for now) - may need to refine later
                    graphicsCursor = GraphicsCursor.Hand;
                    // Entering panning or autopanning withdraws the context menu.
                    ContextMenuRequested?.Invoke(this, false);
                    break;
                case MouseInteraction.AutoPanning:
                    ContextMenuRequested?.Invoke(this, false);
                    break;
                case MouseInteraction.SetParameterDistribution:
                    graphicsCursor = GraphicsCursor.SizeNS;
                    break;
                case MouseInteraction.SetGradientCursor:
                    graphicsCursor = GraphicsCursor.SizeNESW;
                    break;
                case MouseInteraction.DragOffset:
                case MouseInteraction.DragReferenceCursorStartPoint:
                case MouseInteraction.DragReferenceCursorStartPointOptionAvailable:
                    graphicsCursor = GraphicsCursor.SizeWE;
                    break;
                case MouseInteraction.DragReferenceCursorRange:
                case MouseInteraction.DragReferenceCursorRangeOptionAvailable:
                    graphicsCursor = GraphicsCursor.Hand;
                    break;
                case MouseInteraction.ZoomEnabled:
                case MouseInteraction.Zooming:
                    graphicsCursor = GraphicsCursor.Cross;
                    break;

                case MouseInteraction.HideCursorOnWaveformDragging:
                    // If hide waveform cursor is turned on, cursor is Value or Crosshair, then change the cursor.
                    if (updateContext.CursorMode == CursorMode.Value || updateContext.CursorMode == CursorMode.CrossHair)
                    {
                        graphicsCursor = GraphicsCursor.None;
                    }
                    break;
            }

            var oldMouseInteractionMode = MouseInteractionMode;
            MouseInteractionMode = newState;
            var newMousePointerExperienceMode = newState;
            MouseInteractionModeChanged?.Invoke(this, newMousePointerExperienceMode);
            CursorChanged?.Invoke(this, graphicsCursor);
            // Leaving drag-offset mode by any path sends the drag end signal, using the dragged
            // session; this must run before that session is cleared.
            if (oldMouseInteractionMode == MouseInteraction.DragOffset 
                && newState != MouseInteraction.DragOffset )
            {
                signalBus.Send(new DragSessionOffsetEnd(draggedCompositeSession.CompositeSessionContainerInstanceIdentifier));
            }
        }

        private void SetParameterDistributionBottom(int distributionBottom)
        {
            DistributionAssistant.SetDistributionBottom(parameterSetProvider, distributionBottom);
            scene.InvalidateTheDisplay(updateContext.CursorMode == CursorMode.Gradient);
        }

        private void SetParameterDistributionMiddle(int distributionMiddle)
        {
            DistributionAssistant.SetDistributionMiddle(parameterSetProvider, distributionMiddle);
            scene.InvalidateTheDisplay(updateContext.CursorMode == CursorMode.Gradient);
        }

        private void SetParameterDistributionTop(int distributionTop)
        {
            DistributionAssistant.SetDistributionTop(parameterSetProvider, distributionTop);
            scene.InvalidateTheDisplay(updateContext.CursorMode == CursorMode.Gradient);
        }

        private void SetReferenceCursorStart(SessionPointData pointData)
        {
            ICompositeSessionController compositeSessionController = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;

            if (properties == null || compositeSessionController == null)
            {
                return;
            }

            int left = properties.Border.TraceArea.Left;
            int width = properties.Border.TraceArea.Width;

            double cursorPercentOfTraceArea =
                (pointData.ReferenceCursorStartPoint - scene.MinValue) /
                (double)(scene.MaxValue - scene.MinValue);

            // Placed on the scene's min/max scale, the same as the non-panning main cursor.
            int referenceCursorPosition = left + (int)(cursorPercentOfTraceArea * width);

            String displayText = GraphicsConstants.ReferenceCursorStartString +
                                    pointData.ReferenceCursorStartPoint.ToTimeString(scene.CursorPrecision) +
                                    GraphicsConstants.ReferenceCursorDeltaString +
                                    ReferenceDeltaToTimeString(pointData.CursorPoint - pointData.ReferenceCursorStartPoint);

            long absoluteReferenceTimeNanos =
                distanceXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController,
                    pointData.ReferenceCursorStartPoint);
            // The distance axis gives a second delta, in its units, shown in brackets next to the
            // time delta.
            long cursorReferenceDeltaNanos =
                distanceXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController,
                    pointData.CursorPoint) - absoluteReferenceTimeNanos;

            displayText += " (" + ReferenceDeltaToTimeString(cursorReferenceDeltaNanos / 1E9) + ")";
            scene.SetReferenceCursorPositionAndText(referenceCursorPosition,
                displayText);
        }

        private void SetReferenceCursorStartGenericAxis(SessionPointData pointData)
        {
            ICompositeSessionController compositeSessionController = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;

            if (properties == null || compositeSessionController == null)
            {
                return;
            }

            int left = properties.Border.TraceArea.Left;
            int width = properties.Border.TraceArea.Width;

            long nanosecondsToReferencePointIntoSession =
                genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController,
                    pointData.ReferenceCursorStartPoint);
            // Calculate and set the position of the reference cursor
            double cursorPercentOfTraceArea = (nanosecondsToReferencePointIntoSession - scene.MinValue) /
                                              (double)(scene.MaxValue - scene.MinValue);

            int referenceCursorPosition = left + (int)(cursorPercentOfTraceArea * width);

            // Despite the name, this holds axis nano values; the division below makes seconds.
            long millisecondsFromReferenceToCursor =
                genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(compositeSessionController,
                    pointData.CursorPoint) - nanosecondsToReferencePointIntoSession;

            String displayText = GraphicsConstants.ReferenceCursorStartString +
                                    pointData.ReferenceCursorStartPoint.ToTimeString(scene.CursorPrecision) + " / " +
                                    genericXAxisAssistant.GetAxisValueIntoLapAtTimestamp(pointData.ReferenceCursorStartPoint).ToString("N1") +
                                    genericXAxisAssistant.MappingInstance?.DisplayUnits +
                                    GraphicsConstants.ReferenceCursorDeltaString;

            displayText += ReferenceDeltaToTimeString(millisecondsFromReferenceToCursor / 1E9);
            displayText += " (" + ReferenceDeltaToTimeString(pointData.CursorPoint - pointData.ReferenceCursorStartPoint) +
                            ")";

            scene.SetReferenceCursorPositionAndText(referenceCursorPosition,
                displayText);
        }

        /// <summary>
        /// Turn reference cursor on or off. Current design intent is to have only one reference
        /// cursor point that all composte sessions can see.
        /// </summary>
        /// <param name="clearPoint">On to clear the reference cursor start point, off to set it
        /// to the primary composite session's point. Reference cursor support is then
        /// enabled or disabled on all composite sessions.</param>
        private void SetReferenceCursorStartPoint(bool clearPoint)
        {
            var compositeSessionController = updateContext.CompositeSessionContainerController;
            var compositeSession = compositeSessionController?.PrimaryCompositeSession;
            if (compositeSessionController == null
                || compositeSession == null
                || !compositeSessionController.IsPrimaryCompositeSessionAvailable())
            {
                return;
            }

            if (clearPoint)
            {
                // Zero marks no reference point; the start point setter raises its change event
                // only when the value differs.
                ReferenceCursorStartPoint = 0;
                updateContext.Updates |= UpdateMode.UpdateReferenceColumn;
            }
            else
            {
                ReferenceCursorStartPoint = compositeSession.Point;
                updateContext.Updates |= UpdateMode.EnableReferenceColumn;
            }
            SendPointDataToDisplayControl(compositeSessionController, updateContext.InGenericXAxisMode);
            updateContext.Updates |= UpdateMode.LegendValues;

            // Every session's flag follows the shared reference point, not only the primary.
            foreach (ICompositeSessionController session in compositeSessionController.CompositeSessions)
            {
                session.IsReferenceCursorEnabled = !clearPoint;
            }
        }

        private void ShowEventMarkerToolTip(int x, int y, long markerAxisNanoValue)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            eventMarkerToolTipManager.Data = GetToolTipData(updateContext.CompositeSessionContainerController, updateContext.InGenericXAxisMode,
                markerAxisNanoValue);

            // the tool tip of an event marker should be a fixed distance relative to the bottom of the trace area.
            int tooltipY = y - (ToolTipYPositionOffset + properties.Border.Bottom.Size);
            eventMarkerToolTipManager.Position = GetEventMarkerRect(x, tooltipY, 100, 100);

            eventMarkerToolTipManager.IsVisible = true;
        }

        /// <summary>
        /// This routine is called from both the Tooltip mouse hover (and isClicked is false) from the OnMouseMove code
        /// as well as the OnMouseDown code. Similar to the padding in the MouseDown if it is a double click, we want to allow
        /// the selection of event markers within 4px from the mouse click that are below (ie lower on the sessions timeline).
        /// This allows for single clicking to move/set the timebase even when an event marker is present but not right at
        /// the cursor point. 
        /// </summary>
        /// <param name="eventMarkerItem"></param>
        /// <param name="setTimebase"></param>
        private void ShowEventMarkerTooltipAndSetTimebase(InteractionItem eventMarkerItem, bool setTimebase)
        {
            // Display event marker tooltip on hover or set the timebase on click will both be in the list because of padding
            // here we need to narrow the list down to only show one tooltip.
            object data = eventMarkerItem?.ItemData;
            if (data == null)
            {
                return;
            }

            // Marker data is read through its string form with the invariant culture; unparsable
            // data shows no tooltip.
            if (!long.TryParse(data.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture,
                out long markerNanoValue))
            {
                return;
            }

            // using the above tooltip code or the individual marker code, either directly or indirectly derive the rectangle
            // of graphics and create a big rectangle of all markers inside the rectangle to those marker times in order to tooltip
            // show all markers in the tooltip.
            ShowEventMarkerToolTip(
                eventMarkerItem.ItemRectangle.X,
                eventMarkerItem.ItemRectangle.Y,
                markerNanoValue);

            if (setTimebase)
            {
                if (updateContext.InGenericXAxisMode)
                {
                    // Data in nanoseconds needs to be in seconds for LapAxisMapping
                    double xAxisValueToConvert = markerNanoValue / 1E9;
                    ICompositeSessionController compositeSession = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;
                    if (compositeSession != null)
                    {
                        // Using the data just retrieved, find the corresponding timestamp by iterating.
                        markerNanoValue = genericXAxisAssistant.GetTimeFromValueFromSessionStartAtAbsoluteValue(
                            compositeSession, xAxisValueToConvert);
                    }
                }

                SetCursorTimestampFromScene(markerNanoValue);
            }
        }

        private void StartPanner()
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;

            ICompositeSessionController compositeSession = compositeSessionContainerController?.PrimaryCompositeSession;
            if (compositeSession == null)
            {
                return;
            }

            // if we are viewing a historic session, but the historic
            // session replay is not allowed then do nothing.
            // HasSessionStarted allows replay if LIVE (executing) or data is available in the timebar
            if (!updateContext.AllowHistoricReplay && compositeSession.State == SessionState.AnalyzingData)
            {
                return;
            }

            timebaseHelper.StartPanner(compositeSessionContainerController);
        }

        private void StartPannerWithRate(int currentX, int startX)
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;

            timebaseHelper.StartPannerWithRate(compositeSessionContainerController, scene.BoxedTimebaseData,
                updateContext.InGenericXAxisMode, currentX, startX);
        }

        private void SubscribeToEvents()
        {
            parameterInteractionManager.Clicked += HandleParameterSelectionRequested;
        }

        private void UnsubscribeFromEvents()
        {
            parameterInteractionManager.Clicked -= HandleParameterSelectionRequested;
        }

        private void UpdateGradientCursor(GraphicsPoint point)
        {
            if (currentGradientCursorHandle.Equals(GradientCursorType.Middle))
            {
                scene.MoveGradientCursor(point);
            }
            else
            {
                scene.SwingAndResizeGradientCursor(currentGradientCursorHandle, point);
            }
            scene.InvalidateTheDisplay(sendLegendData: true);
        }

        private void UpdateParameterDistribution(int mouseYPosition)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            int top = properties.Border.TraceArea.Top;
            int height = properties.Border.TraceArea.Height;

            //because ranges may be not exactly the same
            double distributionTop = (mouseYPosition - top) / (double)height * 100;

            if (distributionTop < 0)
            {
                distributionTop = 0;
            }

            if (distributionTop > 100)
            {
                distributionTop = 100;
            }

            //dynamic reset the range
            double distributionBottom = 100 - distributionTop;

            switch (currentResizeHandle)
            {
                case SizingHandleType.Bottom:
                    SetParameterDistributionBottom((int)distributionBottom);
                    break;
                case SizingHandleType.Middle:
                    SetParameterDistributionMiddle((int)distributionBottom);
                    break;
                case SizingHandleType.Top:
                    SetParameterDistributionTop((int)distributionBottom);
                    break;
            }
        }

        private void UpdateReferenceCursorCurrentPoint()
        {
            ICompositeSessionContainerController compositeSessionContainerController = updateContext.CompositeSessionContainerController;
            if (!sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                return;
            }

            SendPointDataToDisplayControl(compositeSessionContainerController, updateContext.InGenericXAxisMode);
            updateContext.Updates |= UpdateMode.LegendValues;
        }

        private void UpdateReferenceCursorLimits(long startPoint, long endPoint = -1)
        {
            // Reference cursor limits can be updated, for composite and mission mode.
            if (updateContext.CompositeSessionContainerController?.CompositeSessions != null)
            {
                foreach (ICompositeSessionController session in updateContext?.CompositeSessionContainerController?.CompositeSessions)
                {
                    // Only the primary and whole-session compare sessions follow, each shifted by
                    // its own offset; an end point of -1 moves the reference only.
                    if (session.IsPrimary || session.CompositeSessionModel.SessionCompareMode.IsWholeSessionMode())
                    {
                        long manualOffset = session.ToTimeOffset(updateContext.InGenericXAxisMode ? updateContext.XAxisMappingInstance : null);
                        session.SetReferencePoint(startPoint + session.OffsetFromPrimary(manualOffset));
                        if (endPoint >= 0)
                        {
                            session.SetPoint(endPoint + session.OffsetFromPrimary(manualOffset), false);
                        }
                    }
                }
            }
            signalBus.Send(new ReferenceCursorStartPointDragged(updateContext.CompositeSessionContainerController));
        }

        private void UpdateSessionOffset(int x)
        {
            IFrameProperties properties = updateContext.LastRenderedFrameProperties;
            if (properties == null)
            {
                return;
            }

            ICompositeSessionController compositeSession = updateContext.CompositeSessionContainerController.PrimaryCompositeSession;

            if (updateContext.InGenericXAxisMode && (compositeSession != null))
            {
                // Generic mode measures the drag in axis units per pixel and stores both offsets;
                // time mode uses whole nanoseconds per pixel, so any remainder is lost.
                double valuesPerPixel = updateContext.XAxisMappingInstance.GetValueFromRelativeMovement(
                    compositeSession, properties.XAxisStartNanoValue,
                    properties.XAxisEndNanoValue - properties.XAxisStartNanoValue) / properties.Border.TraceArea.Width;

                double deltaValue = (x - lastDragOffsetPosition) * valuesPerPixel;

                double newOffsetGeneric = draggedCompositeSession.ManualOffset.Generic - deltaValue;

                long newOffset = ManualOffset.ToTimeOffset(draggedCompositeSession, updateContext.XAxisMappingInstance, 0, newOffsetGeneric);

                draggedCompositeSession.ManualOffset = new ManualOffset(newOffset, newOffsetGeneric);
            }
            else
            {
                long nanosecondsPerPixel = (properties.XAxisEndNanoValue - properties.XAxisStartNanoValue) /
                                           properties.Border.TraceArea.Width;

                long deltaNanoseconds = (x - lastDragOffsetPosition) * nanosecondsPerPixel;

                // The offset moves opposite to the mouse; e.g. 1000 ns per pixel and a 5 px move
                // right lowers it by 5000.
                long newOffset = draggedCompositeSession.ManualOffset.Time - deltaNanoseconds;

                draggedCompositeSession.ManualOffset = new ManualOffset(newOffset, 0);
            }

            // Each throttled update uses the position since the last one, so deltas do not add up
            // twice.
            lastDragOffsetPosition = x;
        }
    }
}
