/*
 * Per-parameter properties contract adding warning and critical limit ranges with show flags, a
 * format string, and primary and secondary shading colours to
 * ISelectedParameterPropertiesViewModel.
 */
using System.Windows.Media;

using ZenteRix.Api.Presentation.ParameterProperties;

namespace ZenteRix.Plugins.SummaryDisplay.ParameterProperties {
    internal interface ISummaryDisplayParameterPropertiesViewModel : ISelectedParameterPropertiesViewModel {
        double CriticalMaximum { get; set; }
        double CriticalMinimum { get; set; }
        string FormatString { get; set; }
        Color ShadingColorPrimary { get; set; }
        Color ShadingColorSecondary { get; set; }
        bool ShowCriticalLimits { get; set; }
        bool ShowShading { get; set; }
        bool ShowWarningLimits { get; set; }
        double WarningMaximum { get; set; }
        double WarningMinimum { get; set; }
    }
}
