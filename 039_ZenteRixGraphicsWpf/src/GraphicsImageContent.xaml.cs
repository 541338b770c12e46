/*
 * Shows a renderer's front buffer as a WPF image and passes mouse input and cursor changes between
 * that image and an interaction handler. When Renderer is set, UpdateRenderer keeps the front
 * buffer if it is an image source and hands the renderer the interactive layer element. It then
 * binds the image element's Source to the front buffer's Source. Mouse events become state objects
 * measured against ImageContainer and go to Interaction when one is set. The explicit
 * IGraphicsContent properties return this class's static property objects, so the host can bind
 * them without knowing the concrete type.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Wpf.Interaction;
using ZenteRix.Graphics.Wpf.Interfaces;

namespace ZenteRix.Graphics.Wpf
{
    internal partial class GraphicsImageContent : UserControl, IGraphicsContent
    {
        public static readonly DependencyProperty DebugInfoProperty = DependencyProperty.Register("DebugInfo", typeof(string), typeof(GraphicsImageContent));
        /// <summary>
        /// Guid.NewGuid() runs once, when the property is registered. Every instance therefore
        /// shares that same default until the host's binding supplies a value.
        /// </summary>
        public static readonly DependencyProperty DragIdentifierProperty = DependencyProperty.Register("DragIdentifier", typeof(Guid), typeof(GraphicsImageContent), new PropertyMetadata(Guid.NewGuid()));
        /// <summary>
        /// Besides Renderer, this is the only property here with a change callback; it turns the
        /// enum value into a WPF cursor.
        /// </summary>
        public static readonly DependencyProperty GraphicsCursorProperty = DependencyProperty.Register("GraphicsCursor", typeof(GraphicsCursor), typeof(GraphicsImageContent), new PropertyMetadata(UpdateGraphicsCursor));
        public static readonly DependencyProperty InteractionProperty = DependencyProperty.Register("Interaction", typeof(IGraphicsInteraction), typeof(GraphicsImageContent));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(GraphicsImageContent));
        public static readonly DependencyProperty RendererProperty = DependencyProperty.Register("Renderer", typeof(IGraphicsRenderer), typeof(GraphicsImageContent), new PropertyMetadata(UpdateRenderer));
        public static readonly DependencyProperty ShowDebugInfoProperty = DependencyProperty.Register("ShowDebugInfo", typeof(bool), typeof(GraphicsImageContent));

        /// <summary>
        /// Custom cursors are built from resource bytes on the first use of Swap or Zoom and then
        /// shared by every instance of this class.
        /// </summary>
        private static readonly Lazy<Cursor> SwapCursor = new Lazy<Cursor>(() => new Cursor(new MemoryStream(Properties.Resources.SwapCursor)));
        private static readonly Lazy<Cursor> ZoomCursor = new Lazy<Cursor>(() => new Cursor(new MemoryStream(Properties.Resources.ZoomCursor)));

        /// <summary>
        /// Holds the current renderer's front buffer, kept only when it implements
        /// IGraphicsFrontBufferImageSource; set in UpdateRenderer.
        /// </summary>
        private IGraphicsFrontBufferImageSource frontBuffer;

        public GraphicsImageContent()
        {
            InitializeComponent();
        }

        public string DebugInfo
        {
            get { return (string)GetValue(DebugInfoProperty); }
            set { SetValue(DebugInfoProperty, value); }
        }

        /// <summary>
        /// Returns the static field so GraphicsControl can bind it through the interface; the other
        /// six interface properties below follow the same pattern.
        /// </summary>
        DependencyProperty IGraphicsContent.DebugInfoProperty { get { return DebugInfoProperty; } }

        public Guid DragIdentifier
        {
            get { return (Guid)GetValue(DragIdentifierProperty); }
            set { SetValue(DragIdentifierProperty, value); }
        }

        DependencyProperty IGraphicsContent.DragIdentifierProperty { get { return DragIdentifierProperty; } }

        public GraphicsCursor GraphicsCursor
        {
            get { return (GraphicsCursor)GetValue(GraphicsCursorProperty); }
            set { SetValue(GraphicsCursorProperty, value); }
        }

        DependencyProperty IGraphicsContent.GraphicsCursorProperty { get { return GraphicsCursorProperty; } }

        public IGraphicsInteraction Interaction
        {
            get { return (IGraphicsInteraction)GetValue(InteractionProperty); }
            set { SetValue(InteractionProperty, value); }
        }

        DependencyProperty IGraphicsContent.InteractionProperty { get { return InteractionProperty; } }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        DependencyProperty IGraphicsContent.IsActiveProperty { get { return IsActiveProperty; } }

        public IGraphicsRenderer Renderer
        {
            get { return (IGraphicsRenderer)GetValue(RendererProperty); }
            set { SetValue(RendererProperty, value); }
        }

        DependencyProperty IGraphicsContent.RendererProperty { get { return RendererProperty; } }

        public bool ShowDebugInfo
        {
            get { return (bool)GetValue(ShowDebugInfoProperty); }
            set { SetValue(ShowDebugInfoProperty, value); }
        }

        DependencyProperty IGraphicsContent.ShowDebugInfoProperty { get { return ShowDebugInfoProperty; } }

        /// <summary>
        /// WPF content has no window of its own: the handle of the window it is shown in, or zero
        /// before it is shown.
        /// </summary>
        public IntPtr WindowHandle => (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource)?.Handle ?? IntPtr.Zero;

        /// <summary>
        /// Each mouse handler builds its state relative to ImageContainer, so positions are in the
        /// image area's coordinates rather than this control's. With no Interaction set, the event
        /// is dropped.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            IGraphicsMouseButtonEventState state = MouseEventStateFactory.CreateMouseButtonEventState(ImageContainer, e);
            Interaction?.OnMouseDown(state);
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            IGraphicsMouseEventState state = MouseEventStateFactory.CreateMouseEventState(ImageContainer, e);
            Interaction?.OnMouseEnter(state);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            IGraphicsMouseEventState state = MouseEventStateFactory.CreateMouseEventState(ImageContainer, e);
            Interaction?.OnMouseLeave(state);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            IGraphicsMouseEventState state = MouseEventStateFactory.CreateMouseEventState(ImageContainer, e);
            Interaction?.OnMouseMove(state);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            IGraphicsMouseButtonEventState state = MouseEventStateFactory.CreateMouseButtonEventState(ImageContainer, e);
            Interaction?.OnMouseUp(state);
        }

        /// <summary>
        /// Wheel events use their own factory method and state type.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            IGraphicsMouseWheelEventState state = MouseEventStateFactory.CreateMouseWheelState(ImageContainer, e);
            Interaction?.OnMouseWheel(state);
        }

        /// <summary>
        /// Each GraphicsCursor value maps to the stock WPF cursor of the same name, except Swap and
        /// Zoom, which use the lazily built custom cursors. A value with no case leaves the current
        /// Cursor unchanged.
        /// </summary>
        private void SetCursor(GraphicsCursor cursor)
        {
            switch (cursor)
            {
                case GraphicsCursor.AppStarting: Cursor = System.Windows.Input.Cursors.AppStarting; break;
                case GraphicsCursor.Arrow: Cursor = System.Windows.Input.Cursors.Arrow; break;
                case GraphicsCursor.Cross: Cursor = System.Windows.Input.Cursors.Cross; break;
                case GraphicsCursor.Hand: Cursor = System.Windows.Input.Cursors.Hand; break;
                case GraphicsCursor.Help: Cursor = System.Windows.Input.Cursors.Help; break;
                case GraphicsCursor.IBeam: Cursor = System.Windows.Input.Cursors.IBeam; break;
                case GraphicsCursor.No: Cursor = System.Windows.Input.Cursors.No; break;
                case GraphicsCursor.None: Cursor = System.Windows.Input.Cursors.None; break;
                case GraphicsCursor.ScrollE: Cursor = System.Windows.Input.Cursors.ScrollE; break;
                case GraphicsCursor.ScrollN: Cursor = System.Windows.Input.Cursors.ScrollN; break;
                case GraphicsCursor.ScrollNE: Cursor = System.Windows.Input.Cursors.ScrollNE; break;
                case GraphicsCursor.ScrollNW: Cursor = System.Windows.Input.Cursors.ScrollNW; break;
                case GraphicsCursor.ScrollS: Cursor = System.Windows.Input.Cursors.ScrollS; break;
                case GraphicsCursor.ScrollSE: Cursor = System.Windows.Input.Cursors.ScrollSE; break;
                case GraphicsCursor.ScrollSW: Cursor = System.Windows.Input.Cursors.ScrollSW; break;
                case GraphicsCursor.ScrollW: Cursor = System.Windows.Input.Cursors.ScrollW; break;
                case GraphicsCursor.ScrollWE: Cursor = System.Windows.Input.Cursors.ScrollWE; break;
                case GraphicsCursor.SizeAll: Cursor = System.Windows.Input.Cursors.SizeAll; break;
                case GraphicsCursor.SizeNESW: Cursor = System.Windows.Input.Cursors.SizeNESW; break;
                case GraphicsCursor.SizeNS: Cursor = System.Windows.Input.Cursors.SizeNS; break;
                case GraphicsCursor.SizeNWSE: Cursor = System.Windows.Input.Cursors.SizeNWSE; break;
                case GraphicsCursor.SizeWE: Cursor = System.Windows.Input.Cursors.SizeWE; break;
                case GraphicsCursor.Swap: Cursor = SwapCursor.Value; break;
                case GraphicsCursor.UpArrow: Cursor = System.Windows.Input.Cursors.UpArrow; break;
                case GraphicsCursor.Wait: Cursor = System.Windows.Input.Cursors.Wait; break;
                case GraphicsCursor.Zoom: Cursor = ZoomCursor.Value; break;
            }
        }

        private static void UpdateGraphicsCursor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsImageContent content = (GraphicsImageContent)d;

            // Reads the property back rather than using e.NewValue; after a change both hold the
            // same value.
            content.SetCursor(content.GraphicsCursor);
        }

        /// <summary>
        /// Runs each time the bound Renderer changes. A null renderer returns at once and leaves
        /// frontBuffer and the image binding as they were.
        /// </summary>
        private static void UpdateRenderer(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsImageContent content = (GraphicsImageContent)d;

            if (content.Renderer == null)
                return;

            content.frontBuffer = content.Renderer.FrontBuffer as IGraphicsFrontBufferImageSource;

            // A renderer whose front buffer is not an image source gets no interactive layer and
            // no image binding here.
            if (content.frontBuffer == null)
                return;

            // The renderer receives the element named InteractiveGraphicsLayer from the markup,
            // and only after a usable front buffer has been found.
            content.Renderer.InteractiveGraphicsLayer = content.InteractiveGraphicsLayer;

            // Binding to the front buffer's Source property, instead of copying it once, lets the
            // image follow a new image source whenever the front buffer reports the change.
            Binding frontBufferBinding = new Binding
            {
                Source = content.frontBuffer,
                Path = new PropertyPath("Source"),
                Mode = BindingMode.OneWay
            };

            // SetBinding replaces any earlier binding on ImageContent, so a new renderer takes the
            // image over from the previous one.
            BindingOperations.SetBinding(content.ImageContent, Image.SourceProperty, frontBufferBinding);
        }
    }
}
