/*
 * Builds a scatterplot display out of graphics items created once in the constructor, and turns
 * mouse, wheel and drag-drop input into moves of an interaction-mode state machine. Input handlers
 * convert each WPF position to data coordinates on the calling thread, then run the rest on the
 * thread pool inside a wrapper that logs exceptions. The refresh-interval setter, the shutdown
 * setter and invalidation only enqueue signals, which Update drains once per frame before asking
 * the graphics renderer to redraw. Each display set is recorded in a dictionary and handed to the
 * renderer, the data-set controller, the axis renderer and the limits renderer, and removal undoes
 * each of these. Live-session zooming works on the primary composite session's timebase and
 * depends on the panner state; events from child items are raised again with the scene as sender.
 */
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.BestFit;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.Scatterplot.Data;
using ZenteRix.Plugins.Scatterplot.Graphics;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Grid;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Signals;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom;
using ZenteRix.Platform.Presentation.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using SignalIds = ZenteRix.Plugins.Scatterplot.Scatterplot.Signals.SignalIds;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
  internal class ScatterplotScene : GraphicsSceneBase, IScatterplotScene, IGraphicsInteraction
  {
    /// <summary>
    /// Refresh rate that OnInitialise converts to a period and uses for both the renderer's update
    /// interval and its maximum update interval.
    /// </summary>
    public const Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz DisplayRefreshUpdateRateInHz = Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz.Ten;

    private readonly IBestFitFactory bestFitFactory;

    private readonly IScatterplotDataSetControllerFactory dataSetControllerFactory;

    private readonly IGraphicsItemFactory graphicsItemFactory;

    private readonly IParameterSetProvider parameterSetProvider;

    private readonly ISessionTimelineViewController timelineViewController;

    private ICompositeSessionContainerController compositeSessionContainerController;

    private IGraphicsConversions conversions;

    private IScatterplotAxis currentMouseOverAxisItem;

    private bool cursorHidden;

    /// <summary>
    /// Data-space anchor saved by the first qualifying drag move; the zoom box later starts here,
    /// not at the point where the drag threshold was crossed.
    /// </summary>
    private PointF delayZoomDragDataPosition;

    private GraphicsMouseButton delayZoomDragMouseButton;

    /// <summary>
    /// Screen-space anchor used to measure drag distance against the system drag thresholds.
    /// </summary>
    private Point delayZoomDragPosition;

    /// <summary>
    /// Starts at 25 ms in the constructor and changes only when a MaximumUpdateIntervalChanged
    /// signal is processed.
    /// </summary>
    private TimeSpan displayRefreshMaximumUpdateInterval;

    /// <summary>
    /// Set by CanDragParameters to the display identifier of a drag that starts on one of this
    /// scene's axes, and cleared to Guid.Empty otherwise. OnDrop compares it with the drop source
    /// to tell an internal axis swap from an external drop.
    /// </summary>
    private Guid draggedIdentifier;

    private ParameterSetModel draggedParameterSetModel;

    /// <summary>
    /// True from the first qualifying drag move until mouse-up or EndZoomBox, so DelayStartZoomBox
    /// saves its anchor only once per gesture.
    /// </summary>
    private bool hasDelayZoomStarted;

    private InteractionMode interactionMode;

    private bool isDraggingReferenceLine;

    /// <summary>
    /// Length of the live window in timebase units; zero means it has not been measured yet, and
    /// LiveZoom or LiveZoomPause then takes it from the current timebase.
    /// </summary>
    private long livePrivateInterval;

    private ZoomBoxState zoomBoxState;

    /// <summary>
    /// The button that opened the current zoom box; OnMouseUp commits the box only when this same
    /// button is released.
    /// </summary>
    private GraphicsMouseButton zoomBoxTriggeringMouseButton;

    /// <summary>
    /// Keyed by display-set instance identifier. Dictionary.Add throws on a duplicate key, so
    /// adding the same set twice fails before any renderer receives it.
    /// </summary>
    private readonly IDictionary<Guid, IScatterplotDisplaySet> addedParameterDisplaySetInstanceIdentifiers;

    private readonly SignalQueue signalQueue;

    /// <summary>
    /// Snapshot of the plots that were invisible when showing hidden plots was turned on, so that
    /// turning it off hides exactly those plots again. It starts empty, so turning it off first
    /// does nothing.
    /// </summary>
    private IEnumerable<IScatterplotRenderDetails> hiddenPlots;

    private bool isShutdown;


    /// <summary>
    /// The services must be resolved before CreateGraphicsItems runs, because the item factories
    /// and the session timeline controller are passed into the items it creates.
    /// </summary>
    public ScatterplotScene() {
      var container = AtlasAutofacModule.MainModule.Container;

      bestFitFactory = container.Resolve<IBestFitFactory>();
      dataSetControllerFactory = container.Resolve<IScatterplotDataSetControllerFactory>();
      graphicsItemFactory = container.Resolve<IGraphicsItemFactory>();
      parameterSetProvider = container.Resolve<IParameterSetProvider>();
      timelineViewController = container.Resolve<ISessionTimelineViewController>();

      hiddenPlots = new List<IScatterplotRenderDetails>();
      addedParameterDisplaySetInstanceIdentifiers = new Dictionary<Guid, IScatterplotDisplaySet>();
      signalQueue = new SignalQueue();
      // Initial maximum update interval, reported by DisplayRefreshMaximumUpdateInterval until a
      // signal replaces it.
      displayRefreshMaximumUpdateInterval = TimeSpan.FromMilliseconds(25);

      CreateGraphicsItems();
      // Reset comes from the base scene and runs only after every graphics item exists and has
      // been added.
      Reset();
    }

    public event EventHandler<Guid> AxisClicked;
    public event EventHandler<IEnumerable<Guid>> AxisDoubleClicked;
    public event EventHandler<IEnumerable<Guid>> AxisParametersSwitched;
    public event EventHandler<ZoomCapabilityChangedEventArgs> CanRedoZoomChanged;
    public event EventHandler<ZoomCapabilityChangedEventArgs> CanUndoZoomChanged;
    public event EventHandler<bool> ContextMenuRequested;
    public event EventHandler<FontSizeChangedEventArgs> FontChanged;
    public event EventHandler<InteractionMode> InteractionModeChanged;
    public event EventHandler<TimebaseChangedEventArgs> LivePausedTimebaseChanged;
    public event EventHandler<long> LivePrivateIntervalChanged;
    public event EventHandler<long> PointChanged;
    public event EventHandler<int> SampleCountChanged;
    public event EventHandler<SelectedScatterplotChangedEventArgs> SelectedScatterplotChanged;
    public event EventHandler<TimebaseAndPointChangedEventArgs> TimebaseChanged;
    public event EventHandler<ZoomLevelChangedEventArgs> ZoomLevelChanged;

    public IScatterplotAxisRenderer AxisRenderer { get; private set; }

    /// <value>As <see cref="IBackground" />.</value>
    public IBackground Background { get; private set; }

    public IReadOnlyList<IBestFitLineParameterSet> BestFitLineParameterSets => DisplayModel.BestFitLineParameterSets;

    public IScatterplotBestFitLineRenderer BestFitLineRenderer { get; set; }

    /// <summary>
    ///   Composite session container controller
    /// </summary>
    /// <value>As <see cref="ICompositeSessionContainerController" />.</value>
    public ICompositeSessionContainerController CompositeSessionContainerController {
      get { return compositeSessionContainerController; }
      set {
        // Skips pushing the same controller to the renderer again.
        if (compositeSessionContainerController == value) {
          return;
        }
        compositeSessionContainerController = value;
        Renderer.SetCompositeSessionContainerController(CompositeSessionContainerController);
      }
    }

    /// <value>As <see cref="IScatterplotCursor" />.</value>
    public IScatterplotCursor Cursor { get; private set; }

    /// <value>As <see cref="IScatterplotCursorValue" />.</value>
    public IScatterplotCursorValue CursorValue { get; private set; }

    public IScatterplotDataSetController DataSetController { get; private set; }

    public IDisplayBorder DisplayBorder { get; private set; }

    public IScatterplotDisplayModel DisplayModel { get; private set; }

    /// <summary>
    ///   Desired Maximum UpdateInterval for the Scatterplot <see cref="GraphicsSceneBase" />.
    /// </summary>
    public TimeSpan DisplayRefreshMaximumUpdateInterval {
      get => displayRefreshMaximumUpdateInterval;
      // The setter never writes the field. The new value is applied, and the renderer updated,
      // only when the next Update drains the queue, so reading the property straight after setting
      // it returns the old value.
      set => signalQueue.Enqueue(new MaximumUpdateIntervalChanged(value));
    }

    /// <summary>
    /// Only DraggedParameters payloads are declared as droppable; OnDrop ignores any other data.
    /// </summary>
    Type[] IGraphicsInteraction.DroppableDataTypes { get; } = new[] { typeof(DraggedParameters) };

    /// <value>As <see cref="IScatterplotGrid" />.</value>
    public IScatterplotGrid Grid { get; private set; }

    private PointF EndZoomPosition { get; set; }
    public IGraphicsFont Font { get; private set; }
    public IGraphicsFont HiddenTextFont { get; private set; }
    public string Identity { get; set; }

    public InteractionMode InteractionMode {
      get => interactionMode;
      set {
        // Setting the current mode again does nothing, so InteractionModeChanged fires only on
        // real transitions.
        if (interactionMode == value) {
          return;
        }
        interactionMode = value;
        OnSetInteractionMode();
      }
    }

    /// <summary>
    ///   Determines if the <see cref="IScatterplotScene" /> is shutting down.
    /// </summary>
    /// <value>As a <see cref="bool" />.</value>
    public bool IsShutdown {
      get => isShutdown;
      // The request goes through the signal queue. A shutdown can be held over for several frames
      // while a render is in progress, so the getter keeps returning false until
      // ProcessSignalQueue accepts it.
      set => signalQueue.Enqueue(new IsShutdownChanged(value));
    }

    private Point LastMouseDownLocation { get; set; }

    /// <value>As <see cref="IScatterplotLimitsRenderer" />.</value>
    public IScatterplotLimitsRenderer LimitsRenderer { get; set; }

    public IDataRange LivePausedDataRange { get; set; }

    public ScatterplotDrawStyle PrimaryDrawStyle {
      get => Renderer.PrimaryDrawStyle;
      set {
        // The draw style is stored on the renderer, and a redraw is queued so the new style shows.
        Renderer.PrimaryDrawStyle = value;
        Invalidate();
      }
    }

    /// <summary>
    ///   As <see cref="IRangeZoomController" />.
    /// </summary>
    public IRangeZoomController RangeZoomController { get; private set; }

    public IReferenceLinePlacer ReferenceLinePlacer { get; set; }

    public IScatterplotRenderer Renderer { get; private set; }

    public IZoomBox ZoomBox { get; private set; }

    public IScatterplotZoomBoxController ZoomBoxController { get; private set; }

    public IZoomLevelIndicator ZoomLevelIndicator { get; private set; }

    /// <summary>
    /// Called when a drag begins. It succeeds only when the point hits an axis parameter whose
    /// parent parameter set can be found, and records the drag source for GetDragParameters and
    /// OnDrop.
    /// </summary>
    bool IGraphicsInteraction.CanDragParameters(Point point, Guid identifier) {
      ParameterSetModel parameterSetModel;
      if (TryGetClickedAxisParameter(point, out parameterSetModel)) {
        draggedIdentifier = identifier;
        draggedParameterSetModel = parameterSetModel;
        return true;
      }
      draggedIdentifier = Guid.Empty;
      draggedParameterSetModel = null;
      return false;
    }

    DragDropEffects IGraphicsInteraction.CanDrop(Point point, Type dataType, object data) {
      // Accepts every drop without checking; OnDrop does the type check.
      return DragDropEffects.All;
    }

    IReadOnlyList<ParameterSetModel> IGraphicsInteraction.GetDragParameters(Point point) {
      // Returns a one-element list built from the model recorded by the last CanDragParameters
      // call, passed through Clone.
      return new List<ParameterSetModel>(1) { draggedParameterSetModel.Clone() };
    }

    void IGraphicsInteraction.OnDrop(Point point, Type dataType, object data) {
      var droppedParameters = data as DraggedParameters;
      if (droppedParameters == null) {
        return;
      }
      // A drop whose source is this display's own drag is treated as an axis rearrangement, not as
      // new parameters.
      if (draggedIdentifier.Equals(droppedParameters.SourceDisplayIdentifier)) {
        CompleteDragDropIfTargetIsValid(point);
        return;
      }
      // A drop from another display adds its parameter sets through the provider and does not go
      // through the axis-swap logic.
      parameterSetProvider.AddParameterSets(droppedParameters.ParameterSetModels);
    }

    /// <summary>
    ///   Handles mouse down events from the graphics controller.
    /// </summary>
    /// <param name="mouseButtonState">Gives information on the mouse down interaction.</param>
    void IGraphicsInteraction.OnMouseDown(IGraphicsMouseButtonEventState mouseButtonState) {
      // conversions stays null until OnSetClientDetails has run, so any input that arrives before
      // the first layout is dropped.
      if (conversions == null) {
        return;
      }

      var position = mouseButtonState.Position;
      // The data position is computed here, before queuing, so the worker uses the conversion that
      // was current when the event arrived.
      var dataPosition = conversions.WpfToData(position);
      // Work runs on a pool thread, and CatchExceptions logs any exception under the given label
      // instead of letting it escape the worker.
      ThreadPool.QueueUserWorkItem(_ => CatchExceptions(() => OnMouseDown(position, dataPosition, mouseButtonState), "OnMouseDown"));
    }

    /// <summary>
    ///   Handles graphics controller mouse enter events.
    /// </summary>
    /// <param name="mouseState">A graphics mouse state.</param>
    void IGraphicsInteraction.OnMouseEnter(IGraphicsMouseEventState mouseState) {
      if (conversions == null) {
        return;
      }

      // Enter is queued like the other input, so it can reach the cursor value display in a
      // different order relative to move events.
      ThreadPool.QueueUserWorkItem(_ => CatchExceptions(() => OnMouseEnter(mouseState), "OnMouseEnter"));
    }

    /// <summary>
    ///   Handles graphics controller mouse leave events.
    /// </summary>
    /// <param name="mouseState">A graphics mouse state.</param>
    void IGraphicsInteraction.OnMouseLeave(IGraphicsMouseEventState mouseState) {
      if (conversions == null) {
        return;
      }

      ThreadPool.QueueUserWorkItem(_ => CatchExceptions(() => OnMouseLeave(mouseState), "OnMouseLeave"));
    }

    /// <summary>
    ///   Handles mouse move events from the graphics controller.
    /// </summary>
    /// <param name="mouseState">A graphics mouse state.</param>
    void IGraphicsInteraction.OnMouseMove(IGraphicsMouseEventState mouseState) {
      if (conversions == null) {
        return;
      }

      var position = mouseState.Position;
      var dataPosition = conversions.WpfToData(position);
      // Move events are queued in the same way as button events, one work item per event.
      ThreadPool.QueueUserWorkItem(_ => CatchExceptions(() => OnMouseMove(position, dataPosition, mouseState), "OnMouseMove"));
    }

    /// <summary>
    ///   Handles mouse up events from the graphics controller.
    /// </summary>
    /// <param name="mouseButtonState">
    ///   A graphics mouse state.
    /// </param>
    void IGraphicsInteraction.OnMouseUp(IGraphicsMouseButtonEventState mouseButtonState) {
      if (conversions == null) {
        return;
      }

      var position = mouseButtonState.Position;
      var dataPosition = conversions.WpfToData(position);
      // The release is converted and queued like mouse-down, so OnMouseUp gets both screen and
      // data positions.
      ThreadPool.QueueUserWorkItem(_ => CatchExceptions(() => OnMouseUp(position, dataPosition, mouseButtonState), "OnMouseUp"));
    }

    /// <summary>
    ///   Handles the mouse wheel events from the graphics contoller.
    /// </summary>
    /// <param name="mouseWheelState">Gives information on the wheel motion.</param>
    void IGraphicsInteraction.OnMouseWheel(IGraphicsMouseWheelEventState mouseWheelState) {
      if (conversions == null) {
        return;
      }
      var position = mouseWheelState.Position;
      var dataPosition = conversions.WpfToData(position);
      // The wheel delta is passed on unchanged; OnMouseWheel decides between live and range
      // zooming.
      ThreadPool.QueueUserWorkItem(_ => CatchExceptions(() => OnMouseWheel(position, dataPosition, mouseWheelState), "OnMouseWheel"));
    }

    /// <summary>
    /// Adds a best fit line parameterSet to the scatterplot to be rendered.
    /// </summary>
    public void AddBestFitLineParameterSet(IBestFitLineParameterSet bestFitLineParameterSet) {
      DisplayModel.AddBestFitLineParameterSet(bestFitLineParameterSet);
    }

    public void AddScatterplotDisplaySet(IScatterplotDisplaySet scatterplotDisplaySet, string colorBarName) {
      // Registering first means a duplicate identifier throws before the renderer, the controllers
      // or the event subscription are touched.
      addedParameterDisplaySetInstanceIdentifiers.Add(scatterplotDisplaySet.InstanceIdentifier, scatterplotDisplaySet);
      Renderer.AddScatterplotDisplaySet(scatterplotDisplaySet, colorBarName);
      DataSetController.AddDisplaySet(scatterplotDisplaySet);
      AxisRenderer.AddDisplaySet(scatterplotDisplaySet.InstanceIdentifier);
      LimitsRenderer.AddDisplaySet(scatterplotDisplaySet);
      // A colour change rebuilds this set's data result through HandleColorChanged;
      // RemoveDisplaySet removes this handler.
      scatterplotDisplaySet.ColorChanged += HandleColorChanged;
      Invalidate();
    }

    /// <summary>
    /// Does nothing before client details exist. Otherwise the renderer recomputes its scaling
    /// first, then every display set's scatterplot is rebuilt and the axes are reset, so the axes
    /// follow the new scale.
    /// </summary>
    public void Autoscale() {
      if (conversions == null) {
        return;
      }
      Renderer.Autoscale();
      DataSetController.UpdateScatterplotsForAllDisplaySets();
      AxisRenderer.Reset();
      Invalidate();
    }

    /// <summary>
    /// Used for drops that start on this display. A swap is raised only when the drop lands on an
    /// axis label of the same display set as the last mouse-down, but on a different axis item.
    /// Example: press on set A's X-axis label and release on set A's Y-axis label, and
    /// AxisParametersSwitched fires for A; release on the same X-axis and nothing happens.
    /// </summary>
    public void CompleteDragDropIfTargetIsValid(Point target) {
      var targetDataPoint = conversions.WpfToData(target);
      // Guid.Empty means the drop is not on any axis label, and the method then does nothing.
      Guid displaySetIdentifier = AxisRenderer.GetAxisLabelDisplaySetIdentifierAtPositionOrDefault(targetDataPoint);
      if (displaySetIdentifier != Guid.Empty)
      {
        var mouseDownDataPoint = conversions.WpfToData(LastMouseDownLocation);
        if (AxisRenderer.GetAxisLabelDisplaySetIdentifierAtPositionOrDefault(mouseDownDataPoint).Equals(displaySetIdentifier) &&
          !AxisRenderer.GetAxisItemAtPositionOrDefault(mouseDownDataPoint).Equals(AxisRenderer.GetAxisItemAtPositionOrDefault(targetDataPoint)))
        {
          OnAxisParametersSwitched(displaySetIdentifier);
        }
      }
    }

    public bool ContainsParameterDisplaySet(Guid instanceIdentifier) {
      return addedParameterDisplaySetInstanceIdentifiers.ContainsKey(instanceIdentifier);
    }

    /// <summary>
    /// Formula display is held by the best-fit line renderer, not by the scene.
    /// </summary>
    public void EnableBestFitLineFormulas(bool enabled) {
      BestFitLineRenderer.EnableBestFitLineFormulas(enabled);
    }

    public void EnableBestFitLines(bool enabled) {
      BestFitLineRenderer.EnableBestFitLines(enabled);
    }

    /// <summary>
    /// Coefficients come from the best-fit renderer's current sample set for the given display set.
    /// </summary>
    public double[] GetCurrentSampleSetCoefficients(Guid displaySetIdentifier) {
      return BestFitLineRenderer.GetCurrentSampleSetCoefficients(displaySetIdentifier);
    }

    public double[] GetReferenceLinePlacerRelativePoints() { return ReferenceLinePlacer.GetRelativePoints(); }

    /// <summary>
    /// Zooms the live window in one of two ways. While the panner runs in Interval or RuleRecording
    /// mode it only resizes livePrivateInterval. While it is Paused it moves the primary session's
    /// timebase itself.
    /// </summary>
    public void LiveZoom(bool isMouseZoom, bool zoomIn) {
      bool privateInterval = compositeSessionContainerController.PannerState() == PanningState.Interval ||
                          compositeSessionContainerController.PannerState() == PanningState.RuleRecording;
      var compositeSessionController = compositeSessionContainerController.PrimaryCompositeSession;

      if (privateInterval)
      {
        IDataRange calculatedZoomTimebase;
        // Once the interval is known, the proposal is the last livePrivateInterval units ending at
        // the timebase end. Example: end 10,000 and interval 2,000 give a start of 8,000 for
        // CalculateZoomTimebase.
        if (livePrivateInterval != 0)
        {
          long newStart = compositeSessionController.Timebase.End - livePrivateInterval;
          calculatedZoomTimebase = compositeSessionController.CalculateZoomTimebase(newStart, compositeSessionController.Timebase.End, true, true, zoomIn);
        }
        else
        {
          // With no interval yet, the zoom is calculated from the current timebase, and its length
          // gives the interval a starting value.
          calculatedZoomTimebase = compositeSessionController.CalculateZoomTimebase(true, true, true);
          livePrivateInterval = calculatedZoomTimebase.Length;
        }
        var validRange = compositeSessionController.GetValidRange(calculatedZoomTimebase.Start, calculatedZoomTimebase.End, true);
        // The stored interval is the length after GetValidRange clamps it, not the raw zoom
        // result, and listeners receive that clamped length.
        livePrivateInterval = validRange.Length;
        HandleLivePrivateIntervalChanged(livePrivateInterval);
      }
      else if (compositeSessionContainerController.PannerState() == PanningState.Paused)
      {
        // A stored paused range is zoomed from its own bounds, so repeated wheel steps build on
        // each other.
        if (LivePausedDataRange != null)
        {
          var calculatedZoomTimebase = compositeSessionController.CalculateZoomTimebase(LivePausedDataRange.Start, LivePausedDataRange.End, zoomIn, true, zoomIn);
          LivePausedDataRange = compositeSessionController.GetValidRange(calculatedZoomTimebase.Start, calculatedZoomTimebase.End, true);
          LivePausedTimebaseChanged?.Invoke(this, new TimebaseChangedEventArgs(LivePausedDataRange, compositeSessionController));

          // When the session point lies before the midpoint of the zoomed range, the timebase is
          // centred on the point instead. Example: range 1,000–3,000 with the point at 1,500,
          // which is below 2,000, gives a proposal of 500–2,500 before clamping.
          // LivePausedDataRange keeps the range before centring.
          if (compositeSessionController.Point < calculatedZoomTimebase.Start + calculatedZoomTimebase.Length / 2)
          {
            var halfTimeRange = calculatedZoomTimebase.Length / 2;
            var adjustedStart = compositeSessionController.Point - halfTimeRange;
            var adjustedEnd = compositeSessionController.Point + halfTimeRange;
            IDataRange adjustedPointMiddle = compositeSessionController.CalculateZoomTimebase(adjustedStart, adjustedEnd, isMouseZoom, false, zoomIn);
            adjustedPointMiddle = compositeSessionController.GetValidRange(adjustedPointMiddle.Start, adjustedPointMiddle.End, true);
            compositeSessionController.SetTimebase(adjustedPointMiddle, true);
          }
          else
          {
            compositeSessionController.SetTimebase(LivePausedDataRange, true);
          }
        }
        else
        {
          // First zoom since pausing: it starts from the session's current timebase and stores the
          // clamped result as the paused range.
          var calculatedZoomTimebase = compositeSessionController.CalculateZoomTimebase(isMouseZoom, false, zoomIn);
          LivePausedDataRange = compositeSessionController.GetValidRange(calculatedZoomTimebase.Start, calculatedZoomTimebase.End, true);
          compositeSessionController.SetTimebase(LivePausedDataRange, true);
        }
      }
    }

    /// <summary>
    ///   Defines the action occurring upon a zoom redo.
    /// </summary>
    public void RedoZoomBox() {
      // A redraw is queued so the restored zoom shows.
      ZoomBoxController.RedoZoomBox();
      Invalidate();
    }

    /// <summary>
    /// Removes the set from each consumer, starting with the best-fit renderer. TryGetValue lets an
    /// identifier that was never added pass through without throwing, and the colour handler is
    /// detached only for a set that was registered.
    /// </summary>
    public void RemoveDisplaySet(Guid instanceIdentifier) {
      BestFitLineRenderer.RemoveDisplaySetBestFitRenderDetails(instanceIdentifier);
      DataSetController.RemoveDisplaySet(instanceIdentifier);
      AxisRenderer.RemoveDisplaySet(instanceIdentifier);
      LimitsRenderer.RemoveDisplaySet(instanceIdentifier);
      Renderer.RemoveDisplaySet(instanceIdentifier);
      IScatterplotDisplaySet displaySet;
      if (addedParameterDisplaySetInstanceIdentifiers.TryGetValue(instanceIdentifier, out displaySet)) {
        addedParameterDisplaySetInstanceIdentifiers.Remove(instanceIdentifier);
        displaySet.ColorChanged -= HandleColorChanged;
      }
      Invalidate();
    }

    /// <summary>
    /// Remove the best fit lines for a given display set that are rendered on the scatterplot.
    /// </summary>
    /// <param name="instanceIdentifier">display set guid</param>
    /// <param name="parameterSetRemoved">Remove the corresponding best fit parameter set for this display set. This
    /// can be done when the parameter set is removed from the display set in general (i.e. its no longer plottable).</param>
    public void RemoveDisplaySetBestFitLines(Guid instanceIdentifier, bool parameterSetRemoved) {
      // Removes the best-fit results and their render details. The best-fit definitions stay in
      // DisplayModel unless parameterSetRemoved is true; SetVisibleForPlot passes false when it
      // hides a plot.
      DataSetController.RemoveDisplaySetBestFitLineResultSets(instanceIdentifier);
      BestFitLineRenderer.RemoveDisplaySetBestFitRenderDetails(instanceIdentifier);
      if (parameterSetRemoved) {
        DisplayModel.RemoveDisplaySetBestFitLines(instanceIdentifier);
      }
    }

    /// <summary>
    /// Removes the set from the axes only; the set stays in the renderers, the controller and the
    /// registration dictionary.
    /// </summary>
    public void RemoveDisplaySetFromAxisRenderer(Guid instanceIdentifier) {
      AxisRenderer.RemoveDisplaySet(instanceIdentifier);
    }

    public void RemoveDisplaySets(IEnumerable<Guid> instanceIdentifiers) {
      foreach (Guid identifier in instanceIdentifiers) {
        RemoveDisplaySet(identifier);
      }
    }

    /// <summary>
    /// Same sequence as Autoscale, except that the renderer resets its scaling with the parameter
    /// set provider.
    /// </summary>
    public void ResetAutoscale() {
      if (conversions == null) {
        return;
      }
      Renderer.ResetAutoscale(parameterSetProvider);
      DataSetController.UpdateScatterplotsForAllDisplaySets();
      AxisRenderer.Reset();
      Invalidate();
    }

    public void SetCurrentSession(ICompositeSessionController sessionController) {
      // Clears scene state through the base Reset and queues a redraw.
      Reset();
      Invalidate();
    }

    public void SetCurrentZoomLevel(IZoomItem zoomItem) {
      // Setting CurrentZoom on the controller is expected to raise ZoomChanged, which
      // HandleZoomChanged passes on as ZoomLevelChanged.
      ZoomBoxController.CurrentZoom = zoomItem;
    }

    /// <summary>
    /// Returns whether the cursor is now hidden, the inverse of the argument: passing true returns
    /// false.
    /// </summary>
    public bool SetCursorVisibility(bool visible) {
      cursorHidden = !visible;
      UpdateCursor();
      Invalidate();
      return cursorHidden;
    }

    public void SetLivePrivateInterval(long interval) {
      // Sets the live interval directly, without raising LivePrivateIntervalChanged.
      livePrivateInterval = interval;
    }

    public void SetReferenceCursorPoint(long value) {
      Renderer.ReferenceCursorDataPoint = value;
      Invalidate();
    }

    public void SetReferenceCursorState(bool enabled) {
      Renderer.ReferenceCursorEnabled = enabled;
      Invalidate();
    }

    /// <summary>
    /// Passing true takes a snapshot of the currently invisible plots and shows them. Passing false
    /// hides that same snapshot again, even if visibility changed in between.
    /// </summary>
    public void SetShowHiddenPlots(bool showHiddenPlots) {
      if (showHiddenPlots) {
        hiddenPlots = DisplayModel.Scatterplots
          .Where(p => !p.Visible)
          .ToList();
      }
      foreach (var scatterplot in hiddenPlots) {
        SetVisibleForPlot(scatterplot, showHiddenPlots);
      }
    }

    /// <summary>
    ///   Defines the action occurring upon a change in the zoom box mode state.
    /// </summary>
    /// <param name="newZoomBoxActive">The new zoom box state.</param>
    public void SetZoomBoxModeActiveStatus(ZoomBoxState newZoomBoxActive) {
      // Maps the external zoom-box mode onto the interaction mode. An active state enters ZoomBox
      // only from None or MouseOverGraph, so axis hovering or reference-line dragging is not
      // interrupted. Inactive leaves ZoomBox for None, and Started while a box is being drawn
      // commits that box.
      zoomBoxState = newZoomBoxActive;
      if (zoomBoxState != ZoomBoxState.Inactive) {
        if (InteractionMode == InteractionMode.None || InteractionMode == InteractionMode.MouseOverGraph) {
          InteractionMode = InteractionMode.ZoomBox;
          return;
        }
      }
      if (zoomBoxState == ZoomBoxState.Inactive && InteractionMode == InteractionMode.ZoomBox) {
        InteractionMode = InteractionMode.None;
      } else if (zoomBoxState == ZoomBoxState.Started && InteractionMode == InteractionMode.ZoomingWithZoomBox) {
        // EndZoomPosition holds the box's last pointer position, so the box is closed there.
        UpdateZoomBoxPosition(EndZoomPosition);
        // Passes false, so the box being drawn is applied as a zoom rather than discarded.
        EndZoomBox(false);
      }
    }

    public void ToggleReferenceLinePlacer(bool show) {
      if (show) {
        ReferenceLinePlacer.Open();
      } else {
        ReferenceLinePlacer.Close();
      }
    }

    /// <summary>
    /// Toggles the visibility of the selected scatterplot.
    /// </summary>
    public void ToggleSelectedScatterplotVisibility() {
      // With nothing selected the toggle does nothing and queues no redraw.
      var selectedScatterplot = DisplayModel.SelectedScatterplot;
      if (selectedScatterplot == null) {
        return;
      }

      SetVisibleForPlot(selectedScatterplot, !selectedScatterplot.Visible);
      Invalidate();
    }

    /// <summary>
    /// Hit-tests an axis, chooses the clicked parameter on it, then returns the parameter set that
    /// owns that parameter. Returns false when no axis is hit or no owning set is found.
    /// </summary>
    public bool TryGetClickedAxisParameter(Point point, out ParameterSetModel parameterSetModel) {
      var dataPoint = conversions.WpfToData(point);
      IScatterplotAxis axis = AxisRenderer.GetAxisItemAtPositionOrDefault(dataPoint);
      if (axis != null) {
        var parameter = GetClickedParameter(dataPoint, axis);
        parameterSetModel = parameterSetProvider.GetParentParameterSetController(parameter)?.Model;
        return parameterSetModel != null;
      }
      parameterSetModel = null;
      return false;
    }

    public void UndoAllZooms() {
      ZoomBoxController.UndoAllZooms();
      Invalidate();
      // A box still being drawn is cancelled so it does not stay open after the zoom history has
      // been reset.
      if (InteractionMode == InteractionMode.ZoomingWithZoomBox) {
        EndZoomBox(true);
      }
    }

    /// <summary>
    ///   Defines the action occurring upon a zoom un-do.
    /// </summary>
    public void UndoZoomBox() {
      ZoomBoxController.UndoZoomBox();
      Invalidate();
      // Same as UndoAllZooms: after stepping back, an open zoom box is cancelled, not committed.
      if (InteractionMode == InteractionMode.ZoomingWithZoomBox) {
        EndZoomBox(true);
      }
    }

    public void UpdateBackgroundColor(AtlasColor backgroundColor) {
      this.Background.Color = backgroundColor;
      // Reference lines use a contrasting shade of the background, so they change colour whenever
      // the background does.
      ReferenceLinePlacer.Color = backgroundColor.GetContrastShade();
      Invalidate();
    }

    /// <summary>
    /// The display model gets the new collection first. Both controllers then drop render details
    /// for sets missing from it, and only then is every scatterplot recomputed, so removed lines
    /// are not drawn again.
    /// </summary>
    public void UpdateBestFitLineParameterSetCollection(IList<IBestFitLineParameterSet> bestFitLineParameterSets) {
      DisplayModel.UpdateBestFitLineParameterSetCollection(bestFitLineParameterSets);
      DataSetController.RemoveDeletedBestFitLineRenderDetails(bestFitLineParameterSets);
      BestFitLineRenderer.RemoveDeletedBestFitLineRenderDetails(bestFitLineParameterSets);
      DataSetController.UpdateScatterplotsForAllDisplaySets();
    }

    /// <summary>
    /// Applies the current scatterplot graph custom size.
    /// </summary>
    /// <param name="size">The size of the custom grid lines.</param> 
    public void UpdateCustomGridSize(int size) {
      // Grid settings applied before the grid exists are ignored, and no redraw is queued.
      if (Grid != null) {
        Grid.CustomGridSize = size;
        Invalidate();
      }
    }

    /// <summary>
    /// Applies the display limit to a given scatterplot.
    /// </summary>
    public void UpdateDisplayLimits(Guid instanceIdentifier) {
      LimitsRenderer.ApplyDisplayLimit(instanceIdentifier);
    }

    /// <summary>
    /// Updates a displaysets temporal data. Used when the opacity of a plot changes.
    /// </summary>
    /// <param name="instanceIdentifier">Display Set Identifier.</param>
    public void UpdateDisplaySetDataResult(Guid instanceIdentifier) {
      DataSetController.UpdateScatterplotForDisplaySet(instanceIdentifier);
      Invalidate();
    }

    /// <summary>
    /// Applies the current scatterplot graph grid-lines.
    /// </summary>
    /// <param name="lines">The setting for the grid-lines.</param> 
    public void UpdateGridLines(GridLines lines) {
      if (Grid != null) {
        Grid.Lines = lines;
        Invalidate();
      }
    }
    /// <summary>
    /// Applies the current scatterplot graph grid size.
    /// </summary>
    /// <param name="size">The size of the grid lines.</param>
    public void UpdateGridSize(GridSize size) {
      if (Grid != null) {
        Grid.Size = size;
        Invalidate();
      }
    }

    /// <summary>
    /// Update the limits for a given display set.
    /// </summary>
    /// <param name="instanceIdentifier">Scatterplot display set instance identifier.</param>
    public void UpdateLimits(Guid instanceIdentifier) {
      // Axis limits are rebuilt before the display limit is applied and the data is recomputed, so
      // both later steps see the new limits.
      AxisRenderer.RebuildDisplaySetAxisLimits(instanceIdentifier);
      UpdateDisplayLimits(instanceIdentifier);
      UpdateDisplaySetDataResult(instanceIdentifier);
    }

    public void UpdatePoint(long point) {
      timelineViewController.SetPoint(point);
      Invalidate();
    }

    public void UpdateRange(long start, long end) {
      timelineViewController.SetRange(start, end);
      Invalidate();
    }

    /// <summary>
    /// Called once per frame. The timeline is updated before the signal queue is drained, so any
    /// invalidation this frame renders the updated timeline.
    /// </summary>
    public void Update(TimeSpan elapsedTime) {
      timelineViewController.Update();
      ProcessSignalQueue();
    }
    /// <summary>
    /// Event that defines the action performed when the live session is paused and zooming is done.
    /// </summary>
    public void LiveZoomPause() {
      // Pauses the panner in every case, but fixes a paused window only when the primary session
      // is Live. Example: a timebase of 5,000–9,000 with no interval set gives an interval of
      // 4,000 and a paused range of 5,000–9,000.
      compositeSessionContainerController.PausePanner();
      if (compositeSessionContainerController.PrimaryCompositeSession.State == SessionState.Live) {
        var liveCompositeSessionController = compositeSessionContainerController.PrimaryCompositeSession;
        if (livePrivateInterval == 0) {
          livePrivateInterval = liveCompositeSessionController.Timebase.End - liveCompositeSessionController.Timebase.Start;
        }
        var liveStartTime = liveCompositeSessionController.Timebase.End - livePrivateInterval;
        LivePausedDataRange = new DataRange(liveStartTime, liveCompositeSessionController.Timebase.End);
        LivePausedTimebaseChanged?.Invoke(this, new TimebaseChangedEventArgs(LivePausedDataRange, liveCompositeSessionController));
        // The timebase is set to the paused range after listeners have received it through
        // LivePausedTimebaseChanged.
        liveCompositeSessionController.SetTimebase(LivePausedDataRange.Start, LivePausedDataRange.End, true);
      }
    }

    /// <summary>
    /// Event that defines the action performed when the zoom operation when live is resumed.
    /// </summary>
    public void LiveZoomResume() {
      compositeSessionContainerController.PlayPanner();
      // Clearing the paused range makes the next paused LiveZoom take its first-zoom branch.
      LivePausedDataRange = null;
    }

    /// <summary>
    /// Updates the font size and type based on the client details.
    /// </summary>
    /// <param name="clientDetails">Tracks the clients display details.</param>
    public void UpdateFont(ClientDetails clientDetails) {
      // Font size grows with the client's height and width. Each dimension gives 5 + (size − 300)
      // × 0.015, clamped to 5..8, and the smaller of the two results is used. Example: height 400
      // gives 6.5 and width 900 gives 14 clamped to 8, so the size is 6.5; any dimension of 300 or
      // less gives 5, and 500 or more gives 8.
      double fontSize = 3D;
      double dX = fontSize / (0.5D * 400.0D);
      double dY = fontSize / (0.5D * 400.0D);
      double fontSizeFromHeight = Math.Max(5, Math.Min((clientDetails.Height - 300.0D) * dY + 5.0D, 8.0D));
      double fontSizeFromWidth = Math.Max(5, Math.Min((clientDetails.Width - 300.0D) * dX + 5.0D, 8.0D));
      double fontSizeValue = Math.Min(fontSizeFromHeight, fontSizeFromWidth);

      var currentFont = GraphicsFactory.CreateFont("monotype.com", fontSizeValue);
      // A new font is kept, and FontChanged raised, only when it differs from the current font, so
      // calling this on every render costs no extra events.
      if (Font == null || !Font.Equals(currentFont)) {
        Font = currentFont;
        Font.UpdateHeight(clientDetails);
        // Text for hidden plots uses the same font with a strikethrough, and is rebuilt whenever
        // the main font changes so the two stay in step.
        HiddenTextFont = GraphicsFactory.CreateFont(Font.Family, Font.Style, Font.Weight, Font.Stretch, fontSizeValue, GraphicsFontTextDecoration.Strikethrough);
        HiddenTextFont.UpdateHeight(clientDetails);
        // The event is raised with a null sender.
        FontChanged?.Invoke(null, new FontSizeChangedEventArgs { NewFontSize = fontSizeValue });
      }
    }
    
    /// <summary>
    /// Unsubscribes before disposing the data-set controller so that no handler runs against a
    /// disposed item. Any exception is logged, so base disposal still runs.
    /// </summary>
    protected override void OnDisposeManagedResources() {
      try {
        UnsubscribeFromGraphicsItemEvents();
        DataSetController.Dispose();
        DataSetController = null;
        ZoomBoxController = null;
      } catch (Exception e) {
        Logger.Error("Exception in Scatterplot Dispose", e);
      }
      base.OnDisposeManagedResources();
    }

    protected override void OnInitialise() {
      // The configured rate is converted to a period and used as both the normal and the maximum
      // interval.
      TimeSpan refreshInternal = DisplayRefreshUpdateRateInHz.ConvertToTimeSpan();
      GraphicsRenderer.UpdateInterval = refreshInternal;
      GraphicsRenderer.MaximumUpdateInterval = refreshInternal;
    }

    protected override bool OnInvalidate() {
      // Invalidation is only queued here. ProcessSignalQueue merges every request made within one
      // frame into a single renderer invalidation.
      signalQueue.Enqueue(new InvalidateGraphics());
      return true;
    }

    /// <summary>
    /// Runs on a pool thread. It records the press location for drag-and-drop comparison, handles
    /// an axis double-click first, then pauses or resumes live panning, and finally acts according
    /// to the interaction mode.
    /// </summary>
    protected void OnMouseDown(Point position, PointF dataPosition, IGraphicsMouseButtonEventState buttonState) {
      if (compositeSessionContainerController == null) {
        return;
      }
      LastMouseDownLocation = position;
      // ClickCount of exactly 2 counts as a double-click; a third click does not.
      var mouseDoubleClick = buttonState.ClickCount == 2;

      if (mouseDoubleClick && (buttonState.ChangedButton == GraphicsMouseButton.Left) && currentMouseOverAxisItem != null) {
        if (currentMouseOverAxisItem != null) {
          InteractionMode = InteractionMode.DoubleClickActiveParameter;
          var clickedParameter = GetClickedParameter(dataPosition, currentMouseOverAxisItem);
          // When the click position matches no single parameter on a multi-parameter axis, every
          // parameter on that axis is reported.
          if (clickedParameter == null) {
            OnAxisDoubleClicked(currentMouseOverAxisItem.Parameters.Select(x => x.InstanceIdentifier));
          } else {
            OnAxisDoubleClicked(new[] { clickedParameter.InstanceIdentifier });
          }
        }
        return;
      }

      // While live and panning an interval or recording, any press pauses the panner. While
      // paused, only a double-click resumes it.
      if (compositeSessionContainerController?.PrimaryCompositeSession?.State == SessionState.Live) {
        var panningState = compositeSessionContainerController.PannerState();
        if (panningState == PanningState.RuleRecording || panningState == PanningState.Interval) {
          LiveZoomPause();
        } else if (compositeSessionContainerController.PannerState() == PanningState.Paused && mouseDoubleClick) {
          LiveZoomResume();
        }
      }

      switch (InteractionMode) {
        case InteractionMode.None:
          // In idle mode, only a left press inside the border moves the cursor, so presses on axes
          // or margins do not.
          if (buttonState.LeftButton == GraphicsMouseButtonState.Pressed && DisplayBorder.Contains(dataPosition)) {
            Cursor.OnMouseDown(dataPosition);
          }
          break;
        case InteractionMode.ZoomBox:
          if (buttonState.LeftButton == GraphicsMouseButtonState.Pressed) {
            StartZoomBox(dataPosition, buttonState.ChangedButton);
          }
          break;
        case InteractionMode.ZoomingWithZoomBox:
          // Either button press during an active zoom box cancels it.
          if (buttonState.LeftButton == GraphicsMouseButtonState.Pressed || buttonState.RightButton == GraphicsMouseButtonState.Pressed) {
            EndZoomBox(true);
          }
          break;
        case InteractionMode.DraggingReferenceLine:
          if (buttonState.LeftButton == GraphicsMouseButtonState.Pressed) {
            // Pressing over a reference-line handle starts the drag; moves then update the handle
            // until mouse-up.
            isDraggingReferenceLine = true;
          }
          break;
      }
    }

    protected void OnMouseEnter(IGraphicsMouseEventState e) {
      // Mouse-enter is passed only to the cursor value display.
      CursorValue.OnMouseEnter();
    }

    protected void OnMouseLeave(IGraphicsMouseEventState eventState) {
      if(Cursor != null) { // Seems to be a rare situation where the Cursor is null due to the display rendering being disposed before OnMouseLeave is called
        Cursor.OnMouseLeave(eventState);
        CursorValue.OnMouseLeave();
      }
      // Leaving the display while a reference-line handle is hovered or dragged returns to idle,
      // so the drag does not carry on when the pointer comes back.
      if(InteractionMode == InteractionMode.DraggingReferenceLine) {
        InteractionMode = InteractionMode.None;
        isDraggingReferenceLine = false;
      }
    }

    /// <summary>
    /// Handles the current mode first. None, ZoomBox without a right-button drag, and the other
    /// modes fall through to the axis hit test at the end, which decides between MouseOverAxis and
    /// None.
    /// </summary>
    protected void OnMouseMove(Point position, PointF dataPosition, IGraphicsMouseEventState eventState) {
      switch (InteractionMode) {
        case InteractionMode.None:
          var leftMouseButtonState = eventState.LeftButton == GraphicsMouseButtonState.Pressed;
          Cursor.OnMouseMove(dataPosition, leftMouseButtonState);
          CursorValue.OnMouseMove(dataPosition);
          // Shift with left drag, or right drag, opens a zoom box only after the drag threshold is
          // passed; returning early keeps the mode from being reset below.
          if (leftMouseButtonState && eventState.IsShiftPressed) {
            DelayStartZoomBox(position, dataPosition, GraphicsMouseButton.Left);
            return;
          } else if(eventState.RightButton == GraphicsMouseButtonState.Pressed) {
            DelayStartZoomBox(position, dataPosition, GraphicsMouseButton.Right);
            return;
          } else if(ReferenceLinePlacer.IsActive && ReferenceLinePlacer.HasActiveHandle(dataPosition)) {
            InteractionMode = InteractionMode.DraggingReferenceLine;
            return;
          }
          break;
        case InteractionMode.ZoomBox:
          if(eventState.RightButton == GraphicsMouseButtonState.Pressed) {
            StartZoomBox(dataPosition, GraphicsMouseButton.Right);
            return;
          }
          break;
        case InteractionMode.ZoomingWithZoomBox:
          UpdateZoomBoxPosition(dataPosition);
          return;
        case InteractionMode.DraggingReferenceLine: {
          if(isDraggingReferenceLine) {
            ReferenceLinePlacer.UpdateActiveHandle(dataPosition);
          } else {
            // Without a drag in progress, moving off the handle returns to idle.
            if(!ReferenceLinePlacer.HasActiveHandle(dataPosition)) {
              InteractionMode = InteractionMode.None;
            }
          }
          return;
        }
      }
      var axis = AxisRenderer.GetAxisItemAtPositionOrDefault(dataPosition);
      // Saved for OnMouseDown, which uses it to detect a double-click on an axis.
      currentMouseOverAxisItem = axis;
      // ZoomBox mode is kept while hovering so that the mode set by SetZoomBoxModeActiveStatus
      // survives ordinary moves.
      if (InteractionMode == InteractionMode.ZoomBox) {
        return;
      }
      if (axis != null) {
        InteractionMode = InteractionMode.MouseOverAxis;
        return;
      }
      InteractionMode = InteractionMode.None;
    }

    protected void OnMouseUp(Point position, PointF dataPosition, IGraphicsMouseButtonEventState buttonState) {
      // The axis renderer receives every release, whatever the mode or the button.
      AxisRenderer.OnLeftMouseUp(dataPosition);
      // Clearing the delayed-zoom flag means each new drag must pass the threshold again from a
      // fresh anchor.
      hasDelayZoomStarted = false;
      switch (InteractionMode) {
        case InteractionMode.None:
        case InteractionMode.ZoomBox: {
          // A left release with the right button up goes to the cursor. A right release requests
          // the context menu. Either way the mode falls back to None, which also ends ZoomBox
          // mode.
          if (buttonState.ChangedButton == GraphicsMouseButton.Left && buttonState.RightButton == GraphicsMouseButtonState.Released) {
            Cursor.OnMouseUp(dataPosition);
          }else if(buttonState.ChangedButton == GraphicsMouseButton.Right && buttonState.RightButton == GraphicsMouseButtonState.Released) {
            ContextMenuRequested?.Invoke(this, true);
          }
          InteractionMode = InteractionMode.None;
        }
          break;
        case InteractionMode.ZoomingWithZoomBox:
          // Only releasing the button that opened the box commits it; releasing the other button
          // leaves the box open.
          if (buttonState.ChangedButton == zoomBoxTriggeringMouseButton) {
            EndZoomBox(false);
          }
          break;
        case InteractionMode.DoubleClickActiveParameter:
          InteractionMode = InteractionMode.MouseOverAxis;
          break;
        case InteractionMode.MouseOverAxis:
          InteractionMode = InteractionMode.MouseOverAxis;
          if (buttonState.ChangedButton == GraphicsMouseButton.Left && AxisRenderer.Enabled) {
            // An axis click counts only when the data Y is below the border's Bottom value or the
            // data X is below its Left value.
            if (dataPosition.Y < DisplayBorder.Bottom || dataPosition.X < DisplayBorder.Left) {
              CheckAxisClicked(dataPosition, buttonState);
            }
          }
          break;
        case InteractionMode.DraggingReferenceLine:
          if(isDraggingReferenceLine) {
            ReferenceLinePlacer.UpdateActiveHandle(dataPosition);
            isDraggingReferenceLine = false;
          }
          break;
        default:
          Invalidate();
          break;
      }
    }

    protected void OnMouseWheel(Point position, PointF dataPosition, IGraphicsMouseWheelEventState buttonState) {
      // The wheel does nothing until the cursor has a crosshair data point.
      var cursorDataPoint = Cursor.CrosshairDataPoint;
      var session = compositeSessionContainerController;
      if (cursorDataPoint == null) {
        return;
      }
      if (session?.PrimaryCompositeSession?.State == SessionState.Live) {
        // A delta of zero counts as zooming in.
        var zoomin = buttonState.Delta >= 0;
        LiveZoom(true, zoomin);
      } else {
        // Outside a live session, the wheel zooms the time range around the crosshair's timestamp
        // by the raw delta.
        RangeZoomController.ZoomRangeAroundTimelineValue(cursorDataPoint.Timestamp, buttonState.Delta, null);
      }
    }
    
    protected override void OnResetCaches() {
      base.OnResetCaches();
      // The base caches are cleared before the data-set controller's caches.
      DataSetController.ResetCaches();
    }

    protected override bool OnSetClientDetails(ClientDetails clientDetails) {
      // A new conversion object is built for each client-details change and given to every item
      // that implements IGraphicsItemConversions, so input and drawing use the same mapping. Input
      // handlers stay inactive until this has run once.
      conversions = new GraphicsConversions(clientDetails);
      foreach (var graphicsItem in GraphicsItems.OfType<IGraphicsItemConversions>()) {
        graphicsItem.Conversions = conversions;
      }
      UpdateFont(clientDetails);
      return false;
    }

    protected override RenderType OnUpdateGraphics(IGraphics graphics) {
      // The font is rechecked on every render because client details can change between renders;
      // UpdateFont replaces it only when the size differs.
      UpdateFont(graphics.ClientDetails);
      return base.OnUpdateGraphics(graphics);
    }

    /// <summary>
    ///   Used to attempt the execution of a graphicsEvent while catching any Exceptions that may result.
    /// </summary>
    /// <param name="operation">The operation to attempt to execute.</param>
    /// <param name="caller">The name of the function being completed.</param>
    private void CatchExceptions(Action operation, [CallerMemberName] string caller = "") {
      try {
        operation();
      } catch (Exception e) {
        // The caller label identifies the failing handler in the log; the exception does not
        // propagate.
        Logger.Error("Exception in Scatterplot " + caller, e);
      }
    }

    private void CheckAxisClicked(PointF dataPosition, IGraphicsMouseButtonEventState buttonState) {
      // A double-click on an axis reports all of its parameters. A single click reports one only
      // when GetClickedParameter identifies one.
      var mouseDoubleClick = buttonState.ClickCount == 2;

      IScatterplotAxis axis;
      if (AxisRenderer.CheckAxisClicked(dataPosition, out axis)) {
        if (mouseDoubleClick) {
          OnAxisDoubleClicked(axis.Parameters.Select(x => x.InstanceIdentifier));
        } else {
          var parameter = GetClickedParameter(dataPosition, axis);
          if (parameter != null) {
            OnAxisClicked(parameter.InstanceIdentifier);
          }
        }
      }
    }

    /// <summary>
    /// Creation order matters: later items take earlier ones as constructor arguments. The border
    /// comes first, the zoom history is shared by the zoom-box controller and the zoom level
    /// indicator, and the data-set controller is created before the cursor and renderers that read
    /// from it.
    /// </summary>
    private void CreateGraphicsItems() {
      DisplayModel = new ScatterplotDisplayModel(Logger);
      DisplayBorder = graphicsItemFactory.CreateBorder(this);
      // Layers set here: background 0, limits 1, cursor 2, border 3; the other items keep the
      // factory's default layer.
      DisplayBorder.Layer = 3;
      Background = graphicsItemFactory.CreateBackground(this);
      Background.Layer = 0;
      ZoomBox = graphicsItemFactory.CreateScatterplotZoomBox(this, DisplayBorder);
      IZoomHistoryManager zoomHistory = graphicsItemFactory.CreateZoomHistoryManager();
      ZoomBoxController = graphicsItemFactory.CreateScatterplotZoomBoxController(DisplayBorder, ZoomBox, zoomHistory);
      DataSetController = dataSetControllerFactory.Create(DisplayBorder, DisplayModel, ZoomBoxController, bestFitFactory);
      Grid = graphicsItemFactory.CreateScatterplotGrid(this, DisplayBorder);
      Cursor = graphicsItemFactory.CreateScatterplotCursor(this, DisplayBorder, DataSetController, DisplayModel, timelineViewController);
      Cursor.Layer = 2;
      AxisRenderer = graphicsItemFactory.CreateScatterplotAxisRenderer(this, DisplayBorder, DisplayModel, Grid, Cursor, ZoomBoxController, GraphicsFactory);
      Renderer = graphicsItemFactory.CreateScatterplotRenderer(this, DisplayBorder, DisplayModel, DataSetController, timelineViewController, GraphicsFactory);
      CursorValue = graphicsItemFactory.CreateScatterplotCursorValue(this, Cursor, AxisRenderer, DisplayBorder);
      RangeZoomController = graphicsItemFactory.CreateRangeZoomController(this, timelineViewController);
      ZoomLevelIndicator = graphicsItemFactory.CreateScatterplotZoomLevelIndicator(this, DisplayBorder, ZoomBoxController, zoomHistory);
      LimitsRenderer = graphicsItemFactory.CreateScatterplotLimitsRenderer(this, DisplayBorder, ZoomBoxController);
      LimitsRenderer.Layer = 1;
      BestFitLineRenderer = graphicsItemFactory.CreateScatterplotBestFitLineRenderer(this, DisplayBorder, DisplayModel, DataSetController);
      ReferenceLinePlacer = graphicsItemFactory.CreateReferenceLinePlacer(this, DisplayBorder);

      // Adds items to the GraphicsBeingRendered
      AddGraphicsItem(Background);
      AddGraphicsItem(Grid);
      AddGraphicsItem(DisplayBorder);
      AddGraphicsItem(AxisRenderer);
      AddGraphicsItem(Renderer);
      AddGraphicsItem(Cursor);
      AddGraphicsItem(CursorValue);
      AddGraphicsItem(ZoomBox);
      AddGraphicsItem(RangeZoomController);
      AddGraphicsItem(ZoomLevelIndicator);
      AddGraphicsItem(LimitsRenderer);
      AddGraphicsItem(BestFitLineRenderer);
      AddGraphicsItem(ReferenceLinePlacer);

      DisplayBorder.Color = AtlasColors.White;

      // Subscribing only after every item exists ensures each handler's target is set.
      // UpdateCursor then applies the initial visibility, which is shown because cursorHidden
      // starts false.
      SubscribeToGraphicsItemEvents();
      UpdateCursor();
    }

    /// <summary>
    /// The first call only saves the anchor. Later calls start the box, at the saved anchor, once
    /// the pointer has moved past the system drag distance on either axis, and then stretch it to
    /// the current point. Example with a threshold of 4: anchor (100,100), then (103,102) does
    /// nothing and (106,100) starts the box.
    /// </summary>
    private void DelayStartZoomBox(Point position, PointF dataPosition, GraphicsMouseButton triggeringMouseButton) {
      if (!hasDelayZoomStarted) {
        delayZoomDragPosition = position;
        delayZoomDragDataPosition = dataPosition;
        delayZoomDragMouseButton = triggeringMouseButton;
        hasDelayZoomStarted = true;
        return;
      }
      var start = position - delayZoomDragPosition;
      if (Math.Abs(start.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(start.Y) > SystemParameters.MinimumVerticalDragDistance) {
        StartZoomBox(delayZoomDragDataPosition, delayZoomDragMouseButton);
        UpdateZoomBoxPosition(dataPosition);
      }
    }

    private void EndZoomBox(bool cancel) {
      // The controller applies or discards the box first. The mode and the delayed-zoom flag are
      // then reset so the next drag starts from scratch.
      ZoomBoxController.EndZoomBox(cancel);
      InteractionMode = InteractionMode.None;
      hasDelayZoomStarted = false;
    }

    private IParameterController GetClickedParameter(PointF dataPosition, IScatterplotAxis axis) {
      // With one parameter on the axis it is returned wherever the click landed on the axis.
      if (axis.Parameters.Count == 1) {
        return axis.Parameters[0];
      }
      // Label bounds are matched by index only when there is one per parameter; otherwise null is
      // returned and callers treat the click as covering the whole axis.
      if (axis.Parameters.Count == axis.LabelTextBounds.Length) {
        for (int i = 0; i < axis.Parameters.Count; i++) {
          var bounds = axis.LabelTextBounds[i];
          if (bounds.Contains(dataPosition)) {
            return axis.Parameters[i];
          }
        }
      }
      return null;
    }

    private void HandleAxisRendererUpdated(object sender, EventArgs e) {
      // Reference lines are redrawn after each axis update so they follow the new axis scale.
      BestFitLineRenderer.RedrawReferenceLines();
    }

    private void HandleCanRedoZoomChanged(object sender, ZoomCapabilityChangedEventArgs e) {
      CanRedoZoomChanged?.Invoke(this, e);
    }

    private void HandleCanUndoZoomChanged(object sender, ZoomCapabilityChangedEventArgs e) {
      CanUndoZoomChanged?.Invoke(this, e);
    }

    private void HandleColorChanged(object sender, EventArgs e) {
      var displaySet = (IScatterplotDisplaySet)sender;
      UpdateDisplaySetDataResult(displaySet.InstanceIdentifier);
    }

    private void HandleDisplayBorderUpdated(object sender, EventArgs eventArgs) {
      // The border's ActualWidth is reported as the sample count.
      SampleCountChanged?.Invoke(this, DisplayBorder.ActualWidth);
    }
    private void HandleLivePrivateIntervalChanged(long value) {
      LivePrivateIntervalChanged?.Invoke(this, value);
    }

    private void HandlePointChanged(object sender, long point) {
      PointChanged?.Invoke(this, point);
    }

    private void HandleSelectedScatterplotChanged(object sender, SelectedScatterplotChangedEventArgs e) {
      SelectedScatterplotChanged?.Invoke(this, e);
    }

    private void HandleTimebaseChanged(object sender, TimebaseAndPointChangedEventArgs args) {
      TimebaseChanged?.Invoke(this, args);
    }

    private void HandleZoomChanged(object sender, EventArgs e) {
      // The event carries the controller's current zoom item, read when ZoomChanged fires.
      ZoomLevelChanged?.Invoke(this, new ZoomLevelChangedEventArgs(ZoomBoxController.CurrentZoom));
    }

    private void OnAxisClicked(Guid parameterInstanceIdentifier) {
      AxisClicked?.Invoke(this, parameterInstanceIdentifier);
    }

    private void OnAxisDoubleClicked(IEnumerable<Guid> parametersSelected) {
      AxisDoubleClicked?.Invoke(this, parametersSelected);
    }

    private void OnAxisParametersSwitched(Guid displaySetIdentifier)
    {
      // Listeners receive a one-element list holding the display set whose axes were swapped.
      AxisParametersSwitched?.Invoke(this, new List<Guid>{ displaySetIdentifier });
    }

    private void OnRenderingComplete(InvalidationStatus status) {
      // Queues another redraw after each completed render, so rendering repeats at the pace of
      // Update and the renderer's intervals.
      if (status == InvalidationStatus.Complete) {
       signalQueue.Enqueue(new InvalidateGraphics());
      }
    }

    private void OnSetInteractionMode() {
      InteractionModeChanged?.Invoke(this, InteractionMode);
    }

    /// <summary>
    ///   Process each scatterplot signal currently in the <see cref="Signals" /> queue.
    /// </summary>
    private void ProcessSignalQueue() {
      // Drains every queued signal at once. Any number of invalidations become one, interval
      // changes are applied in queue order so the last one wins, and only the last shutdown signal
      // is kept.
      bool shouldInvalidateGraphics = false;
      IsShutdownChanged isShutdownChanged = null;

      var signals = signalQueue.DequeueAllNew();
      var numberOfSignalsRead = signals.Count;
      for (int idx = 0; idx < numberOfSignalsRead; idx++) {
        var signal = signals[idx];

        // Since signals are typed and changed signals share a common type's event ID, continue to
        // use explicit if statements.
        var signalId = signal.SignalId;
        if (signalId == SignalIds.InvalidateGraphicsId) {
          shouldInvalidateGraphics = true;
        } else if (signalId == SignalIds.MaximumUpdateIntervalChangedId) {
          var e = (MaximumUpdateIntervalChanged)signal;
          displayRefreshMaximumUpdateInterval = e.MaximumUpdateInterval;
          GraphicsRenderer.MaximumUpdateInterval = displayRefreshMaximumUpdateInterval;
        } else if (signalId == SignalIds.IsShutdownChangedId) {
          isShutdownChanged = (IsShutdownChanged)signal;
        }
      }

      // A shutdown signal that matches the current state is ignored.
      if (isShutdownChanged != null && isShutdownChanged.IsShutdown != isShutdown) {
        if (isShutdownChanged.IsShutdown) {
          // Rendering is disabled at once, but while an invalidation is in progress the signal
          // goes back on the queue and the caches are not reset. The next Update tries again, and
          // any invalidation drained this frame is not issued.
          GraphicsRenderer.RendererEnabled = false;
          if (GraphicsRenderer.IsInvalidationInProgress) {
            signalQueue.Enqueue(isShutdownChanged);
            return;
          }
          ResetCaches();
          isShutdown = true;
        } else {
          GraphicsRenderer.RendererEnabled = true;
          isShutdown = false;
        }
      }
      // While shut down, queued invalidations are discarded.
      if (isShutdown) {
        return;
      }
      if (shouldInvalidateGraphics) {
        GraphicsRenderer.Invalidate(OnRenderingComplete);
      }
    }

    private void SetVisibleForPlot(IScatterplotRenderDetails scatterplot, bool plotVisible) {
      // Sets the plot's visibility, marks each non-null parameter controller hidden or shown to
      // match, and rebuilds the set's data. Hiding also removes its best-fit lines but keeps their
      // definitions in the model.
      scatterplot.Visible = plotVisible;
      foreach (var parameterController in scatterplot.DisplaySet.ParameterControllers.Where(parameterController => parameterController != null)) {
        parameterController.IsHidden = !scatterplot.Visible;
      }
      DataSetController.UpdateScatterplotForDisplaySet(scatterplot.DisplaySet.InstanceIdentifier);
      if (!scatterplot.Visible) {
        RemoveDisplaySetBestFitLines(scatterplot.DisplaySet.InstanceIdentifier, false);
      }
    }

    private void StartZoomBox(PointF dataPosition, GraphicsMouseButton triggeringMouseButton) {
      // Pausing the panner stops live data from moving the axes while the box is drawn.
      // EndZoomPosition is set so that a Started signal received right away closes the box at its
      // start point.
      compositeSessionContainerController?.PausePanner();
      EndZoomPosition = dataPosition;
      ZoomBoxController.StartZoomBox(dataPosition);
      InteractionMode = InteractionMode.ZoomingWithZoomBox;
      zoomBoxTriggeringMouseButton = triggeringMouseButton;
    }

    private void SubscribeToGraphicsItemEvents() {
      // Each subscription here has a matching removal in UnsubscribeFromGraphicsItemEvents; change
      // both together.
      AxisRenderer.Updated += HandleAxisRendererUpdated;
      DisplayModel.SelectedScatterplotChanged += HandleSelectedScatterplotChanged;
      DisplayBorder.Updated += HandleDisplayBorderUpdated;
      Cursor.PointChanged += HandlePointChanged;
      RangeZoomController.TimebaseChanged += HandleTimebaseChanged;
      ZoomBoxController.CanRedoZoomChanged += HandleCanRedoZoomChanged;
      ZoomBoxController.CanUndoZoomChanged += HandleCanUndoZoomChanged;
      ZoomBoxController.ZoomChanged += HandleZoomChanged;
    }

    private void UnsubscribeFromGraphicsItemEvents() {
      AxisRenderer.Updated -= HandleAxisRendererUpdated;
      DisplayModel.SelectedScatterplotChanged -= HandleSelectedScatterplotChanged;
      DisplayBorder.Updated -= HandleDisplayBorderUpdated;
      Cursor.PointChanged -= HandlePointChanged;
      RangeZoomController.TimebaseChanged -= HandleTimebaseChanged;
      ZoomBoxController.CanRedoZoomChanged -= HandleCanRedoZoomChanged;
      ZoomBoxController.CanUndoZoomChanged -= HandleCanUndoZoomChanged;
      ZoomBoxController.ZoomChanged -= HandleZoomChanged;
    }

    private void UpdateCursor() {
      // The cursor item's visibility is the inverse of cursorHidden.
      Cursor.Visible = !cursorHidden;
    }

    private void UpdateZoomBoxPosition(PointF dataPosition) {
      // The last position is kept so SetZoomBoxModeActiveStatus can close the box there without a
      // mouse event.
      EndZoomPosition = dataPosition;
      ZoomBoxController.UpdateZoomBoxPosition(dataPosition);
    }
  }
}
