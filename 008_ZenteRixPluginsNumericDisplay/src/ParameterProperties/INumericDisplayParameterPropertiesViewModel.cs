/*
 * Per-parameter property sheet contract. It extends the selected-parameter properties view model
 * with a format string, a display range, and critical and warning limits, each with a flag to show
 * them.
 */
using ZenteRix.Api.Presentation.ParameterProperties;

namespace ZenteRix.Plugins.NumericDisplay.ParameterProperties
{
    internal interface INumericDisplayParameterPropertiesViewModel : ISelectedParameterPropertiesViewModel
    {
        string FormatString { get; set; }
        double DisplayMaximum { get; set; }
        double DisplayMinimum { get; set; }

        bool ShowCriticalLimits { get; set; }

        bool ShowWarningLimits { get; set; }

        double CriticalMaximum { get; set; }

        double CriticalMinimum { get; set; }

        double WarningMaximum { get; set; }

        double WarningMinimum { get; set; }
    }
}
