// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockingMenuKind (Actipro WPF controls): which docking menu is opening; the callers test the numbers 4 and 7.
namespace ActiproSoftware.Windows.Controls.Docking
{
    public enum DockingMenuKind
    {
        DocumentTabContextMenu = 4,
        ToolWindowTabContextMenu = 7
    }
}
