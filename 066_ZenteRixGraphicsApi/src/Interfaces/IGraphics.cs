/*
 * Declares the contracts for a graphics pipeline that mixes WPF and Windows Forms types. A factory
 * builds the main pieces: fonts, images, pixel maps, presenters, renderers and swap chains. Each
 * renderer takes three delegates over IGraphics: one update that returns a RenderType, one draw
 * and one interactive draw. IGraphicsItem exposes methods with those same shapes, and
 * IGraphicsScene holds a list of items next to a renderer. A swap chain is built from an existing
 * renderer, so a renderer must exist first.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Graphics.Api.Geometry;

namespace ZenteRix.Graphics.Api.Interfaces
{
    /// <summary>
    /// Extends IGraphicsMeasurement, so any drawing surface can also measure text. It is the
    /// argument type of the renderer delegates and of IGraphicsItem's draw and update methods.
    /// </summary>
    public interface IGraphics : IGraphicsMeasurement
    {
        /// <summary>
        /// Lets code holding only an IGraphics pass client details to the factory's CreateFont and
        /// pixel-map overloads that take ClientDetails.
        /// </summary>
        ClientDetails ClientDetails { get; }
        void Clear(AtlasColor colour);
        /// <summary>
        /// The outline methods share one parameter order: two integer coordinate pairs, then line
        /// style, line width and colour. The Fill methods drop style and width. Callers working in
        /// double positions must round before calling.
        /// </summary>
        void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour);
        void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour);
        void DrawPoint(int x, int y, AtlasColor colour);
        void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour);
        /// <summary>
        /// Positions are ints but rotationAngle is a double. backgroundColour is nullable, so null
        /// is a separate case from every AtlasColor value.
        /// </summary>
        void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font,
            AtlasColor foregroundColour, AtlasColor? backgroundColour);
        void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour);
        void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour);
    }

    /// <summary>
    /// The two renderer methods take identical parameter lists, so a caller can switch between the
    /// own-task and task-pool variants without changing any argument.
    /// </summary>
    public interface IGraphicsFactory
    {
        /// <summary>
        /// The presenter creators take different inputs: this one needs only a logger, while
        /// CreateUpdateLoopPresenter takes an IComponentResolver instead.
        /// </summary>
        IGraphicsPresenter CreateCompositionTargetPresenter(ZenteRix.Api.Core.Diagnostics.ILogger logger);
        IGraphicsFont CreateFont(ClientDetails clientDetails);
        IGraphicsFont CreateFont(string familyName, double size);
        /// <summary>
        /// The fullest font overload takes WPF family, style, weight and stretch plus a text
        /// decoration, matching the properties IGraphicsFont exposes.
        /// </summary>
        IGraphicsFont CreateFont(System.Windows.Media.FontFamily family, System.Windows.FontStyle style,
            System.Windows.FontWeight weight, System.Windows.FontStretch stretch, double size,
            GraphicsFontTextDecoration textDecoration);
        IGraphicsImage CreateImage();
        /// <summary>
        /// Ordered and unordered pixel maps each come in two forms: one sized from ClientDetails
        /// and one from an explicit width and height. Both return IPixelMap, so the type alone does
        /// not tell a caller which ordering it holds.
        /// </summary>
        IPixelMap CreateOrderedPixelMap(ClientDetails clientDetails);
        IPixelMap CreateOrderedPixelMap(int width, int height);
        /// <summary>
        /// updateGraphics returns RenderType, as IGraphicsItem.Update does. drawGraphics and
        /// drawInteractiveGraphics have the same shape as the item's DrawGraphics and
        /// DrawInteractiveGraphics.
        /// </summary>
        IGraphicsRenderer CreateOwnTaskRenderer(ZenteRix.Api.Core.Diagnostics.ILogger logger,
            IDispatcherSchedulerProvider schedulerProvider, IGraphicsPresenter graphicsPresenter,
            GraphicsOptions graphicsOptions, Func<IGraphics, RenderType> updateGraphics,
            Action<IGraphics> drawGraphics, Action<IGraphics> drawInteractiveGraphics);
        /// <summary>
        /// Takes an already built renderer, so renderer creation comes before swap chain creation.
        /// </summary>
        IGraphicsSwapChain CreateSwapChain(ZenteRix.Api.Core.Diagnostics.ILogger logger,
            GraphicsOptions graphicsOptions, IGraphicsRenderer renderer);
        IGraphicsRenderer CreateTaskPoolRenderer(ZenteRix.Api.Core.Diagnostics.ILogger logger,
            IDispatcherSchedulerProvider schedulerProvider, IGraphicsPresenter graphicsPresenter,
            GraphicsOptions graphicsOptions, Func<IGraphics, RenderType> updateGraphics,
            Action<IGraphics> drawGraphics, Action<IGraphics> drawInteractiveGraphics);
        IPixelMap CreateUnorderedPixelMap(ClientDetails clientDetails);
        IPixelMap CreateUnorderedPixelMap(int width, int height);
        IGraphicsPresenter CreateUpdateLoopPresenter(IComponentResolver componentResolver);
    }

    /// <summary>
    /// Implements IEquatable, so fonts can be compared through Equals(IGraphicsFont). Size, WpfSize
    /// and PixelHeight are exposed as three separate values.
    /// </summary>
    public interface IGraphicsFont : IEquatable<IGraphicsFont>
    {
        /// <summary>
        /// UpdateHeight takes ClientDetails, so PixelHeight can change when the client details do.
        /// HeightChanged lets holders of the font react to that change.
        /// </summary>
        event EventHandler HeightChanged;
        System.Windows.Media.FontFamily Family { get; }
        int PixelHeight { get; }
        double Size { get; }
        System.Windows.FontStretch Stretch { get; }
        System.Windows.FontStyle Style { get; }
        GraphicsFontTextDecoration TextDecoration { get; }
        System.Windows.Media.Typeface Typeface { get; }
        System.Windows.FontWeight Weight { get; }
        double WpfSize { get; }
        /// <summary>
        /// Returns a WPF FormattedText. The pen is taken separately from the brush and is used for
        /// the text decoration.
        /// </summary>
        System.Windows.Media.FormattedText FormatText(ClientDetails clientDetails, string text,
            System.Windows.Media.Brush brush, System.Windows.Media.Pen textDecorationPen);
        /// <summary>
        /// Measures from the font's side and returns a GraphicsSize.
        /// IGraphicsMeasurement.MeasureText measures from the surface's side and returns width and
        /// height through out ints.
        /// </summary>
        GraphicsSize MeasureText(IGraphicsMeasurement measurement, string text);
        void UpdateHeight(ClientDetails clientDetails);
    }

    /// <summary>
    /// The base front buffer carries only ClientDetails. The three derived interfaces add a drawing
    /// context, a WPF ImageSource or Windows Forms painting.
    /// </summary>
    public interface IGraphicsFrontBuffer
    {
        ClientDetails ClientDetails { get; }
    }

    public interface IGraphicsFrontBufferDrawingContext : IGraphicsFrontBuffer
    {
        /// <summary>
        /// Only the drawing-context and Windows Forms front buffers raise Invalidated; the
        /// image-source variant has no such event.
        /// </summary>
        event EventHandler Invalidated;
        void DrawGraphics(IGraphics graphics);
    }

    public interface IGraphicsFrontBufferImageSource : IGraphicsFrontBuffer
    {
        System.Windows.Media.ImageSource Source { get; }
    }

    public interface IGraphicsFrontBufferWindowsForms : IGraphicsFrontBuffer
    {
        event EventHandler Invalidated;
        /// <summary>
        /// Has the same parameters as IInteractiveGraphicsLayer.Draw.
        /// </summary>
        void DrawInteractiveGraphics(Action<IGraphics> drawAction, ClientDetails clientDetails);
        /// <summary>
        /// Paints into a System.Drawing.Graphics limited to clipRectangle. updateGraphics is passed
        /// in by the caller on each paint.
        /// </summary>
        void Paint(System.Drawing.Graphics frontBufferGraphics, GraphicsRectangle clipRectangle, bool updateGraphics);
    }

    /// <summary>
    /// Wraps a System.Drawing.Image and is IDisposable, so whoever creates it through CreateImage
    /// must dispose it.
    /// </summary>
    public interface IGraphicsImage : IDisposable
    {
        System.Drawing.Image Image { get; }
        /// <summary>
        /// Reports failure two ways: an ImageLoadErrorCode as the return value and a text message
        /// through the out parameter.
        /// </summary>
        ImageLoadErrorCode Load(string imageFilePath, out string errorMessage);
    }

    /// <summary>
    /// Covers both drag-and-drop and mouse input. Drop targets answer by point and data type, and
    /// DroppableDataTypes lists the accepted types.
    /// </summary>
    public interface IGraphicsInteraction
    {
        Type[] DroppableDataTypes { get; }
        bool CanDragParameters(Point point, Guid identifier);
        /// <summary>
        /// Returns DragDropEffects, so a drop target can refuse a drop or state which effect it
        /// allows before OnDrop is called.
        /// </summary>
        DragDropEffects CanDrop(Point point, Type dataType, object data);
        IReadOnlyList<ParameterSetModel> GetDragParameters(Point point);
        void OnDrop(Point point, Type dataType, object data);
        /// <summary>
        /// Each mouse handler marks its state parameter NotNull, so callers must always pass a
        /// state object.
        /// </summary>
        void OnMouseDown([NotNullAttribute] IGraphicsMouseButtonEventState mouseButtonState);
        void OnMouseEnter([NotNullAttribute] IGraphicsMouseEventState mouseState);
        void OnMouseLeave([NotNullAttribute] IGraphicsMouseEventState mouseState);
        void OnMouseMove([NotNullAttribute] IGraphicsMouseEventState mouseState);
        void OnMouseUp([NotNullAttribute] IGraphicsMouseButtonEventState mouseButtonState);
        void OnMouseWheel([NotNullAttribute] IGraphicsMouseWheelEventState mouseWheelState);
    }

    /// <summary>
    /// An item is disposable, can be toggled through Enabled, is ordered by an int Layer, and
    /// reports IsInitialized after Initialize is called.
    /// </summary>
    public interface IGraphicsItem : IDisposable
    {
        event EventHandler Updated;
        bool Enabled { get; set; }
        bool IsInitialized { get; }
        int Layer { get; set; }
        void DrawGraphics(IGraphics graphics);
        void DrawInteractiveGraphics(IGraphics graphics);
        void Initialize();
        /// <summary>
        /// Reset and ResetCaches also appear on IGraphicsScene, letting a scene pass both calls on
        /// to its items.
        /// </summary>
        void Reset();
        void ResetCaches();

        /// ----
        /// <summary>
        /// Updates the data used to render the graphics. This could involve updating the themes, updating animations or
        /// some other transformation of the data. In order avoid unnecessary work in the drawing code, the changes made to
        /// the data during this process should be taken into account when making the decision to avoid redrawing that area
        /// of the screen. The state of the data after the update has completed should be what is drawn when the screen is
        /// redrawn.
        /// </summary>
        /// ----
        RenderType Update(IGraphics graphics);
    }

    public interface IGraphicsMeasurement
    {
        /// <summary>
        /// Returns its sizes through out ints rather than a struct.
        /// </summary>
        void MeasureText(string message, IGraphicsFont font, out int width, out int height);
    }

    /// <summary>
    /// Mouse states form a hierarchy. The base state carries modifier keys, button states and
    /// position; button events add ChangedButton and ClickCount, and wheel events add Delta.
    /// </summary>
    public interface IGraphicsMouseButtonEventState : IGraphicsMouseEventState
    {
        GraphicsMouseButton ChangedButton { get; }
        int ClickCount { get; }
    }

    public interface IGraphicsMouseEventState
    {
        bool IsAltPressed { get; }
        bool IsControlPressed { get; }
        bool IsShiftPressed { get; }
        GraphicsMouseButtonState LeftButton { get; }
        GraphicsMouseButtonState MiddleButton { get; }
        Point Position { get; }
        GraphicsMouseButtonState RightButton { get; }
        /// <summary>
        /// Returns bool, so a capture attempt can fail and the caller should check the result.
        /// </summary>
        bool CaptureMouse();
        void ReleaseMouseCapture();
    }

    public interface IGraphicsMouseWheelEventState : IGraphicsMouseEventState
    {
        int Delta { get; }
    }

    /// <summary>
    /// Holds points that can be enumerated and indexed up to Count. Lines returns the same data as
    /// a read-only list of GraphicsLine segments.
    /// </summary>
    public interface IGraphicsPolyline : IEnumerable<GraphicsPolylinePoint>, IEquatable<IGraphicsPolyline>
    {
        GraphicsPolylinePoint this[int index] { get; }
        int Count { get; }
        /// <summary>
        /// isOpen defaults to false. The segment overloads take start and end points instead and
        /// have no isOpen parameter.
        /// </summary>
        void Add(int x, int y, bool isOpen = false);
        void Add(GraphicsPoint point, bool isOpen = false);
        void Add(int x1, int y1, int x2, int y2);
        void Add(GraphicsPoint start, GraphicsPoint end);
        void Add(GraphicsLine line);
        void Clear();
        IReadOnlyList<GraphicsLine> Lines();
    }

    /// <summary>
    /// Supplies the two intervals and the Present callback that IGraphicsPresenter works with.
    /// </summary>
    public interface IGraphicsPresentable
    {
        TimeSpan MaximumUpdateInterval { get; }
        TimeSpan UpdateInterval { get; }
        void Present();
    }

    public interface IGraphicsPresenter : IDisposable
    {
        void Cancel(IGraphicsPresentable presentable);
        void Present(IGraphicsPresentable presentable);
        /// <summary>
        /// Takes the presentable itself, so the presenter can read its UpdateInterval and
        /// MaximumUpdateInterval again.
        /// </summary>
        void UpdateIntervalsChanged(IGraphicsPresentable presentable);
    }

    /// ----
    /// <summary>
    /// This interface defines the requirement of something that can be rendered on by a <see cref="ZenteRix.Graphics.Api.Interfaces.IGraphicsRenderer"/>.
    /// </summary>
    /// ----
    public interface IGraphicsRenderTarget
    {
        /// ----
        /// <summary>
        /// Invalidation marks the render target as dirty. For this reason it is important to only 
        /// mark the target as dirty only when necessary!
        /// </summary>
        /// ----
        bool Invalidate();
       
        /// ----
        /// <summary>
        /// Redraws the interactive graphics located on the render targets front buffer. It is assumed this render
        /// target contains a front buffer that implements either the <see cref="IGraphicsFrontBufferDrawingContext"/>
        /// or <see cref="IGraphicsFrontBufferWindowsForms"/> interface. This method will render the interative
        /// layer of the render target on top of the existing state of the front buffer. If the render targets front
        /// buffer does not contain a valid copy of the current graphics state, then this method will have no
        /// affect. 
        /// </summary>
        /// ----
        void RedrawInteractiveGraphics();
    }

    /// <summary>
    /// Inherits its settable state from IGraphicsRendererState. Shutdown has a matching
    /// ShutdownComplete event, and Invalidate's onComplete defaults to null.
    /// </summary>
    public interface IGraphicsRenderer : IDisposable, IGraphicsRendererState
    {
        event EventHandler<ClientDetailsChangedEventArgs> ClientDetailsChanged;
        event EventHandler<InvalidationStatusChangedEventArgs> InvalidateComplete;
        /// <summary>
        /// The event argument is the statistics object itself rather than an EventArgs subclass.
        /// </summary>
        event EventHandler<IRenderingStatistics> RenderingStatisticsChanged;
        event EventHandler ShutdownComplete;
        IGraphicsFrontBuffer FrontBuffer { get; }

        /// <summary>
        /// Settable, so the interactive layer can be swapped after the renderer is built.
        /// </summary>
        IInteractiveGraphicsLayer InteractiveGraphicsLayer { get; set; }
        IGraphicsSwapChain SwapChain { get; }

        void ForceRedraw();
        
        /// ----
        /// <summary>
        /// Invalidates the current renderer forcing it to redraw
        /// and display the graphics in its current state.
        /// </summary>
        /// ----
        bool Invalidate(Action<InvalidationStatus> onComplete = null);
        /// ----
        /// <summary>
        /// Redraws the interactive graphics.
        /// </summary>
        /// ----
        void RedrawInteractiveGraphics();
        /// <summary>
        /// This overload takes the IGraphics to draw with, while the parameterless one declared
        /// above does not.
        /// </summary>
        void RedrawInteractiveGraphics(IGraphics graphics);
        void SetClientDetails(ClientDetails clientDetails);
        void Shutdown();
    }

    /// <summary>
    /// UpdateInterval and MaximumUpdateInterval are settable here but read-only on
    /// IGraphicsPresentable, which uses the same names.
    /// </summary>
    public interface IGraphicsRendererState
    {
        bool IsDrawInteractiveGraphicsPending { get; }
        bool IsInvalidationInProgress { get; }
        bool IsRenderingWithDirectX { get; }
        TimeSpan MaximumUpdateInterval { get; set; }
        /// <summary>
        /// RendererEnabled sits beside three per-stage flags for update, render and interactive
        /// render, one for each delegate a renderer is given.
        /// </summary>
        bool RendererEnabled { get; set; }
        bool RenderGraphicsEnabled { get; set; }
        bool RenderInteractiveGraphicsEnabled { get; set; }
        bool UpdateGraphicsEnabled { get; set; }
        TimeSpan UpdateInterval { get; set; }
    }

    /// <summary>
    /// The arguments of Initialise(shouldUpdate, isActive) match the ShouldUpdate and IsActive
    /// properties, and Initialised is raised afterwards.
    /// </summary>
    public interface IGraphicsScene : IGraphicsRenderTarget, IDisposable
    {
        event EventHandler Initialised;
        event EventHandler Invalidated;
        IGraphicsFactory GraphicsFactory { get; }
        IReadOnlyList<IGraphicsItem> GraphicsItems { get; }
        IGraphicsRenderer GraphicsRenderer { get; }
        bool IsActive { get; set; }
        bool IsInPrintMode { get; set; }
        bool ShouldUpdate { get; set; }
        void Initialise(bool shouldUpdate, bool isActive);
        void Reset();
        void ResetCaches();
    }

    /// ----
    /// <summary>
    /// Something that can present rendered graphics to the screen
    /// </summary>
    /// ----
    public interface IGraphicsSwapChain : IDisposable
    {
        /// ----
        /// <summary>
        /// Gets the subsystem this graphics' rendering uses
        /// </summary>
        /// ----
        SwapChainSubSystem SwapChainSubSystem { get; }
    }

    public interface IInteractiveGraphicsLayer
    {
        void Draw(Action<IGraphics> drawAction, ClientDetails clientDetails);
    }

    /// <summary>
    /// Pixels are read and written by x and y through the indexer. Capacity and Count are separate
    /// values, and FirstPixel and LastPixel are null when there is no pixel to return.
    /// </summary>
    public interface IPixelMap
    {
        AtlasColor this[int x, int y] { get; set; }

        int Capacity { get; }
        int Count { get; }
        ColoredEntity<GraphicsPoint>? FirstPixel { get; }
        int FirstPixelIndex { get; }
        int Height { get; }
        ColoredEntity<GraphicsPoint>? LastPixel { get; }
        int LastPixelIndex { get; }
        int Width { get; }

        void Clear();
        void ForEach(Action<int, int, AtlasColor> action);
        /// <summary>
        /// Fills x, y and colour through out parameters and returns an index. A caller can walk the
        /// map by feeding each returned index back in, starting from FirstPixelIndex or
        /// LastPixelIndex.
        /// </summary>
        int GetPixelAndNextPixelIndex(int pixelIndex, out int x, out int y, out AtlasColor color);
        int GetPixelAndPreviousPixelIndex(int pixelIndex, out int x, out int y, out AtlasColor color);
        ColoredEntity<GraphicsPoint>[] GetPixels();
        /// <summary>
        /// Returns a nullable value, so the caller must handle null.
        /// </summary>
        ColoredEntity<GraphicsPoint>? NextPixel(ColoredEntity<GraphicsPoint> pixel);
        IEnumerable<ColoredEntity<GraphicsPoint>> Pixels();
        ColoredEntity<GraphicsPoint>? PreviousPixel(ColoredEntity<GraphicsPoint> pixel);
    }

    /// <summary>
    /// Durations are doubles in milliseconds, frame rates are doubles, and totals are longs. The
    /// renderer raises this object through RenderingStatisticsChanged.
    /// </summary>
    public interface IRenderingStatistics
    {
        double LastRedrawTimeInMs { get; }
        double LastRefreshTimeInMs { get; }
        double LastRenderTimeInMs { get; }
        double LastUpdateTimeInMs { get; }
        double RedrawnFramesPerSecond { get; }
        double RefreshedFramesPerSecond { get; }
        double RenderedFramesPerSecond { get; }
        long TotalRedrawnFrames { get; }
        long TotalRefreshedFrames { get; }
        long TotalRenderedFrames { get; }
        long TotalRenderedInteractiveFrames { get; }
        long TotalUpdatedFrames { get; }
        double UpdatedFramesPerSecond { get; }
        /// <summary>
        /// Redeclares ToString so the contract requires a text form of the statistics.
        /// </summary>
        String ToString();
    }

    /// <summary>
    /// ScrollX shifts content by dx, and Clear fills a rectangle with a colour. FirstDraw is a
    /// read-only flag.
    /// </summary>
    public interface IScrollableGraphics
    {
        bool FirstDraw { get; }

        void Clear(int x1, int y1, int x2, int y2, AtlasColor color);
        void ScrollX(int dx);
    }
}
