// Stand-in for ActiproSoftware.Windows.Controls.Docking.Primitives.SplitContainerSplitter (Actipro WPF controls): the bar dragged to resize a docked container.
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Docking.Primitives
{
    /// <summary>
    /// Sits between a docked tool window container and the rest of its host; dragging it changes
    /// the container's width (left/right) or height (top/bottom).
    /// </summary>
    public class SplitContainerSplitter : Thumb
    {
        private const double Thickness = 5d;

        internal SplitContainerSplitter(Side side)
        {
            Side = side;
            if (side == Side.Left || side == Side.Right)
            {
                Width = Thickness;
                Cursor = Cursors.SizeWE;
            }
            else
            {
                Height = Thickness;
                Cursor = Cursors.SizeNS;
            }
        }

        internal Side Side { get; }
    }
}
