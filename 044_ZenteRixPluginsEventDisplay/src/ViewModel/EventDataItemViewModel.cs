/*
 * Holds per-row display state for one event in the grid: the EventDataViewModel itself, font
 * settings, alternating row colours and per-priority colouring flags. Every setter raises a change
 * notification so bindings update. Initial values come from the constructor, which
 * EventDataItemViewModelFactory calls with its current settings.
 */
using ZenteRix.Plugins.EventDisplay.Interfaces;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    public class EventDataItemViewModel : ViewModelBase, IEventDataItemViewModel
    {
        private EventDataViewModel eventData;
        private bool isVisible = true;
        private string fontFamily;
        private int fontSize;
        /// <summary>
        /// Default ARGB colours for even and odd alternation rows.
        /// </summary>
        private string alternationIndexZeroRowBackgroundColour = "#FF1C1C1C";
        private string alternationIndexOneRowBackgroundColour = "#FF0F0F0F";

        private bool priorityBasedColouringLow;
        private bool priorityBasedColouringMedium;
        private bool priorityBasedColouringHigh;

        /// <summary>
        /// Stores values unchecked: a null eventData leaves IsVisible true, and a fontSize of 0 is
        /// kept, unlike the property setters.
        /// </summary>
        public EventDataItemViewModel(EventDataViewModel eventData, string fontFamily, int fontSize,
            bool priorityBasedColouringLow, bool priorityBasedColouringMedium, bool priorityBasedColouringHigh)
        {
            this.eventData = eventData;
            this.fontFamily = fontFamily;
            this.fontSize = fontSize;
            this.priorityBasedColouringLow = priorityBasedColouringLow;
            this.priorityBasedColouringMedium = priorityBasedColouringMedium;
            this.priorityBasedColouringHigh = priorityBasedColouringHigh;
        }

        /// <summary>
        /// Setting null hides the row through IsVisible, and setting a non-null value shows it
        /// again. Two notifications are raised.
        /// </summary>
        public EventDataViewModel EventData
        {
            get => eventData;
            set
            {
                eventData = value;
                NotifyPropertyChanged(nameof(EventData));
                IsVisible = eventData != null;
            }
        }

        public string FontFamily
        {
            get => fontFamily;
            set
            {
                fontFamily = value;
                NotifyPropertyChanged(nameof(FontFamily));
            }
        }

        public int FontSize
        {
            get => fontSize;
            set
            {
                // Clamps non-positive sizes to 1, so 0 or -5 both become 1.
                fontSize = value <= 0 ? 1 : value;
                NotifyPropertyChanged(nameof(FontSize));
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                NotifyPropertyChanged(nameof(IsVisible));
            }
        }

        public string AlternationIndexZeroRowBackgroundColour
        {
            get => alternationIndexZeroRowBackgroundColour;
            set
            {
                alternationIndexZeroRowBackgroundColour = value;
                NotifyPropertyChanged(nameof(AlternationIndexZeroRowBackgroundColour));
            }
        }

        public string AlternationIndexOneRowBackgroundColour
        {
            get => alternationIndexOneRowBackgroundColour;
            set
            {
                alternationIndexOneRowBackgroundColour = value;
                NotifyPropertyChanged(nameof(AlternationIndexOneRowBackgroundColour));
            }
        }

        /// <summary>
        /// Exposes the high-priority colouring flag under a background-colour name. The Medium and
        /// Low properties below do the same.
        /// </summary>
        public bool BackgroundColourHigh
        {
            get => priorityBasedColouringHigh;
            set
            {
                priorityBasedColouringHigh = value;
                NotifyPropertyChanged(nameof(BackgroundColourHigh));
            }
        }

        public bool BackgroundColourMedium
        {
            get => priorityBasedColouringMedium;
            set
            {
                priorityBasedColouringMedium = value;
                NotifyPropertyChanged(nameof(BackgroundColourMedium));
            }
        }

        public bool BackgroundColourLow
        {
            get => priorityBasedColouringLow;
            set
            {
                priorityBasedColouringLow = value;
                NotifyPropertyChanged(nameof(BackgroundColourLow));
            }
        }
    }
}
