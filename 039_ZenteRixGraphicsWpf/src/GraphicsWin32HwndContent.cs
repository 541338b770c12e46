/*
 * Hosts a native child window inside WPF through HwndHost and exposes the property set that
 * IGraphicsContent expects, with each explicit interface member returning the matching static
 * registration. BuildWindowCore registers a window class and creates a visible child window sized
 * in device pixels, and keeps its handle in WindowHandle until DestroyWindowCore destroys the
 * window and clears the handle. Left and right button presses and releases reaching WndProc are
 * raised again as WPF routed mouse events on this element, after which the message goes on to the
 * base handler. Layout size changes are pushed to the native window before the base size handling
 * runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Wpf.Interfaces;
using ActiproSoftware.Windows.Controls.Docking;

namespace ZenteRix.Graphics.Wpf
{
    internal sealed class GraphicsWin32HwndContent : HwndHost, IGraphicsContent
    {
        /// <summary>
        /// Each registration attaches a static change callback, and the interface members further
        /// down return these same fields, so callers can address the properties through
        /// IGraphicsContent without knowing this class.
        /// </summary>
        public static readonly DependencyProperty DebugInfoProperty = DependencyProperty.Register(nameof(DebugInfo), typeof(string), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateDebugInfo));
        public static readonly DependencyProperty DragIdentifierProperty = DependencyProperty.Register(nameof(DragIdentifier), typeof(Guid), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateDragIdentifier));
        public static readonly DependencyProperty GraphicsCursorProperty = DependencyProperty.Register(nameof(GraphicsCursor), typeof(GraphicsCursor), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateGraphicsCursor));
        public static readonly DependencyProperty InteractionProperty = DependencyProperty.Register(nameof(Interaction), typeof(IGraphicsInteraction), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateInteraction));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateIsActive));
        public static readonly DependencyProperty RendererProperty = DependencyProperty.Register(nameof(Renderer), typeof(IGraphicsRenderer), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateRenderer));
        public static readonly DependencyProperty ShowDebugInfoProperty = DependencyProperty.Register(nameof(ShowDebugInfo), typeof(bool), typeof(GraphicsWin32HwndContent), new PropertyMetadata(UpdateShowDebugInfo));

        /// <summary>
        /// The same class name is used to register the class and to create the window, so both
        /// calls must keep the identical string.
        /// </summary>
        private const string WindowClass = "DirectXHwnd";
        /// <summary>
        /// Read once in the constructor and used to turn the element's device-independent Width and
        /// Height into the pixel size of the native window; with a value of 1.5, a width of 200
        /// gives a 300-pixel window.
        /// </summary>
        private readonly double pixelsPerDip;

        public GraphicsWin32HwndContent()
        {
            // The scale is taken once here; nothing in this class reads it again later.
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
            this.pixelsPerDip = dpiScale.PixelsPerDip;

            // Sets the docking library's attached interop focus tracking property on this host
            // element.
            InteropFocusTracking.SetIsEnabled(this, true);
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
        /// <summary>
        /// Set by BuildWindowCore and reset to IntPtr.Zero by DestroyWindowCore, so it is zero
        /// before the window exists and after it is destroyed.
        /// </summary>
        public IntPtr WindowHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// HwndHost calls this when it needs the hosted window, passing the WPF parent that the
        /// child window is attached to.
        /// </summary>
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            NativeMethods.WndClassEx wndClassEx = new NativeMethods.WndClassEx();
            // RegisterClassEx reads cbSize to learn the structure size, so it is set from the
            // marshalled size of the very structure being passed.
            wndClassEx.cbSize = (UInt32)Marshal.SizeOf(wndClassEx);
            wndClassEx.hInstance = NativeMethods.GetModuleHandle(null);
            // Messages for windows of this class go to the default procedure; the WndProc override
            // below still receives them through HwndHost's hook on the hosted window.
            wndClassEx.lpfnWndProc = NativeMethods.DefaultWindowProc;
            wndClassEx.lpszClassName = WindowClass;
            // The arrow is the class cursor that the default procedure shows while the pointer is
            // over the window.
            wndClassEx.hCursor = NativeMethods.LoadCursor(IntPtr.Zero, (int)NativeMethods.StandardCursor.Arrow);

            NativeMethods.RegisterClassEx(ref wndClassEx);

            // The child window sits at 0,0 inside the parent, and each size is truncated when cast
            // to int; a width of 100.6 at 1.25 gives 125.75 and becomes 125.
            this.WindowHandle = NativeMethods.CreateWindowEx(0, WindowClass, String.Empty, NativeMethods.WS_CHILD | NativeMethods.WS_VISIBLE, 0, 0, (int)(this.Width * this.pixelsPerDip), (int)(this.Height * this.pixelsPerDip), hwndParent.Handle, IntPtr.Zero, IntPtr.Zero, 0);

            // HandleRef pairs the handle with this object so the object stays reachable while the
            // handle is in use.
            return new HandleRef(this, this.WindowHandle);
        }
        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // The handle is cleared after destruction so that WindowHandle does not report a
            // window that no longer exists.
            NativeMethods.DestroyWindow(hwnd.Handle);

            this.WindowHandle = IntPtr.Zero;
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // UpdateWindowPos moves and resizes the hosted window to match the element's current
            // layout, before the base class handles the size change.
            this.UpdateWindowPos();

            base.OnRenderSizeChanged(sizeInfo);
        }
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only these four button messages are translated; any other message passes through
            // untouched.
            switch (msg)
            {
                case NativeMethods.WM_LBUTTONDOWN:
                    this.RaiseMouseEvent(MouseButton.Left, Mouse.MouseDownEvent);
                    break;
                case NativeMethods.WM_LBUTTONUP:
                    this.RaiseMouseEvent(MouseButton.Left, Mouse.MouseUpEvent);
                    break;
                case NativeMethods.WM_RBUTTONDOWN:
                    this.RaiseMouseEvent(MouseButton.Right, Mouse.MouseDownEvent);
                    break;
                case NativeMethods.WM_RBUTTONUP:
                    this.RaiseMouseEvent(MouseButton.Right, Mouse.MouseUpEvent);
                    break;
            }

            // The base handler runs after the routed event has been raised, so the translation
            // leaves the handled flag as it was.
            return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
        }
        /// <summary>
        /// The arguments use the primary mouse device with a timestamp of 0 and carry no pointer
        /// position, and the event is raised on this element with this element as its source.
        /// </summary>
        private void RaiseMouseEvent(MouseButton button, RoutedEvent @event)
        {
            MouseButtonEventArgs e = new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, button);
            e.RoutedEvent = @event;
            e.Source = this;

            this.RaiseEvent(e);
        }
        private static void UpdateDebugInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
        }

        private static void UpdateDragIdentifier(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
        }
        private static void UpdateGraphicsCursor(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
        }
        private static void UpdateInteraction(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
        }
        private static void UpdateIsActive(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
        }
        private static void UpdateRenderer(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
            // The null-conditional access gives null when no renderer is set instead of throwing.
            IGraphicsFrontBuffer frontBuffer = o.Renderer?.FrontBuffer;
        }
        private static void UpdateShowDebugInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphicsWin32HwndContent o = (GraphicsWin32HwndContent)d;
        }
    }
}
