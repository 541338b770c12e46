/*
 * Event arguments carrying one bool for an event-marker visibility change, set at construction and
 * read-only afterwards.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments
{
    internal sealed class EventMarkerVisibilityChangedEventArgs : EventArgs
    {
        public EventMarkerVisibilityChangedEventArgs(bool visibility)
        {
            Visibility = visibility;
        }
        public bool Visibility { get; }
    }
}
