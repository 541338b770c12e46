using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Plugins.CountdownTimerDisplay.Interfaces
{
    /// <summary>
    /// Panel-side settings; colours and font families are held as strings so they can be stored as
    /// property values.
    /// </summary>
    internal interface ICountdownTimerDisplayViewModel : IDisplayViewModel
    {
        string TimerTextColor { get; set; }
        string TimerTextFontFamily { get; set; }
        int TimerTextFontSize { get; set; }

        string DescriptionTextColor { get; set; }
        string DescriptionTextFontFamily { get; set; }
        int DescriptionTextFontSize { get; set; }

        string DescriptionTextValuePreExpiry { get; set; }
        string DescriptionTextValueAfterExpiry { get; set; }

        PluginDisplayPropertyOptions.CountdownTimerMode TimerMode { get; set; }
        int TimerExpiryHour { get; set; }
        int TimerExpiryMinute { get; set; }
        int TimerOffsetHour { get; set; }
        int TimerOffsetMinute { get; set; }
    }
}
