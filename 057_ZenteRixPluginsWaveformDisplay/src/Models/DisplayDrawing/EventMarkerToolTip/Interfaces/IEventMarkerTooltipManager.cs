/*
 * Declares the state of the event marker tooltip: its data list, visibility and WPF rectangle,
 * each settable. The DataChanged, PositionChanged and VisibilityChanged events are paired with
 * these by name.
 */
using System.Collections.Generic;
using System.Windows;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.Interfaces
{
    internal interface IEventMarkerTooltipManager
    {
        event System.EventHandler<EventMarkerDataChangedEventArgs> DataChanged;
        event System.EventHandler<EventMarkerPositionChangedEventArgs> PositionChanged;
        event System.EventHandler<EventMarkerVisibilityChangedEventArgs> VisibilityChanged;

        IList<EventTooltipData> Data { get; set; }
        bool IsVisible { get; set; }
        Rect Position { get; set; }
    }
}
