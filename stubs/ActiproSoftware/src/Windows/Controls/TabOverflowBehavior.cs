// Stand-in for ActiproSoftware.Windows.Controls.TabOverflowBehavior (Actipro WPF controls): what a tab strip does when its tabs do not fit.
namespace ActiproSoftware.Windows.Controls
{
    public enum TabOverflowBehavior
    {
        Menu,
        Scroll,
        Shrink,
        ShrinkWithMenu
    }
}
