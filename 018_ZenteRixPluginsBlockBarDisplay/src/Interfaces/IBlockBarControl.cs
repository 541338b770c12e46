/*
 * Surface the controller drives. It receives the parent parameter set model, the colour settings
 * and orientation, the limit positions and a fill value as percentages of the display range, and
 * it can be cleared. The controller calls it only from its work queue processors and only after it
 * has checked that a control is set.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Model;

namespace ZenteRix.Plugins.BlockBarDisplay.Interfaces
{
   internal interface IBlockBarControl
   {
      ParameterSetModel ParameterSetModel { get; set; }

      void ClearDisplay();

      void SetDisplayColoursAndOrientation(string parameterColour, bool useGradientColour, bool useConditionalColours,
                                           Enumerations.DisplayOrientations displayOrientation,
                                           AtlasColor backgroundColor);

      /// <summary>
      /// The controller passes these percentages positionally, followed by the zero line flag and
      /// its percentage.
      /// </summary>
      void SetDisplayParameterLimits(bool showCriticalLimits, bool showWarningLimits, double criticalMaxPercentage,
                                     double criticalMinPercentage, double warningMaxPercentage,
                                     double warningMinPercentage, bool useZeroValuePercentage, double zeroValuePercentage);

      /// <summary>
      /// The percentage is not clamped, so it may fall below 0 or above 100; each flag is true when
      /// the value is strictly outside the critical or warning bounds.
      /// </summary>
      void SetDisplayValue(double newDisplayValuePercentage, bool inCriticalRegion, bool inWarningRegion);
   }
}
