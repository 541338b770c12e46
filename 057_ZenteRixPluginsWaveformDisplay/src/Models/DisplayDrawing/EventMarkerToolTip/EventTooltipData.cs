/*
 * Holds one event's tooltip entry: priority, id, group, a settable selection flag and one prebuilt
 * display line.
 */
using ZenteRix.Api.Data.Events;
namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip
{
    internal sealed class EventTooltipData
    {
        public EventTooltipData(EventPriority priority, string eventId, string timestampString, string description, string eventGroup, string status)
        {
            Priority = priority;
            // Timestamp, bracketed id, then trimmed description and status; e.g. "T", "E1",
            // "Overrun  ", "Open " gives "T [E1] Overrun Open"; a null description or status
            // throws here.
            DisplayTextCombined = $"{timestampString} [{eventId}] {description.TrimEnd()} {status.TrimEnd()}";
            EventId = eventId;
            EventGroup = eventGroup;
        }
        public string DisplayTextCombined { get; }
        public string EventGroup { get; }
        public string EventId { get; }
        public bool IsSelected { get; set; }

        public EventPriority Priority { get; }
    }
}
