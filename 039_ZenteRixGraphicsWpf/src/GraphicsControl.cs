/*
 * Hosts a renderer inside WPF. It picks a child content control that matches the renderer's swap
 * chain subsystem, then passes the renderer the host's size, DPI, font and window handle.
 * Assigning Renderer runs UpdateRenderer, which moves the ShutdownComplete subscription to the new
 * renderer and calls CreateContent. CreateContent builds a new child only when the current one is
 * of the wrong type, then sends client details. The child gets one-way bindings back to this
 * control, so its properties follow the control's. Size changes resend client details, and a
 * renderer shutdown disposes the child and clears Renderer.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Wpf.Interfaces;

namespace ZenteRix.Graphics.Wpf
{
    public partial class GraphicsControl : UserControl
    {
        /// <summary>
        /// Every property here is copied onto the child content through the one-way bindings made
        /// in CreateContent&lt;T&gt;. Only Renderer has a change callback, so setting any other
        /// property changes nothing on this control itself.
        /// </summary>
        public static readonly DependencyProperty DebugInfoProperty = DependencyProperty.Register("DebugInfo", typeof(string), typeof(GraphicsControl));
        public static readonly DependencyProperty DragIdentifierProperty = DependencyProperty.Register("DragIdentifier", typeof(Guid), typeof(GraphicsControl));
        public static readonly DependencyProperty GraphicsCursorProperty = DependencyProperty.Register("GraphicsCursor", typeof(GraphicsCursor), typeof(GraphicsControl));
        public static readonly DependencyProperty InteractionProperty = DependencyProperty.Register("Interaction", typeof(IGraphicsInteraction), typeof(GraphicsControl));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(GraphicsControl));
        public static readonly DependencyProperty RendererProperty = DependencyProperty.Register("Renderer", typeof(IGraphicsRenderer), typeof(GraphicsControl), new PropertyMetadata(UpdateRenderer));
        public static readonly DependencyProperty ShowDebugInfoProperty = DependencyProperty.Register("ShowDebugInfo", typeof(bool), typeof(GraphicsControl));

        /// <summary>
        /// Holds the details last sent to the renderer and is rebuilt on every SetClientDetails
        /// call.
        /// </summary>
        private ClientDetails clientDetails;

        public GraphicsControl()
        {
            InitializeComponent();
            // Any resize, including the first layout that gives ActualWidth a value, resends
            // client details so the renderer's pixel size tracks the control.
            SizeChanged += OnSizeChanged;
        }

        public string DebugInfo
        {
            get { return (string)GetValue(DebugInfoProperty); }
            set { SetValue(DebugInfoProperty, value); }
        }

        public Guid DragIdentifier
        {
            get { return (Guid)GetValue(DragIdentifierProperty); }
            set { SetValue(DragIdentifierProperty, value); }
        }

        public GraphicsCursor GraphicsCursor
        {
            get { return (GraphicsCursor)GetValue(GraphicsCursorProperty); }
            set { SetValue(GraphicsCursorProperty, value); }
        }

        public IGraphicsInteraction Interaction
        {
            get { return (IGraphicsInteraction)GetValue(InteractionProperty); }
            set { SetValue(InteractionProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        public IGraphicsRenderer Renderer
        {
            get { return (IGraphicsRenderer)GetValue(RendererProperty); }
            set { SetValue(RendererProperty, value); }
        }

        public bool ShowDebugInfo
        {
            get { return (bool)GetValue(ShowDebugInfoProperty); }
            set { SetValue(ShowDebugInfoProperty, value); }
        }

        /// <summary>
        /// Does nothing until a child implementing IGraphicsContent exists, which happens only
        /// after a renderer is set. Size is sent both in device-independent units and in device
        /// pixels: 200x100 at 1.5 pixels per DIP gives 300x150.
        /// </summary>
        public void SetClientDetails()
        {
            IGraphicsContent graphicsContent = Content as IGraphicsContent;

            if (graphicsContent == null)
                return;

            GetElementPixelSize(this, out int pixelsWidth, out int pixelsHeight, out double pixelsPerDip);

            clientDetails = new ClientDetails(ActualWidth, ActualHeight, pixelsWidth, pixelsHeight, pixelsPerDip, FontFamily.Source, FontSize, graphicsContent.WindowHandle);

            Renderer?.SetClientDetails(clientDetails);
        }

        /// <summary>
        /// Disposing first releases the old child before its replacement is created and bound.
        /// </summary>
        private static void CreateContent<T>(GraphicsControl control) where T:DependencyObject, IGraphicsContent, new()
        {
            // Clean up any old content.
            control.DisposeContent();
            
            T content = new T();

            // Set the bindings.
            var rendererBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("Renderer"),
                Mode = BindingMode.OneWay
            };

            // Binding goes through the DependencyProperty objects the child exposes via
            // IGraphicsContent, so any content type works here. The path strings must match this
            // control's property names; a renamed property leaves the binding unresolved without
            // throwing.
            BindingOperations.SetBinding(content, content.RendererProperty, rendererBinding);

            var interactionBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("Interaction"),
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(content, content.InteractionProperty, interactionBinding);

            var debugInfoBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("DebugInfo"),
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(content, content.DebugInfoProperty, debugInfoBinding);

            var showDebugInfoBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("ShowDebugInfo"),
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(content, content.ShowDebugInfoProperty, showDebugInfoBinding);

            var isActiveBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("IsActive"),
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(content, content.IsActiveProperty, isActiveBinding);

            var graphicsCursorBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("GraphicsCursor"),
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(content, content.GraphicsCursorProperty, graphicsCursorBinding);

            var dragIdentifierBinding = new Binding
            {
                Source = control,
                Path = new PropertyPath("DragIdentifier"),
                Mode = BindingMode.OneWay
            };

            BindingOperations.SetBinding(content, content.DragIdentifierProperty, dragIdentifierBinding);

            control.Content = content;
        }

        /// <summary>
        /// A child of the right type is kept. Moving from an ImageSourceBitmap renderer to an
        /// ImageSourceDirect3D one keeps the same child, and only its bound Renderer changes.
        /// Client details are sent afterwards in every case that does not throw, because the
        /// renderer may be new even when the child is not.
        /// </summary>
        private void CreateContent()
        {
            // Renderer is null after a shutdown or when cleared; the current content is then left
            // as it is.
            if (Renderer == null)
                return;

            switch (Renderer.SwapChain.SwapChainSubSystem)
            {
                case SwapChainSubSystem.ImageSourceBitmap:
                case SwapChainSubSystem.ImageSourceDirect2D:
                case SwapChainSubSystem.ImageSourceDirect3D:
                    if (!(Content is GraphicsImageContent))
                        CreateContent<GraphicsImageContent>(this);
                    break;
                case SwapChainSubSystem.WindowsFormsBitmap:
                case SwapChainSubSystem.WindowsFormsDirect3D:
                    if (!(Content is GraphicsWindowsFormsContent))
                        CreateContent<GraphicsWindowsFormsContent>(this);
                    break;
                case SwapChainSubSystem.Win32HwndDirect3D:
                    if (!(Content is GraphicsWin32HwndContent))
                        CreateContent<GraphicsWin32HwndContent>(this);
                    break;
                case SwapChainSubSystem.WpfDrawingContext:
                case SwapChainSubSystem.Wpf:
                    if (!(Content is DrawingContextContent))
                        CreateContent<DrawingContextContent>(this);
                    break;
                // Subsystems not listed have no content type. The exception surfaces from the
                // Renderer setter through the property-changed callback.
                default:
                    throw new NotImplementedException();
            }

            SetClientDetails();
        }

        private void DisposeContent()
        {
            // Content is cleared before Dispose so the control never holds a disposed child.
            // Content that is not IDisposable is only detached.
            object oldContent = Content;

            Content = null;

            if (oldContent is IDisposable)
                ((IDisposable)oldContent).Dispose();
        }

        /// <summary>
        /// The cast truncates: 200.4 DIP at 1.5 gives 300.6, then 300. The Min/Max clamp keeps
        /// values outside the int range from overflowing the cast.
        /// </summary>
        private static void GetElementPixelSize(UIElement element, out int pixelWidth, out int pixelHeight, out double pixelsPerDip)
        {
            Size pixels = GetElementPixelSize(element);

            pixelWidth = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, pixels.Width));
            pixelHeight = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, pixels.Height));

            DpiScale dpi = VisualTreeHelper.GetDpi(element);
            pixelsPerDip = dpi.PixelsPerDip;
        }

        /// <summary>
        /// Uses the element's own presentation source when it is shown in a window. Otherwise a
        /// temporary HwndSource is created just to read the device transform and is disposed at
        /// once.
        /// </summary>
        private static Size GetElementPixelSize(UIElement element)
        {
            Matrix transformToDevice;
            PresentationSource source = PresentationSource.FromVisual(element);
            if (source != null)
                transformToDevice = source.CompositionTarget.TransformToDevice;
            else
            {
                using (var presentationSource = new HwndSource(new HwndSourceParameters()))
                    transformToDevice = presentationSource.CompositionTarget.TransformToDevice;
            }

            if (element.DesiredSize == Size.Empty)
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            // Transforming a Vector applies the matrix's scale but not its offset, which is what a
            // size needs.
            return (Size)transformToDevice.Transform((Vector)element.RenderSize);
        }

        /// <summary>
        /// Setting Renderer to null runs UpdateRenderer again. That call unsubscribes this handler
        /// and then finds no renderer, so no new content is made.
        /// </summary>
        private void OnRendererShutdown(object sender, EventArgs e)
        {
            DisposeContent();
            Renderer = null;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetClientDetails();
        }

        /// <summary>
        /// WPF calls this only when the value actually changes. The handler moves from the old
        /// renderer to the new one, so a replaced renderer's shutdown can no longer clear this
        /// control.
        /// </summary>
        private static void UpdateRenderer(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsControl graphicsControl = (GraphicsControl)d;

            IGraphicsRenderer oldRenderer = e.OldValue as IGraphicsRenderer;

            if (oldRenderer != null)
                oldRenderer.ShutdownComplete -= graphicsControl.OnRendererShutdown;

            IGraphicsRenderer newRenderer = e.NewValue as IGraphicsRenderer;

            if (newRenderer != null)
                newRenderer.ShutdownComplete += graphicsControl.OnRendererShutdown;

            graphicsControl.CreateContent();
        }
    }
}
