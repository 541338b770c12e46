/*
 * Represents a Windows Forms button press or release. A Windows Forms event carries only the
 * buttons that raised it, so the constructor takes those states from the base class and copies the
 * other buttons' states from the previous button event. ClickCount is taken from the event's click
 * count.
 */
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using System.Windows.Forms;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal sealed class WindowsFormsMouseButtonEvent : WindowsFormsMouseEventBase, IGraphicsMouseButtonEventState
    {
        public WindowsFormsMouseButtonEvent(double pixelsPerDip, Control control, MouseEventArgs args, bool isMousePressed, IGraphicsMouseButtonEventState prevState) : base(pixelsPerDip, control, args, isMousePressed)
        {
            // Buttons are checked in the order Left, Middle, Right, and the first one that is not
            // None becomes ChangedButton. For example, a right-button release gives Left=None,
            // Middle=None, Right=Released, so Left and Middle are copied from prevState. If no
            // button is set, for example for an X button, ChangedButton keeps its default value
            // and nothing is copied.
            if (LeftButton != GraphicsMouseButtonState.None)
            {
                ChangedButton = GraphicsMouseButton.Left;
                if (prevState != null)
                {
                    MiddleButton = prevState.MiddleButton;
                    RightButton = prevState.RightButton;
                }
            }
            else if (MiddleButton != GraphicsMouseButtonState.None)
            {
                ChangedButton = GraphicsMouseButton.Middle;
                if (prevState != null)
                {
                    LeftButton = prevState.LeftButton;
                    RightButton = prevState.RightButton;
                }
            }
            else if (RightButton != GraphicsMouseButtonState.None)
            {
                ChangedButton = GraphicsMouseButton.Right;
                if (prevState != null)
                {
                    LeftButton = prevState.LeftButton;
                    MiddleButton = prevState.MiddleButton;
                }
            }
            ClickCount = args.Clicks;
        }

        public GraphicsMouseButton ChangedButton { get; }

        public int ClickCount { get; }
    }
}
