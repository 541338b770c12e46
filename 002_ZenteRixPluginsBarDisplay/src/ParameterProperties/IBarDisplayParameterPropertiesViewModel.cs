/*
 * Contract for bar display parameter properties: the axis interval count plus the display,
 * critical and warning limits, each readable and writable, on top of the shared selected-parameter
 * properties.
 */
using ZenteRix.Api.Presentation.ParameterProperties;

namespace ZenteRix.Plugins.BarDisplay.ParameterProperties
{
    internal interface IBarDisplayParameterPropertiesViewModel : ISelectedParameterPropertiesViewModel
    {
        int NumberOfAxisIntervals { get; set; }
        double CriticalMaximum { get; set; }
        double CriticalMinimum { get; set; }
        double DisplayMaximum { get; set; }
        double DisplayMinimum { get; set; }
        double WarningMaximum { get; set; }
        double WarningMinimum { get; set; }
    }
}
