/*
 * Contract for the bar display view model: display, scoped-activity and change-notification
 * members, plus the background colour, the automatic refresh rate, and a call that resends the
 * latest display data.
 */
using System.ComponentModel;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.ViewModels;
using WPFMediaColor = System.Windows.Media.Color;

namespace ZenteRix.Plugins.BarDisplay.Interfaces
{
    internal interface IBarDisplayViewModel : IDisplayViewModel, IScopedActiveViewModel, INotifyPropertyChanged
    {
        WPFMediaColor DisplayBackgroundColor { get; set; }

        AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }

        void ResendLatestDisplayData();
    }
}
