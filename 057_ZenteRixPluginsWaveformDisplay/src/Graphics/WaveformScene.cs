/*
 * Owns the waveform's graphics items and runs redraws through a signal queue. Most public setters
 * enqueue signals or forward calls to an item instead of redrawing directly. Update copies
 * per-frame state into the shared update context and graphics context, then runs the queue. The
 * queue's post-update hook starts a redraw only when no redraw task is current. A redraw checks
 * the timebase and session, may sync legend data, fills a reused timebase data object from the
 * display cache, and invalidates every waveform item before asking the renderer to repaint.
 * Completion comes back as a queued signal tagged with the task id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Media;

using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Configuration;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using ZenteRix.Graphics.Api.Interfaces;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;
using ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    /// Every drawable part is an item created through the factory and registered with the base
    /// scene. Many members are one-line forwards to the item that owns that behaviour.
    /// </summary>
    internal sealed class WaveformScene : GraphicsSceneBase, IWaveformScene
    {
        private readonly IGraphicsContext graphicsContext;
        private readonly IGraphicsItemFactory graphicsItemFactory;
        /// <summary>
        /// Created in the constructor with only a post-update callback. Signals enqueued from any
        /// member are processed when Update calls this service's Update.
        /// </summary>
        private readonly UpdateLoop.Interfaces.ISignalQueueService<WaveformSceneUpdateContext> signalQueueService;
        private readonly IWaveformConfigurationService waveformConfigurationService;


        /// <summary>
        /// These item fields are assigned once in CreateGraphicsItems from the constructor, so
        /// members that forward to them work from construction on.
        /// </summary>
        private IBackground background;
        private IBorder border;
        private ICursorLines cursorLines;
        private ICursorText cursorText;
        /// <summary>
        /// This field is one of the view-model collaborators set only by SetFromViewModel, together
        /// with the parameter property cache, parameter set provider, session validator and
        /// timebase validator. They are null until then, and RedrawTheDisplay dereferences them.
        /// </summary>
        private Models.DisplayCache.IDisplayCache displayCache;
        private IEvents events;
        private IGradientCursor gradientCursor;
        private IGrid grid;
        private ILivePausedText livePausedText;
        private Models.ParameterPropertyCache.IParameterPropertyCache parameterPropertyCache;
        private IParameters parameters;
        private IParameterSetProvider parameterSetProvider;
        private IReferenceCursor referenceCursor;
        private ISessionValidator sessionValidator;
        private ITextLayer textLayer;
        private ITimebase timebase;
        private Models.XAxis.ITimebaseValidator timebaseValidator;
        /// <summary>
        /// Null until OnInitialise builds it from the renderer and graphics context. Update, the
        /// refresh-interval getter and OnSetClientDetails all dereference it, so they rely on
        /// initialisation having run first.
        /// </summary>
        private WaveformSceneUpdateContext updateContext;
        private IYScales yScales;
        private IZoomBox zoomBox;

        /// <summary>
        /// A single instance is reused across redraws. GetTimebaseDataForDisplay fills it in place,
        /// and it is disposed with the scene.
        /// </summary>
        public Models.DisplayCache.Models.IDisplayedAxisAndParameterData BoxedTimebaseData { get; } = new DisplayedAxisAndParameterData();
        /// <summary>
        /// Stays true until OnSetClientDetails first sees a non-zero width and height. The one-time
        /// configuration and initial clear happen only on that call.
        /// </summary>
        private bool isInitialUpdate = true;

        public WaveformScene(ILogger logger, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IGraphicsPresenter graphicsPresenter, IGraphicsFactory graphicsFactory, IGraphicsItemFactory graphicsItemFactory, IGraphicsContext graphicsContext, IWaveformConfigurationService waveformConfigurationService, IPerformanceSettingsProvider performanceSettingsProvider)
            : base(logger, dispatcherSchedulerProvider, graphicsPresenter, graphicsFactory, performanceSettingsProvider)
        {
            this.graphicsItemFactory = graphicsItemFactory;
            this.graphicsContext = graphicsContext;
            this.waveformConfigurationService = waveformConfigurationService;
            // Only the post-update hook is wired. That is the point where a pending redraw request
            // gets turned into an actual redraw.
            this.signalQueueService = new UpdateLoop.SignalQueueService<WaveformSceneUpdateContext>(
                onProcessSignal: null,
                onPreUpdate: null,
                onPostUpdate: this.OnPostUpdates,
                logger: logger);

            this.CreateGraphicsItems();
        }

        /// <summary>
        /// Subscriptions go straight through to the gradient cursor item, so handlers are attached
        /// to that item's own event and not to the scene.
        /// </summary>
        public event EventHandler<GradientCursorChangedEventArgs> GradientChanged
        {
            add
            {
                this.gradientCursor.GradientChanged += value;
            }
            remove
            {
                this.gradientCursor.GradientChanged -= value;
            }
        }

        public long CurrentValue => this.graphicsContext.CurrentValue;

        public short CursorPrecision => this.cursorText.CursorPrecision;

        /// <summary>
        /// The setter does not write the context. It enqueues a signal, so the change goes through
        /// the queue run by Update rather than applying at once.
        /// </summary>
        public TimeSpan DisplayRefreshMaximumUpdateInterval
        {
            get { return this.updateContext.DisplayRefreshMaximumUpdateInterval; }
            set { this.signalQueueService.Enqueue(new DisplayRefreshMaximumUpdateIntervalChanged(value)); }
        }

        public bool HideCursorWhenDraggingWaveformCursor { get; private set; }

        public bool IsInDragOffsetMode
        {
            get { return this.events.IsInDragOffsetMode; }
            set { this.events.IsInDragOffsetMode = value; }
        }

        public long MaxValue => this.graphicsContext.MaxValue;

        public long MinValue => this.graphicsContext.MinValue;

        public GraphicsRectangle ZoomExtents => this.zoomBox.ZoomExtents;

        /// <summary>
        /// Clearing is itself a queued signal, so it is ordered with the other signals rather than
        /// acting immediately.
        /// </summary>
        public void ClearPendingUpdates() => this.signalQueueService.Enqueue<ClearWaveformSceneQueue>();

        public void InitialiseGradientCursor() => this.gradientCursor.Initialise();

        public void MoveGradientCursor(GraphicsPoint graphicsPoint) => this.gradientCursor.Move(graphicsPoint);

        /// <summary>
        /// After the timebase takes the new lap markers, a non-clearing redraw without legend data
        /// is queued so the markers appear.
        /// </summary>
        public void NotifyLapCollectionHasChanged(Models.LapMarkers.LapMarkerPool lapMarkerPool, bool shouldShowLapMarkers)
        {
            this.timebase.UpdateLapMarkers(lapMarkerPool, shouldShowLapMarkers);
            this.InvalidateTheDisplay();
        }

        public void RefreshGradientCursor() => this.gradientCursor.Refresh();

        public void RegisterTraces(ITraceFinderConfiguration finder) => this.parameters.RegisterTraces(finder);

        public void ResetZoomBox() => this.zoomBox.ResetZoomBox();

        public void SetBackgroundImageVars(string imageFilePath, bool showImage, int offsetLeft, int offsetTop, ILogger logger, ISignalBus signalBus)
            => this.background.SetBackgroundImage(imageFilePath, showImage, offsetLeft, offsetTop, logger, signalBus);

        public void SetCursorPosition(int x, int y) => this.cursorLines.SetCursorPosition(x, y);

        public void SetCursorText(string text) => this.cursorText.SetCursorText(text);

        /// <summary>
        /// Supplies the collaborators RedrawTheDisplay needs. The timebase validator is also shared
        /// with the graphics context's x-axis interval and spacing helper, so both use the same
        /// validity rules.
        /// </summary>
        public void SetFromViewModel(ISessionValidator sessionValidator, Models.DisplayCache.IDisplayCache displayCache, ITimebaseValidator timebaseValidator, IParameterSetProvider parameterSetProvider, Models.ParameterPropertyCache.IParameterPropertyCache parameterPropertyCache, Models.ICircuitStripeDataProvider circuitStripeDataProvider)
        {
            this.sessionValidator = sessionValidator;
            this.displayCache = displayCache;
            this.timebaseValidator = timebaseValidator;
            this.graphicsContext.XAxisIntervalAndSpacing.TimebaseValidator = timebaseValidator;
            this.parameterSetProvider = parameterSetProvider;
            this.parameterPropertyCache = parameterPropertyCache;
            this.timebase.SetCircuitStripeDataProvider(circuitStripeDataProvider);
        }

        public void SetMouseZoomBoxCurrent(GraphicsPoint currentPoint) => this.zoomBox.SetMouseZoomBoxCurrent(currentPoint);

        public void SetMouseZoomBoxStart(GraphicsPoint startPoint) => this.zoomBox.SetMouseZoomBoxStart(startPoint);

        public void SetReferenceCursorPositionAndText(int x, string text) => this.referenceCursor.SetCursorPositionAndText(x, text);

        public void SetXAxisTimeOption(TimeOption timeOption) => this.timebase.SetXAxisTimeOption(timeOption);

        public void SwingAndResizeGradientCursor(Models.DisplayDrawing.InteractionItems.InteractionItemType.GradientCursorType handle, GraphicsPoint point) => this.gradientCursor.SwingAndResize(handle, point);

        /// <summary>
        /// The order matters here. Context fields and the graphics context are updated before the
        /// queue runs, so a redraw started in the post-update hook sees this frame's session
        /// controller, overlay mode, axis range and zoom.
        /// </summary>
        public void Update(TimeSpan elapsedTime, ICompositeSessionContainerController compositeSessionContainerController, int compositeSessionCount, bool inOverlayMode, bool inGenericXAxisMode, long xAxisStartNanoValue, long xAxisEndNanoValue, double zoomOffset, double zoomSize, Models.Interaction.MouseInteraction mouseInteraction, bool isReferenceCursorActive, bool drawLeftToRight, int leftToRightGapPercentage, bool showCircuitStripe, bool showCircuitStripeLabels, bool isInPrintMode, Color backgroundColor, DateTime sessionEpochDate, out IFrameProperties lastRenderedFrameProperties, out bool nextFrameInProgress, out UpdateMode updates)
        {
            this.updateContext.CompositeSessionContainerController = compositeSessionContainerController;
            this.updateContext.CompositeSessionCount = compositeSessionCount;
            this.updateContext.InOverlayMode = inOverlayMode;
            this.updateContext.InGenericXAxisMode = inGenericXAxisMode;
            this.updateContext.LeftToRightGapPercentage = leftToRightGapPercentage;

            this.graphicsContext.Update(inGenericXAxisMode, zoomOffset, zoomSize, xAxisStartNanoValue, xAxisEndNanoValue, mouseInteraction, isReferenceCursorActive, drawLeftToRight, showCircuitStripe, showCircuitStripeLabels, isInPrintMode, backgroundColor);
            this.signalQueueService.Update(this.updateContext, elapsedTime);

            this.timebase.SetCircuitStripe(showCircuitStripe);
            this.timebase.UpdateSessionEpochDate(sessionEpochDate);

            // The outputs report the context state after the queue has run for this call.
            lastRenderedFrameProperties = this.updateContext.LastRenderedFrameProperties;
            updates = this.updateContext.Updates;
            // A non-empty task id means a redraw was started and has not yet been cleared, so
            // callers can tell that a frame is still being produced.
            nextFrameInProgress = this.updateContext.CurrentRequestRedrawTaskId != Guid.Empty;
            // Update flags are reset after being read, so each flag such as SceneInitialisation or
            // LegendValues is reported to the caller once.
            this.updateContext.Updates = UpdateMode.None;
        }

        public void UpdateDateMarker(bool updatedShowDateMarker) => this.timebase.UpdateDateMarker(updatedShowDateMarker);

        /// <summary>
        /// Pushes display options onto the grid, events, parameters and cursor items. The parameter
        /// named saleFactorForSelectedParameters feeds ScaleFactorForSelectedParameters.
        /// </summary>
        public void UpdateDisplayProperties(GridDisplayMode gridDisplayMode, bool alignGridYScale, bool showEvents, bool showDateMarker, Controls.CommonDisplayProperties.PluginDisplayPropertyOptions.ParameterZOrder parameterZOrder, HighlightMode highlightMode, byte traceAlphaForSelectedParameters, byte traceAlphaForNonSelectedParameters, double saleFactorForSelectedParameters, CursorMode cursorMode, short cursorMinimumPrecision)
        {
            this.grid.SetDisplayProperties(gridDisplayMode, alignGridYScale);
            this.events.ShowEvents = showEvents;
            this.events.ShowDateMarker = showDateMarker;
            this.parameters.ParameterZOrder = parameterZOrder;
            this.parameters.HighlightMode = highlightMode;
            this.parameters.TraceAlphaForSelectedParameters = traceAlphaForSelectedParameters;
            this.parameters.TraceAlphaForNonSelectedParameters = traceAlphaForNonSelectedParameters;
            this.parameters.ScaleFactorForSelectedParameters = saleFactorForSelectedParameters;

            //Resetting the cursor position so that it shows at the center. Setting it below based on the condition.
            IBorderExtents borderExtents = this.graphicsContext.Border;
            // The comparison uses the previous mode, because Mode is only assigned afterwards. The
            // crosshair is recentred only on a switch into CrossHair and only once border extents
            // exist. For example, a trace area spanning x 100 to 700 puts the cursor at its
            // horizontal middle.
            if (cursorMode == CursorMode.CrossHair && this.cursorLines.Mode != cursorMode && borderExtents != null)
            {
                this.cursorLines.SetCursorPosition(borderExtents.TraceArea.HorizontalSide.Middle, borderExtents.TraceArea.VerticalSide.Middle);
            }
            this.cursorLines.Mode = cursorMode;

            this.cursorText.CursorMinimumPrecision = cursorMinimumPrecision;
        }

        /// <summary>
        /// In print mode, incoming point data is ignored, so neither the graphics context nor the
        /// live/paused text changes.
        /// </summary>
        public void UpdatePointData(SessionPointData pointData)
        {
            if (this.IsInPrintMode)
            {
                return;
            }

            this.graphicsContext.UpdatePointData(pointData);
            this.livePausedText.UpdatePointData(pointData);
        }

        /// <summary>
        /// A clearing redraw never sends legend data. RedrawTheDisplay can still force a clear for
        /// a non-clearing request.
        /// </summary>
        public void ClearTheDisplay() => this.signalQueueService.Enqueue(new RequestRedraw(clearDisplay: true, sendLegendData: false));

        public void InvalidateTheDisplay(bool sendLegendData = false) => this.signalQueueService.Enqueue(new RequestRedraw(clearDisplay: false, sendLegendData: sendLegendData));

        /// <summary>
        /// Handlers are removed first so configuration changes cannot reach a disposing scene. Then
        /// the reused timebase data is disposed before the base cleanup.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            this.UnsubscribeFromEvents();
            this.BoxedTimebaseData.Dispose();
            base.OnDisposeManagedResources();
        }

        protected override void OnInitialise() => this.updateContext = new WaveformSceneUpdateContext(this.GraphicsRenderer, this.graphicsContext);

        protected override bool OnInvalidate() => false;

        /// <summary>
        /// Client details are both queued for the update loop and applied at once to the graphics
        /// context. The first call with a positive size runs the one-time setup and queues a clear.
        /// A call with width 0, for example, leaves isInitialUpdate set so a later call retries.
        /// Every later call just queues a normal redraw.
        /// </summary>
        protected override bool OnSetClientDetails(ClientDetails clientDetails)
        {
            this.signalQueueService.Enqueue(new SetClientDetails(clientDetails));
            this.graphicsContext.SetClientDetails(clientDetails);

            if (this.isInitialUpdate)
            {
                if (clientDetails.PixelWidth > 0 && clientDetails.PixelHeight > 0)
                {
                    this.isInitialUpdate = false;
                    this.InitialiseDisplayConfiguration();
                    // This flag is reported through Update's updates output and then reset there.
                    this.updateContext.Updates |= UpdateMode.SceneInitialisation;
                    this.ClearTheDisplay();
                }
            }
            else
            {
                this.InvalidateTheDisplay();
            }

            return true;
        }

        /// <summary>
        /// Rendering runs in three steps: prepare the graphics context, settle the border layout,
        /// then let the graphics context decide the render type. None skips the base rendering
        /// entirely.
        /// </summary>
        protected override RenderType OnUpdateGraphics(IGraphics graphics)
        {
            this.graphicsContext.PreUpdateGraphics(graphics, graphics.ClientDetails);
            IBorderExtents extents = this.UpdateBorder(graphics);
            RenderType renderType = this.graphicsContext.UpdateGraphics(graphics, extents);

            if (renderType == RenderType.None)
            {
                return RenderType.None;
            }

            return base.OnUpdateGraphics(graphics);
        }

        /// <summary>
        /// Creation order follows the dependencies. Y scales take the parameters, the grid takes
        /// the y scales and timebase, and both the reference and gradient cursors take the cursor
        /// lines. The separate AddGraphicsItem order sets the GraphicsItems sequence, which
        /// UpdateBorder and RedrawDisplayBitmapAndPaint iterate.
        /// </summary>
        private void CreateGraphicsItems()
        {
            this.background = this.graphicsItemFactory.CreateBackground(this, this.graphicsContext);
            this.border = this.graphicsItemFactory.CreateBorder(this, this.graphicsContext);
            this.events = this.graphicsItemFactory.CreateEvents(this, this.graphicsContext);
            this.timebase = this.graphicsItemFactory.CreateTimebase(this, this.graphicsContext);
            this.parameters = this.graphicsItemFactory.CreateParameters(this, this.graphicsContext);
            this.yScales = this.graphicsItemFactory.CreateYScales(this, this.graphicsContext, this.parameters);
            this.grid = this.graphicsItemFactory.CreateGrid(this, this.graphicsContext, this.yScales, this.timebase);
            this.textLayer = this.graphicsItemFactory.CreateTextLayer(this, this.graphicsContext);
            this.zoomBox = this.graphicsItemFactory.CreateZoomBox(this, this.graphicsContext);
            this.cursorLines = this.graphicsItemFactory.CreateCursorLines(this, this.graphicsContext);
            this.referenceCursor = this.graphicsItemFactory.CreateReferenceCursor(this, this.graphicsContext, this.cursorLines);
            this.cursorText = this.graphicsItemFactory.CreateCursorText(this, this.graphicsContext);
            this.livePausedText = this.graphicsItemFactory.CreateLivePausedText(this, this.graphicsContext);
            this.gradientCursor = this.graphicsItemFactory.CreateGradientCursor(this, this.graphicsContext, this.cursorLines);

            this.AddGraphicsItem(this.background);
            this.AddGraphicsItem(this.border);
            this.AddGraphicsItem(this.grid);
            this.AddGraphicsItem(this.events);
            this.AddGraphicsItem(this.timebase);
            this.AddGraphicsItem(this.parameters);
            this.AddGraphicsItem(this.yScales);
            this.AddGraphicsItem(this.textLayer);
            this.AddGraphicsItem(this.zoomBox);
            this.AddGraphicsItem(this.cursorLines);
            this.AddGraphicsItem(this.referenceCursor);
            this.AddGraphicsItem(this.cursorText);
            this.AddGraphicsItem(this.livePausedText);
            this.AddGraphicsItem(this.gradientCursor);
        }

        /// <summary>
        /// A new redraw begins only when no task id is current and a request is waiting. The
        /// waiting request is moved from MostRecentRequestRedrawSignal into
        /// CurrentRequestRedrawSignal and the slot is cleared. Its clear and legend flags then
        /// drive RedrawTheDisplay under a fresh task id.
        /// </summary>
        private void HandleRedrawRequest(WaveformSceneUpdateContext context, TimeSpan elapsedTime)
        {
            if (context.CurrentRequestRedrawTaskId == Guid.Empty && context.MostRecentRequestRedrawSignal != null)
            {
                Guid taskGuid = Guid.NewGuid();

                context.CurrentRequestRedrawTaskId = taskGuid;
                context.CurrentRequestRedrawSignal = context.MostRecentRequestRedrawSignal;
                context.MostRecentRequestRedrawSignal = null;

                this.RedrawTheDisplay(taskGuid, context, context.CurrentRequestRedrawSignal.ClearDisplay, context.CurrentRequestRedrawSignal.SendLegendData);
            }
        }

        /// <summary>
        /// This is reached only once, through the isInitialUpdate guard in OnSetClientDetails, so
        /// the handlers are subscribed once.
        /// </summary>
        private void InitialiseDisplayConfiguration()
        {
            this.HideCursorWhenDraggingWaveformCursor = this.waveformConfigurationService.GetHideWindowsCursorWhenDraggingWaveformCursor();
            this.grid.SetDisplayConfiguration(this.waveformConfigurationService.GetGridScrollingEnabled());

            // Do this after intially setting HideCursorWhenDraggingWaveformCursor
            this.waveformConfigurationService.HideCursorWhenDraggingWaveformCursorChanged += this.OnHideCursorWhenDraggingWaveformCursorChanged;
            this.waveformConfigurationService.GridScrollEnableChanged += this.OnGridScrollEnableChanged;
        }

        private void OnGridScrollEnableChanged(object sender, ValueChangedEventArgs<bool> e) => this.grid.SetDisplayConfiguration(e.NewValue);

        private void OnHideCursorWhenDraggingWaveformCursorChanged(object sender, ValueChangedEventArgs<bool> e) => this.HideCursorWhenDraggingWaveformCursor = e.NewValue;

        private void OnPostUpdates(WaveformSceneUpdateContext context, TimeSpan elapsedTime) => this.HandleRedrawRequest(context, elapsedTime);

        /// <summary>
        /// Completion is enqueued with the task id instead of changing the context directly, so it
        /// is handled inside the queue's processing like any other signal.
        /// </summary>
        private void OnRedrawComplete(Guid taskId, InvalidationStatus status)
            => this.signalQueueService.Enqueue(new RedrawComplete(taskId, status));

        /// <summary>
        /// Repaints using the given timebase data; null is passed when clearing. The completion
        /// callback receives the renderer's status, or ContextInvalid when the scene is already
        /// disposed.
        /// </summary>
        private void RedrawDisplayBitmapAndPaint(IDisplayedAxisAndParameterData data, Action<InvalidationStatus> onComplete)
        {
            // When the waveform tab is switched to a background the waveform gets disposed which might happen while we're running in this method.
            if (this.IsDisposed)
            {
                // surfaces cannot be created or copied on device lost or disposables scene
                // flow will be stopped on next scheduled invalidation
                onComplete(InvalidationStatus.ContextInvalid);
                return;
            }

            // The data is set on the graphics context before items are invalidated, so each item
            // redraws from this frame's data.
            this.graphicsContext.SetTimebaseData(data);

            foreach (var waveformGraphicsItem in this.GraphicsItems.OfType<IWaveformGraphicsItem>())
            {
                waveformGraphicsItem.Invalidate();
            }

            // The onComplete callback passed here carries the task id through to OnRedrawComplete.
            this.GraphicsRenderer.Invalidate(onComplete);
        }


        /// <summary>
        /// A request can be upgraded to a clear but never downgraded. It becomes a clear when the
        /// timebase is invalid, there is no primary composite session, or the session validator
        /// says processing should not run. The null-conditional check comes before the validator
        /// call, so that call only sees a controller with a primary session.
        /// </summary>
        private void RedrawTheDisplay(Guid taskId, WaveformSceneUpdateContext context, bool clearDisplay, bool sendLegendData)
        {
            ICompositeSessionContainerController compositeSessionContainerController = context.CompositeSessionContainerController;

            if (!this.timebaseValidator.TimebaseIsValid ||
                compositeSessionContainerController?.PrimaryCompositeSession == null ||
                !this.sessionValidator.ShouldDisplayProcessingExecute(compositeSessionContainerController))
            {
                clearDisplay = true;
            }

            if (sendLegendData)
            {
                this.parameterPropertyCache.SyncAllParameters(this.parameterSetProvider, compositeSessionContainerController);
            }

            // ORing with 0 leaves the flags unchanged when no legend data was requested.
            context.Updates |= (sendLegendData ? UpdateMode.LegendValues : 0);

            if (clearDisplay)
            {
                this.RedrawInteractiveGraphics();
                this.RedrawDisplayBitmapAndPaint(null, s => this.OnRedrawComplete(taskId, s));
                return;
            }

            if (compositeSessionContainerController?.PrimaryCompositeSession == null)
            {
                this.OnRedrawComplete(taskId, InvalidationStatus.InvalidationFailed);
                return;
            }

            // Fills the reused BoxedTimebaseData in place from the display cache, using the
            // overlay mode, axis mode, session count and left-to-right gap captured in the context
            // by Update.
            this.displayCache.GetTimebaseDataForDisplay(compositeSessionContainerController, compositeSessionContainerController.PrimaryCompositeSession,
                context.InGenericXAxisMode, context.InOverlayMode, this.BoxedTimebaseData, this.parameterSetProvider, context.CompositeSessionCount, context.GraphicsContext.DrawLeftToRight, context.LeftToRightGapPercentage);

            // Invalid data completes the task with status None without invalidating any item or
            // the renderer, so the previous frame stays on screen.
            if (this.BoxedTimebaseData.DataIsValid)
            {
                this.RedrawDisplayBitmapAndPaint(this.BoxedTimebaseData, s => this.OnRedrawComplete(taskId, s));
            }
            else
            {
                this.OnRedrawComplete(taskId, InvalidationStatus.None);
            }
        }

        private void UnsubscribeFromEvents()
        {
            this.waveformConfigurationService.HideCursorWhenDraggingWaveformCursorChanged -= this.OnHideCursorWhenDraggingWaveformCursorChanged;
            this.waveformConfigurationService.GridScrollEnableChanged -= this.OnGridScrollEnableChanged;
        }

        /// <summary>
        /// Repeats the border layout until it settles. Each pass records the current trace area and
        /// lets every waveform item adjust the shared configuration, with first true only on the
        /// first pass. The loop stops once the new trace area matches any area already seen. For
        /// example, A leading to B leading to B stops and returns B, while A leading to B leading
        /// to A stops on the repeat and returns A.
        /// </summary>
        private IBorderExtents UpdateBorder(IGraphics graphics)
        {
            var borderConfiguration = new BorderConfiguration(graphics.ClientDetails.PixelWidth, graphics.ClientDetails.PixelHeight);

            IBorderExtents extents = borderConfiguration.Extents;
            var lastTraceAreas = new List<GraphicsRectangle>();
            bool first = true;

            do
            {
                lastTraceAreas.Add(extents.TraceArea);

                foreach (var waveformGraphicsItem in this.GraphicsItems.OfType<IWaveformGraphicsItem>())
                {
                    waveformGraphicsItem.UpdateBorder(graphics, borderConfiguration, first);
                }

                extents = borderConfiguration.Extents;
                first = false;
            }
            while (!lastTraceAreas.Contains(extents.TraceArea));

            return extents;
        }
    }
}
