// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockingMenuEventArgs (Actipro WPF controls): the menu a docking window is about to show, for handlers to change.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockingMenuEventArgs : DockingWindowEventArgs
    {
        public DockingMenuEventArgs(DockingWindow window, DockingMenuKind kind, ContextMenu menu) : base(window)
        {
            Kind = kind;
            Menu = menu;
        }

        public DockingMenuKind Kind { get; }

        public ContextMenu Menu { get; }

        public bool Handled { get; set; }
    }
}
