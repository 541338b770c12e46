/*
 * Carries the new true or false state of an undo or redo capability when it changes.
 */
using System;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public sealed class ZoomCapabilityChangedEventArgs : EventArgs
    {
        public ZoomCapabilityChangedEventArgs(bool zoomCapabilityValue)
        {
            ZoomCapability = zoomCapabilityValue;
        }

        public bool ZoomCapability { get; private set; }
    }
}
