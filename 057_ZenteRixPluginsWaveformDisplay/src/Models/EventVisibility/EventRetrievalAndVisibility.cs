/*
 * Tracks which event priorities are masked and whether event indicators are shown. From these it
 * derives whether event data is retrieved and displayed at all, and which priorities to request.
 * Every setter calls UpdateRetrieve, even when the new value equals the old one, so
 * RetrieveAndDisplayEventData always matches the latest settings.
 */
using ZenteRix.Api.Data.Events;

namespace ZenteRix.Plugins.WaveformDisplay.Models.EventVisibility
{
    internal sealed class EventRetrievalAndVisibility : IEventRetrievalAndVisibility
    {
        private bool maskAll;
        private bool maskHigh;
        private bool maskLow;
        private bool maskMedium;
        private bool showEventIndicators;

        // Update the RetrieveAndDisplayEventData 
        public bool MaskAll
        {
            get => maskAll;
            set
            {
                maskAll = value;
                UpdateRetrieve();
            }
        }

        public bool MaskHigh
        {
            get => maskHigh;
            set
            {
                maskHigh = value;
                UpdateRetrieve();
            }
        }

        public bool MaskLow
        {
            get => maskLow;
            set
            {
                maskLow = value;
                UpdateRetrieve();
            }
        }

        public bool MaskMedium
        {
            get => maskMedium;
            set
            {
                maskMedium = value;
                UpdateRetrieve();
            }
        }

        public bool RetrieveAndDisplayEventData { get; private set; }

        public bool ShowEventIndicators
        {
            get => showEventIndicators;
            set
            {
                showEventIndicators = value;
                UpdateRetrieve();
            }
        }

        public EventPriority ToPriorityMask
        {
            get
            {
                // Starts from every priority and removes each masked one. MaskAll is not read
                // here, so it affects only RetrieveAndDisplayEventData.
                var priorityMask = EventPriority.All;
                if (MaskLow)
                {
                    // XOR clears the bit only because All already contains it; using
                    // it on a mask without the bit would set it instead.
                    priorityMask ^= EventPriority.Low;
                }

                if (MaskMedium)
                {
                    priorityMask ^= EventPriority.Medium;
                }

                if (MaskHigh)
                {
                    priorityMask ^= EventPriority.High;
                }

                return priorityMask;
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so UpdateRetrieve runs five times, and the last
        /// run sees all five values.
        /// </summary>
        public void InitialiseValuesFromViewModel(bool maskEventsAll,
                                                  bool maskEventsHigh,
                                                  bool maskEventsMedium,
                                                  bool maskEventsLow,
                                                  bool showEventIndicators)
        {
            MaskAll = maskEventsAll;
            MaskHigh = maskEventsHigh;
            MaskMedium = maskEventsMedium;
            MaskLow = maskEventsLow;
            ShowEventIndicators = showEventIndicators;
        }

        public void UpdateRetrieve()
        {
            // Retrieval needs indicators shown, MaskAll off and at least one priority unmasked.
            // Masking High, Medium and Low together therefore gives false, the same as MaskAll.
            var retrieveData = ShowEventIndicators && !MaskAll;
            if (retrieveData)
            {
                retrieveData = !MaskHigh || !MaskMedium || !MaskLow;
            }

            RetrieveAndDisplayEventData = retrieveData;
        }
    }
}
