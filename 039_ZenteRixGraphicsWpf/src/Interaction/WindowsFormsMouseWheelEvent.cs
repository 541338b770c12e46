/*
 * Windows Forms wheel state: isMousePressed is false, so any reported button reads Released, and
 * Delta is the event's raw wheel delta.
 */
using ZenteRix.Graphics.Api.Interfaces;
using System.Windows.Forms;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal sealed class WindowsFormsMouseWheelEvent : WindowsFormsMouseEventBase, IGraphicsMouseWheelEventState
    {
        public WindowsFormsMouseWheelEvent(double pixelsPerDip, Control control, MouseEventArgs args) : base(pixelsPerDip, control, args, false)
        {
            Delta = args.Delta;
        }

        public int Delta { get; }
    }
}
