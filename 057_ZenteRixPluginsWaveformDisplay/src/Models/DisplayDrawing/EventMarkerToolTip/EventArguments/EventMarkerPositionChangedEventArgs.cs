/*
 * Event arguments carrying a WPF Rect for an event-marker position change, fixed at construction
 * and read-only afterwards.
 */
using System;
using System.Windows;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments
{
    internal sealed class EventMarkerPositionChangedEventArgs : EventArgs
    {
        public EventMarkerPositionChangedEventArgs(Rect position)
        {
            Position = position;
        }
        public Rect Position { get; }
    }
}
