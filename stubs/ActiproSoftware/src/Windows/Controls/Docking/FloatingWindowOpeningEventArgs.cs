// Stand-in for ActiproSoftware.Windows.Controls.Docking.FloatingWindowOpeningEventArgs (Actipro WPF controls): the host and container of a floating window about to open.
using System;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class FloatingWindowOpeningEventArgs : EventArgs
    {
        public FloatingWindowOpeningEventArgs(DockHost dockHost, object dockHostChild)
        {
            DockHost = dockHost;
            DockHostChild = dockHostChild;
        }

        public DockHost DockHost { get; }

        /// <summary>
        /// The container that holds the floated windows: a <see cref="ToolWindowContainer"/> for tool
        /// windows, a <see cref="TabbedMdiContainer"/> for documents.
        /// </summary>
        public object DockHostChild { get; }
    }
}
