/*
 * Plain Windows Forms mouse state: one constructor reads the cursor for enter and leave events,
 * and the other reads a move event and treats the reported buttons as Pressed.
 */
using System.Windows.Forms;
using ZenteRix.Graphics.Api.Extensions;


namespace ZenteRix.Graphics.Wpf.Interaction
{
    internal sealed class WindowsFormsMouseEvent : WindowsFormsMouseEventBase
    {
        public WindowsFormsMouseEvent(double pixelsPerDip, Control control) : base(pixelsPerDip, control)
        {
        }

        public WindowsFormsMouseEvent(double pixelsPerDip, Control control, MouseEventArgs args) : base(pixelsPerDip, control, args, true)
        {
        }
    }
}
