// Stand-in for ActiproSoftware.Windows.Controls.Docking.DocumentWindow (Actipro WPF controls): a docking window shown in the document container in the middle of its host.
namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DocumentWindow : DockingWindow
    {
        internal override DockingMenuKind MenuKind => DockingMenuKind.DocumentTabContextMenu;
    }
}
