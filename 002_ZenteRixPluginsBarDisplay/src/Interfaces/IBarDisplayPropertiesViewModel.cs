/*
 * Extends the shared display properties view model contract with a readable and writable automatic
 * data refresh rate.
 */
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.BarDisplay.Interfaces
{
    public interface IBarDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
    }
}
