/*
 * Shared Windows Forms implementation of the mouse state. Every constructor chains into the
 * control-only one, which stores the control and records the modifier keys once, so the flags
 * describe the keyboard at the time the event is handled. The other constructors then set the
 * position, converted with the pixels-per-DIP factor, and the per-button states. Mouse capture is
 * applied to the control that raised the event.
 */
using System.Windows;
using System.Windows.Forms;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Interfaces;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal abstract class WindowsFormsMouseEventBase : IGraphicsMouseEventState
    {
        private readonly Control control;

        protected WindowsFormsMouseEventBase(double pixelsPerDip, Control control) : this(control)
        {
            // Cursor.Position is in screen coordinates, so it is converted to client coordinates
            // before scaling; the button states stay at their default value.
            Position = control.PointToClient(Cursor.Position).ToWindows(pixelsPerDip);
        }

        protected WindowsFormsMouseEventBase(double pixelsPerDip, Control control, MouseEventArgs args, bool isMousePressed) : this(control)
        {
            Position = args.Location.ToWindows(pixelsPerDip);
            LeftButton = args.Button.ToMouseButtonState(MouseButtons.Left, isMousePressed);
            MiddleButton = args.Button.ToMouseButtonState(MouseButtons.Middle, isMousePressed);
            RightButton = args.Button.ToMouseButtonState(MouseButtons.Right, isMousePressed);
        }

        protected WindowsFormsMouseEventBase(Control control)
        {
            this.control = control;
            // These checks test equality, not flags, so any combination is reported as none
            // pressed; for example, Alt+Shift gives false for both.
            IsAltPressed = Control.ModifierKeys == Keys.Alt;
            IsControlPressed = Control.ModifierKeys == Keys.Control;
            IsShiftPressed = Control.ModifierKeys == Keys.Shift;
        }

        public bool IsAltPressed { get; }

        public bool IsControlPressed { get; }

        public bool IsShiftPressed { get; }

        public GraphicsMouseButtonState LeftButton { get; protected set; }

        public GraphicsMouseButtonState MiddleButton { get; protected set; }

        public Point Position { get; }

        public GraphicsMouseButtonState RightButton { get; protected set; }

        /// <summary>
        /// Capture is read back after it is set, so the result reports whether the control actually
        /// holds the capture.
        /// </summary>
        public bool CaptureMouse()
        {
            control.Capture = true;
            return control.Capture;
        }

        public void ReleaseMouseCapture()
        {
            control.Capture = false;
        }
    }
}
