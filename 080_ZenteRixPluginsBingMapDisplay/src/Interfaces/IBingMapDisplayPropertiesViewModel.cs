using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Plugins.BingMapDisplay.Helpers;

namespace ZenteRix.Plugins.BingMapDisplay.Interfaces
{
    /// <summary>
    /// The view model for the display properties
    /// </summary>
    internal interface IBingMapDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        /// <summary>
        /// Hz at which to refresh the display.
        /// </summary>
        AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the map should center itself on the current location or remain static. Setting this property dynamically updates the map if required.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the map should center itself on the current location; otherwise, <c>false</c>.
        /// </value>
        bool MapLockLocationToCenter { get; set; }

        /// <summary>
        /// Defines the Gps Format shown in the map.
        /// </summary>
        GpsValueConverterHelper.GpsDataFormat SessionDataGpsFormat { get; set; }
    }
}
