/*
 * Parameter property values the block bar uses: display, warning and critical bounds plus the
 * flags for showing the critical and warning limits on the bar.
 */
using ZenteRix.Api.Presentation.ParameterProperties;

namespace ZenteRix.Plugins.BlockBarDisplay.Interfaces
{
   internal interface IBlockBarDisplayParameterPropertiesViewModel : ISelectedParameterPropertiesViewModel
   {
      bool ShowCriticalLimits { get; set; }
      bool ShowWarningLimits { get; set; }
      double CriticalMaximum { get; set; }
      double CriticalMinimum { get; set; }
      double DisplayMaximum { get; set; }
      double DisplayMinimum { get; set; }
      double WarningMaximum { get; set; }
      double WarningMinimum { get; set; }
   }
}
