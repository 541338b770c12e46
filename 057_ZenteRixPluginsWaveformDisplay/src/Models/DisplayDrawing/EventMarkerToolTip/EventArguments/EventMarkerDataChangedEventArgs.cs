/*
 * Event arguments carrying the tooltip entries for an event-marker data change.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments
{
    internal sealed class EventMarkerDataChangedEventArgs : EventArgs
    {
        public EventMarkerDataChangedEventArgs(IList<EventTooltipData> data)
        {
            // The list reference is stored as given, without copying or a null check.
            Data = data;
        }

        public IList<EventTooltipData> Data { get; private set; }
    }
}
