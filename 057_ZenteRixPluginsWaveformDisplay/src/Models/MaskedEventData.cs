/*
 * Holds a masked event's priority, text, group and id, all fixed at construction. The selection
 * flag is its only property with a public setter, so it can be toggled afterwards.
 */
using ZenteRix.Api.Data.Events;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal class MaskedEventData{

        public MaskedEventData(EventPriority priority, string maskedEventText, string eventGroup, string eventId)
        {
            Priority = priority;
            MaskedEventText = maskedEventText;
            EventGroup = eventGroup;
            EventId = eventId;
        }
        public string EventGroup { get; private set; }
        public string EventId { get; private set; }
        public bool IsMaskedEventSelected { get; set; }
        public string MaskedEventText { get; private set; }
        public EventPriority Priority { get; private set; }
    }
}
