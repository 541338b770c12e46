// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs (Actipro WPF controls): names the docking window an event is about.
using System;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; }
    }
}
