/*
 * Shared WPF implementation of the mouse state. The constructor takes everything from the event
 * and from the keyboard at construction time: the position relative to the given element, the
 * three button states and the modifier keys. Mouse capture is delegated to that same element.
 */
using System.Windows;
using System.Windows.Input;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal abstract class WpfMouseEventBase : IGraphicsMouseEventState
    {
        private readonly IInputElement element;

        protected WpfMouseEventBase(IInputElement element, MouseEventArgs args)
        {
            this.element = element;
            // The position is relative to the element passed in, not to the window.
            Position = args.GetPosition(element);
            // WPF reports a state for every button, so these values are always Pressed or Released
            // and never None.
            LeftButton = args.LeftButton.ToMouseButtonState();
            MiddleButton = args.MiddleButton.ToMouseButtonState();
            RightButton = args.RightButton.ToMouseButtonState();
            // Each modifier counts when either its left or its right key is down, and combinations
            // are allowed, so Alt and Shift can both be true.
            IsAltPressed = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            IsControlPressed = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            IsShiftPressed = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        public bool IsAltPressed { get; }

        public bool IsControlPressed { get; }

        public bool IsShiftPressed { get; }

        public GraphicsMouseButtonState LeftButton { get; }

        public GraphicsMouseButtonState MiddleButton { get; }

        public Point Position { get; }

        public GraphicsMouseButtonState RightButton { get; }

        public bool CaptureMouse()
        {
            return element.CaptureMouse();
        }

        public void ReleaseMouseCapture()
        {
            element.ReleaseMouseCapture();
        }
    }
}
