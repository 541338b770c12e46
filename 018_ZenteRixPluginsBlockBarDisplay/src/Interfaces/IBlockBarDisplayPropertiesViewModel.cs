/*
 * Display property settings for the block bar: colouring flags, refresh rate, orientation and zero
 * line. The controller receives matching values through its work items.
 */
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;

namespace ZenteRix.Plugins.BlockBarDisplay.Interfaces
{
   internal interface IBlockBarDisplayPropertiesViewModel : IDisplayPropertiesViewModel
   {
      bool DisplayParameterUseGradientColour { get; set; }
      bool DisplayParameterUseConditionalColouring { get; set; }
      AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
      Enumerations.DisplayOrientations DisplayOrientation { get; set; }
      bool DisplayParameterUseZeroValue { get; set; }
      double DisplayParameterZeroValue { get; set; }
   }
}
