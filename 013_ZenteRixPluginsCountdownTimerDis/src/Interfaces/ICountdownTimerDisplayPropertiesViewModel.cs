using System.Windows.Media;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Plugins.CountdownTimerDisplay.Interfaces
{
    /// <summary>
    /// Settings-dialog counterpart of ICountdownTimerDisplayViewModel; colours and fonts are typed
    /// as WPF Color and FontFamily here rather than strings.
    /// </summary>
    internal interface ICountdownTimerDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        Color TimerTextColor { get; set; }
        FontFamily TimerTextFontFamily { get; set; }
        int TimerTextFontSize { get; set; }

        Color DescriptionTextColor { get; set; }
        FontFamily DescriptionTextFontFamily { get; set; }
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
