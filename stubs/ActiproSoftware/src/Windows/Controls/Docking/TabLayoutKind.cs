// Stand-in for ActiproSoftware.Windows.Controls.Docking.TabLayoutKind (Actipro WPF controls): whether a document tab is a standard or a pinned tab.
namespace ActiproSoftware.Windows.Controls.Docking
{
    public enum TabLayoutKind
    {
        Standard,
        Pinned
    }
}
