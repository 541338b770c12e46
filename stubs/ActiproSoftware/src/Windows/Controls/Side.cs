// Stand-in for ActiproSoftware.Windows.Controls.Side (Actipro WPF controls): the side of a host that something docks to.
namespace ActiproSoftware.Windows.Controls
{
    public enum Side
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
