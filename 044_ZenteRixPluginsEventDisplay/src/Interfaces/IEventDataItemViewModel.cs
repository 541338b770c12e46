/*
 * Describes one displayed event row: its visibility, font, alternating row background colours,
 * three per-priority background flags and the EventDataViewModel it wraps.
 */
using ZenteRix.Plugins.EventDisplay.ViewModel;

namespace ZenteRix.Plugins.EventDisplay.Interfaces
{
    public interface IEventDataItemViewModel
    {
        bool IsVisible { get; set; }
        int FontSize { get; set; }
        string FontFamily { get; set; }        
        /// <summary>
        /// Colours are held as strings here, not as Color values.
        /// </summary>
        string AlternationIndexOneRowBackgroundColour { get; set; }
        string AlternationIndexZeroRowBackgroundColour { get; set; }
        bool BackgroundColourLow { get; set; }
        bool BackgroundColourMedium { get; set; }
        bool BackgroundColourHigh { get; set; }
        EventDataViewModel EventData { get; set; }
    }
}
