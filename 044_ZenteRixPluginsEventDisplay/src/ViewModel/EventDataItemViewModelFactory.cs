/*
 * Holds the current font and priority-colouring settings and copies them into each new
 * EventDataItemViewModel. Changing a setting here affects only items created afterwards. Existing
 * items keep their own values until their own properties are set.
 */
using ZenteRix.Api.Data.Events;
using ZenteRix.Plugins.EventDisplay.Interfaces;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    internal sealed class EventDataItemViewModelFactory
    {
        public EventDataItemViewModelFactory(string fontFamily, int fontSize, bool priorityBasedColouringLow, bool priorityBasedColouringMedium, bool priorityBasedColouringHigh)
        {
            FontFamily = fontFamily;
            FontSize = fontSize;

            PriorityBasedColouringLow = priorityBasedColouringLow;
            PriorityBasedColouringMedium = priorityBasedColouringMedium;
            PriorityBasedColouringHigh = priorityBasedColouringHigh;
        }

        public string FontFamily { get; set; }

        public int FontSize { get; set; }

        public bool PriorityBasedColouringHigh { get; set; }

        public bool PriorityBasedColouringLow { get; set; }

        public bool PriorityBasedColouringMedium { get; set; }

        public IEventDataItemViewModel CreateEventDataItemViewModel(EventDataViewModel eventDataViewModel)
        {
            // Passes the settings as they are now, so items created before and after a settings
            // change differ.
            return new EventDataItemViewModel(eventDataViewModel, FontFamily, FontSize, PriorityBasedColouringLow, PriorityBasedColouringMedium, PriorityBasedColouringHigh);
        }
        
        /// <summary>
        /// Sets the flag matching the priority. Silent, and any priority without a case, leave
        /// every flag unchanged.
        /// </summary>
        public void UpdatePriorityBaseColouring(EventPriority eventPriority, bool value)
        {
            switch (eventPriority)
            {
                case EventPriority.High:
                    PriorityBasedColouringHigh = value;
                    break;
                case EventPriority.Medium:
                    PriorityBasedColouringMedium = value;
                    break;
                case EventPriority.Low:
                    PriorityBasedColouringLow = value;
                    break;
                case EventPriority.Silent:
                    break;
            }
        }
    }
}
