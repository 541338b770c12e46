/*
 * Hosts a WindowsFormsGraphicsControl inside WPF through WindowsFormsHost and mirrors each
 * dependency property onto that control whenever the property changes. The constructor builds the
 * control with the current DPI scale and makes it the host's child. When the renderer changes and
 * its front buffer is the Windows Forms kind, the control receives that buffer and is also
 * assigned as the renderer's interactive layer. Disposing first disposes a non-public host
 * container obtained by reflection and then disposes the base host.
 */
using System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Wpf.Interfaces;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;

namespace ZenteRix.Graphics.Wpf
{
    internal sealed class GraphicsWindowsFormsContent : WindowsFormsHost, IGraphicsContent
    {
        public static readonly DependencyProperty DebugInfoProperty = DependencyProperty.Register(nameof(DebugInfo), typeof(string), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateDebugInfo));
        public static readonly DependencyProperty DragIdentifierProperty = DependencyProperty.Register(nameof(DragIdentifier), typeof(Guid), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateDragIdentifier));
        public static readonly DependencyProperty GraphicsCursorProperty = DependencyProperty.Register(nameof(GraphicsCursor), typeof(GraphicsCursor), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateGraphicsCursor));
        public static readonly DependencyProperty InteractionProperty = DependencyProperty.Register(nameof(Interaction), typeof(IGraphicsInteraction), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateInteraction));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateIsActive));
        public static readonly DependencyProperty RendererProperty = DependencyProperty.Register(nameof(Renderer), typeof(IGraphicsRenderer), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateRenderer));
        public static readonly DependencyProperty ShowDebugInfoProperty = DependencyProperty.Register(nameof(ShowDebugInfo), typeof(bool), typeof(GraphicsWindowsFormsContent), new PropertyMetadata(UpdateShowDebugInfo));

        /// <summary>
        /// Created once in the constructor and kept for the host's lifetime; every change callback
        /// below writes into this one control.
        /// </summary>
        private readonly WindowsFormsGraphicsControl graphicsControl;

        public GraphicsWindowsFormsContent()
        {
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
            // Handed to the control so it can convert between device-independent units and pixels;
            // it is read only once, here.
            double pixelsPerDip = dpiScale.PixelsPerDip;

            InteropFocusTracking.SetIsEnabled(this, true);

            this.graphicsControl = new WindowsFormsGraphicsControl(pixelsPerDip);

            // Assigning Child is what makes WindowsFormsHost show the control inside the WPF tree.
            this.Child = this.graphicsControl;
        }

        public string DebugInfo
        {
            get { return (string)GetValue(DebugInfoProperty); }
            set { SetValue(DebugInfoProperty, value); }
        }
        DependencyProperty IGraphicsContent.DebugInfoProperty
        {
            get { return DebugInfoProperty; }
        }
        public Guid DragIdentifier
        {
            get { return (Guid)GetValue(DragIdentifierProperty); }
            set { SetValue(DragIdentifierProperty, value); }
        }
        DependencyProperty IGraphicsContent.DragIdentifierProperty
        {
            get { return DragIdentifierProperty; }
        }
        public GraphicsCursor GraphicsCursor
        {
            get { return (GraphicsCursor)GetValue(GraphicsCursorProperty); }
            set { SetValue(GraphicsCursorProperty, value); }
        }
        DependencyProperty IGraphicsContent.GraphicsCursorProperty
        {
            get { return GraphicsCursorProperty; }
        }
        public IGraphicsInteraction Interaction
        {
            get { return (IGraphicsInteraction)GetValue(InteractionProperty); }
            set { SetValue(InteractionProperty, value); }
        }
        DependencyProperty IGraphicsContent.InteractionProperty
        {
            get { return InteractionProperty; }
        }
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
        DependencyProperty IGraphicsContent.IsActiveProperty
        {
            get { return IsActiveProperty; }
        }
        public IGraphicsRenderer Renderer
        {
            get { return (IGraphicsRenderer)GetValue(RendererProperty); }
            set { SetValue(RendererProperty, value); }
        }
        DependencyProperty IGraphicsContent.RendererProperty
        {
            get { return RendererProperty; }
        }
        public bool ShowDebugInfo
        {
            get { return (bool)GetValue(ShowDebugInfoProperty); }
            set { SetValue(ShowDebugInfoProperty, value); }
        }
        DependencyProperty IGraphicsContent.ShowDebugInfoProperty
        {
            get { return ShowDebugInfoProperty; }
        }
        public IntPtr WindowHandle
        {
            // Reading Handle on a Windows Forms control creates the native handle if it does not
            // yet exist, so this getter can trigger window creation; the zero fallback applies
            // only when the control reference is null.
            get { return this.graphicsControl?.Handle ?? IntPtr.Zero; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Reflection looks up the non-public instance property HostContainerInternal on
                // WindowsFormsHost; if the property is missing or its value is not IDisposable,
                // the result is null and the next line does nothing.
                IDisposable childControl = typeof(WindowsFormsHost).GetProperty("HostContainerInternal", 
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetProperty)?.GetValue(this, null) as IDisposable;
                // This runs only on explicit disposal and before base.Dispose, so the container is
                // released while the host is still intact.
                childControl?.Dispose();
            }
            base.Dispose(disposing);
        }
        private static void UpdateDebugInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            // Each callback copies the property's current value from the host instead of reading
            // e.NewValue; after a change both hold the same value.
            o.graphicsControl.DebugInfo = o.DebugInfo;
        }
        private static void UpdateDragIdentifier(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            o.graphicsControl.DragIdentifier = o.DragIdentifier;
        }
        private static void UpdateGraphicsCursor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            // The cursor reaches the control through a method call rather than a property
            // assignment.
            o.graphicsControl.SetCursor(o.GraphicsCursor);
        }
        private static void UpdateInteraction(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            o.graphicsControl.Interaction = o.Interaction;
        }
        private static void UpdateIsActive(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            o.graphicsControl.IsActive = o.IsActive;
        }
        private static void UpdateRenderer(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            // The as cast gives null both when no renderer is set and when its front buffer is of
            // another kind; in either case the method returns and the control keeps its previous
            // front buffer.
            IGraphicsFrontBufferWindowsForms frontBuffer = o.Renderer?.FrontBuffer as IGraphicsFrontBufferWindowsForms;

            if (frontBuffer == null)
                return;

            // Associate rendering work
            o.graphicsControl.FrontBuffer = frontBuffer;
            // After this, the front buffer and the renderer's interactive layer refer to the same
            // hosted control.
            o.Renderer.InteractiveGraphicsLayer = o.graphicsControl;
        }
        private static void UpdateShowDebugInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWindowsFormsContent o = (GraphicsWindowsFormsContent)d;
            o.graphicsControl.ShowDebugInfo = o.ShowDebugInfo;
        }
    }
}
