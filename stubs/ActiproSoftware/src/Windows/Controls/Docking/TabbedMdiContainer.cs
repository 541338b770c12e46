// Stand-in for ActiproSoftware.Windows.Controls.Docking.TabbedMdiContainer (Actipro WPF controls): the tabbed container of document windows in the middle of a host.
namespace ActiproSoftware.Windows.Controls.Docking
{
    public class TabbedMdiContainer : DockingWindowContainer
    {
        internal TabbedMdiContainer(DockHost dockHost) : base(dockHost)
        {
        }

        internal override bool CanHold(DockingWindow window)
        {
            return window is DocumentWindow;
        }
    }
}
