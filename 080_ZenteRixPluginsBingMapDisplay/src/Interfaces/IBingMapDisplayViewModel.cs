/*
 * Defines the settings contract for a map display view model: three base interfaces, including
 * INotifyPropertyChanged, plus settable refresh rate, GPS format and location-lock options.
 */
using System.ComponentModel;

using DisplayPropertyOptions = ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.BingMapDisplay.Helpers;

namespace ZenteRix.Plugins.BingMapDisplay.Interfaces
{
    interface IBingMapDisplayViewModel : IDisplayViewModel, IScopedActiveViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// The rate's enum comes from the shared display-property options, not from this plugin.
        /// </summary>
        DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }

        GpsValueConverterHelper.GpsDataFormat SessionDataGpsFormat { get; set; }

        bool MapLockLocationToCenter { get; set; }
    }
}
