/*
 * Hosts graphics inside a WPF control and wires it to two collaborators. One is an
 * IGraphicsRenderer, whose front buffer recordings are replayed into GraphicsLayer and which
 * receives InteractiveGraphicsLayer. The other is an IGraphicsInteraction, which receives every
 * mouse event as a state built relative to GraphicsContainer. Its settings are dependency
 * properties, and each is also exposed through IGraphicsContent. Setting Renderer moves the
 * Invalidated subscription to the new front buffer. Setting GraphicsCursor maps the enum onto a
 * WPF cursor. Two of those cursors come from embedded resource bytes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Wpf.Interaction;
using ZenteRix.Graphics.Wpf.Interfaces;
using ZenteRix.Graphics.Wpf.Properties;

namespace ZenteRix.Graphics.Wpf
{
    internal partial class DrawingContextContent : IGraphicsContent
    {
        /// <summary>
        /// Each custom cursor is built from the resource bytes on first use and then shared by
        /// every instance of the control.
        /// </summary>
        private static readonly Lazy<Cursor> SwapCursor = new Lazy<Cursor>(() => { return new Cursor(new MemoryStream(Properties.Resources.SwapCursor)); });
        private static readonly Lazy<Cursor> ZoomCursor = new Lazy<Cursor>(() => { return new Cursor(new MemoryStream(Properties.Resources.ZoomCursor)); });

        /// <summary>
        /// The front buffer currently subscribed to. It is replaced, with the handler moved, each
        /// time a non-null Renderer is set.
        /// </summary>
        private IGraphicsFrontBufferDrawingContext frontBuffer;

        public static readonly DependencyProperty DebugInfoProperty = DependencyProperty.Register("DebugInfo", typeof(string), typeof(DrawingContextContent));
        /// <summary>
        /// The default Guid is created once, when the property is registered, so instances that
        /// never set DragIdentifier all share that one value.
        /// </summary>
        public static readonly DependencyProperty DragIdentifierProperty = DependencyProperty.Register("DragIdentifier", typeof(Guid), typeof(DrawingContextContent), new PropertyMetadata(Guid.NewGuid()));
        /// <summary>
        /// The change callback is the only place where Cursor gets updated from this property.
        /// </summary>
        public static readonly DependencyProperty GraphicsCursorProperty = DependencyProperty.Register("GraphicsCursor", typeof(GraphicsCursor), typeof(DrawingContextContent), new PropertyMetadata(new PropertyChangedCallback(UpdateGraphicsCursor)));
        public static readonly DependencyProperty InteractionProperty = DependencyProperty.Register("Interaction", typeof(IGraphicsInteraction), typeof(DrawingContextContent));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(DrawingContextContent));
        /// <summary>
        /// The change callback swaps the front-buffer subscription and hands the interactive layer
        /// to the renderer.
        /// </summary>
        public static readonly DependencyProperty RendererProperty = DependencyProperty.Register("Renderer", typeof(IGraphicsRenderer), typeof(DrawingContextContent), new PropertyMetadata(new PropertyChangedCallback(UpdateRenderer)));
        public static readonly DependencyProperty ShowDebugInfoProperty = DependencyProperty.Register("ShowDebugInfo", typeof(bool), typeof(DrawingContextContent));

        public DrawingContextContent()
        {
            this.InitializeComponent();
        }

        public string DebugInfo
        {
            get => (string)this.GetValue(DrawingContextContent.DebugInfoProperty);
            set => this.SetValue(DrawingContextContent.DebugInfoProperty, value);
        }

        /// <summary>
        /// The explicit interface members let code that holds only IGraphicsContent reach the
        /// registered properties, for binding or lookup.
        /// </summary>
        DependencyProperty IGraphicsContent.DebugInfoProperty => DrawingContextContent.DebugInfoProperty;

        public Guid DragIdentifier
        {
            get => (Guid)this.GetValue(DrawingContextContent.DragIdentifierProperty);
            set => this.SetValue(DrawingContextContent.DragIdentifierProperty, value);
        }

        DependencyProperty IGraphicsContent.DragIdentifierProperty => DrawingContextContent.DragIdentifierProperty;

        public GraphicsCursor GraphicsCursor
        {
            get => (GraphicsCursor)this.GetValue(DrawingContextContent.GraphicsCursorProperty);
            set => this.SetValue(DrawingContextContent.GraphicsCursorProperty, value);
        }

        DependencyProperty IGraphicsContent.GraphicsCursorProperty => DrawingContextContent.GraphicsCursorProperty;

        public IGraphicsInteraction Interaction
        {
            get => (IGraphicsInteraction)this.GetValue(DrawingContextContent.InteractionProperty);
            set => this.SetValue(DrawingContextContent.InteractionProperty, value);
        }

        DependencyProperty IGraphicsContent.InteractionProperty => DrawingContextContent.InteractionProperty;

        public bool IsActive
        {
            get => (bool)this.GetValue(DrawingContextContent.IsActiveProperty);
            set => this.SetValue(DrawingContextContent.IsActiveProperty, value);
        }

        DependencyProperty IGraphicsContent.IsActiveProperty => DrawingContextContent.IsActiveProperty;

        public IGraphicsRenderer Renderer
        {
            get => (IGraphicsRenderer)this.GetValue(DrawingContextContent.RendererProperty);
            set => this.SetValue(DrawingContextContent.RendererProperty, value);
        }

        DependencyProperty IGraphicsContent.RendererProperty => DrawingContextContent.RendererProperty;

        public bool ShowDebugInfo
        {
            get => (bool)this.GetValue(DrawingContextContent.ShowDebugInfoProperty);
            set => this.SetValue(DrawingContextContent.ShowDebugInfoProperty, value);
        }

        DependencyProperty IGraphicsContent.ShowDebugInfoProperty => DrawingContextContent.ShowDebugInfoProperty;

        /// <summary>
        /// WPF content has no window of its own: the handle of the window it is shown in, or zero
        /// before it is shown.
        /// </summary>
        public IntPtr WindowHandle => (PresentationSource.FromVisual(this) as System.Windows.Interop.HwndSource)?.Handle ?? IntPtr.Zero;

        /// <summary>
        /// None of the mouse handlers marks its event as handled. Each one does nothing beyond
        /// building the state while Interaction is null.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Positions in the state are taken relative to GraphicsContainer, not relative to this
            // control.
            var mouseState = MouseEventStateFactory.CreateMouseButtonEventState(this.GraphicsContainer, e);
            this.Interaction?.OnMouseDown(mouseState);
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            var mouseState = MouseEventStateFactory.CreateMouseEventState(this.GraphicsContainer, e);
            this.Interaction?.OnMouseEnter(mouseState);
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            var mouseState = MouseEventStateFactory.CreateMouseEventState(this.GraphicsContainer, e);
            this.Interaction?.OnMouseLeave(mouseState);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var mouseState = MouseEventStateFactory.CreateMouseEventState(this.GraphicsContainer, e);
            this.Interaction?.OnMouseMove(mouseState);
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var mouseState = MouseEventStateFactory.CreateMouseButtonEventState(this.GraphicsContainer, e);
            this.Interaction?.OnMouseUp(mouseState);
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var mouseState = MouseEventStateFactory.CreateMouseWheelState(this.GraphicsContainer, e);
            this.Interaction?.OnMouseWheel(mouseState);
        }

        /// <summary>
        /// Each enum value maps to the WPF cursor of the same name, except Swap and Zoom, which use
        /// the resource cursors. A value with no case leaves Cursor as it was.
        /// </summary>
        private void SetCursor(GraphicsCursor cursor)
        {
            switch (cursor)
            {
                case GraphicsCursor.AppStarting:
                    this.Cursor = Cursors.AppStarting;
                    break;
                case GraphicsCursor.Arrow:
                    this.Cursor = Cursors.Arrow;
                    break;
                case GraphicsCursor.Cross:
                    this.Cursor = Cursors.Cross;
                    break;
                case GraphicsCursor.Hand:
                    this.Cursor = Cursors.Hand;
                    break;
                case GraphicsCursor.Help:
                    this.Cursor = Cursors.Help;
                    break;
                case GraphicsCursor.IBeam:
                    this.Cursor = Cursors.IBeam;
                    break;
                case GraphicsCursor.No:
                    this.Cursor = Cursors.No;
                    break;
                case GraphicsCursor.None:
                    this.Cursor = Cursors.None;
                    break;
                case GraphicsCursor.ScrollE:
                    this.Cursor = Cursors.ScrollE;
                    break;
                case GraphicsCursor.ScrollN:
                    this.Cursor = Cursors.ScrollN;
                    break;
                case GraphicsCursor.ScrollNE:
                    this.Cursor = Cursors.ScrollNE;
                    break;
                case GraphicsCursor.ScrollNW:
                    this.Cursor = Cursors.ScrollNW;
                    break;
                case GraphicsCursor.ScrollS:
                    this.Cursor = Cursors.ScrollS;
                    break;
                case GraphicsCursor.ScrollSE:
                    this.Cursor = Cursors.ScrollSE;
                    break;
                case GraphicsCursor.ScrollSW:
                    this.Cursor = Cursors.ScrollSW;
                    break;
                case GraphicsCursor.ScrollW:
                    this.Cursor = Cursors.ScrollW;
                    break;
                case GraphicsCursor.ScrollWE:
                    this.Cursor = Cursors.ScrollWE;
                    break;
                case GraphicsCursor.SizeAll:
                    this.Cursor = Cursors.SizeAll;
                    break;
                case GraphicsCursor.SizeNESW:
                    this.Cursor = Cursors.SizeNESW;
                    break;
                case GraphicsCursor.SizeNS:
                    this.Cursor = Cursors.SizeNS;
                    break;
                case GraphicsCursor.SizeNWSE:
                    this.Cursor = Cursors.SizeNWSE;
                    break;
                case GraphicsCursor.SizeWE:
                    this.Cursor = Cursors.SizeWE;
                    break;
                case GraphicsCursor.Swap:
                    // Reading Value creates the shared cursor the first time it is requested.
                    this.Cursor = SwapCursor.Value;
                    break;
                case GraphicsCursor.UpArrow:
                    this.Cursor = Cursors.UpArrow;
                    break;
                case GraphicsCursor.Wait:
                    this.Cursor = Cursors.Wait;
                    break;
                case GraphicsCursor.Zoom:
                    this.Cursor = ZoomCursor.Value;
                    break;
            }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes. It reads the new value back through
        /// the property rather than from the event arguments.
        /// </summary>
        private static void UpdateGraphicsCursor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DrawingContextContent)d;
            control.SetCursor(control.GraphicsCursor);
        }

        /// <summary>
        /// The front buffer has a new recording: it is replayed into the lower layer.
        /// </summary>
        private void OnInvalidated(object sender, EventArgs e)
        {
            // Runs only while subscribed, so frontBuffer is the buffer that raised the event. The
            // renderer's DrawGraphics is then passed with its ClientDetails.
            this.GraphicsLayer.Draw(this.frontBuffer.DrawGraphics, this.frontBuffer.ClientDetails);
        }

        /// <summary>
        /// The order matters. The old buffer is unsubscribed first, then the new buffer is fetched,
        /// subscribed, and the layer is handed over.
        /// </summary>
        private static void UpdateRenderer(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (DrawingContextContent)d;

            if (control.Renderer == null)
            {
                // Clearing Renderer changes nothing here: the previous buffer and its subscription
                // are left as they were.
                return;
            }

            if (control.frontBuffer != null)
            {
                // Without this step, the old buffer would keep redrawing GraphicsLayer after the
                // renderer is replaced.
                control.frontBuffer.Invalidated -= control.OnInvalidated;
            }

            // A front buffer of any other type leaves the field null. Then nothing is subscribed
            // and the renderer never receives InteractiveGraphicsLayer.
            control.frontBuffer = control.Renderer.FrontBuffer as IGraphicsFrontBufferDrawingContext;
            if (control.frontBuffer == null)
            {
                return;
            }

            control.frontBuffer.Invalidated += control.OnInvalidated;
            // Done only after a usable front buffer is found, so a renderer without one keeps its
            // previous interactive layer.
            control.Renderer.InteractiveGraphicsLayer = control.InteractiveGraphicsLayer;
        }
    }
}
