using ZenteRix.Api.Data.Events;

namespace ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility
{
    /// <summary>
    /// A helper model to deal with event visibility in the event marker contol.
    /// </summary>
    internal interface IEventRetrievalAndVisibility
    {
        bool MaskAll { get; set; }
        bool MaskHigh { get; set; }
        bool MaskLow { get; set; }
        bool MaskMedium { get; set; }

        bool ShowEventIndicators { get; set; }
        /// <summary>
        /// Read only because it is derived from the masks; UpdateRetrieve refreshes it.
        /// </summary>
        bool RetrieveAndDisplayEventData { get; }

        EventPriority ToPriorityMask { get; }

        /// <summary>
        /// Loads the masks and the indicator flag from the view model in one call.
        /// </summary>
        void InitialiseValuesFromViewModel(bool maskEventsAll, bool maskEventsHigh, bool maskEventsMedium, bool maskEventsLow, bool showEventIndicators);
        void UpdateRetrieve();
    }
}
