// Stand-in for ActiproSoftware.Windows.Controls.Docking.DockingWindowsEventArgs (Actipro WPF controls): names the docking windows an event is about; closing can be cancelled.
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.Docking
{
    public class DockingWindowsEventArgs : EventArgs
    {
        public DockingWindowsEventArgs(IList<DockingWindow> windows)
        {
            Windows = windows;
        }

        public IList<DockingWindow> Windows { get; }

        /// <summary>
        /// Set by a handler of a closing event to keep the windows open.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Set by a handler that has dealt with the event, so that others leave it.
        /// </summary>
        public bool Handled { get; set; }
    }
}
