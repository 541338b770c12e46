/*
 * The same six block bar settings exposed on the display view model, alongside the members of the
 * base display view model interface.
 */
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;

namespace ZenteRix.Plugins.BlockBarDisplay.Interfaces
{
   internal interface IBlockBarDisplayViewModel : IDisplayViewModel
   {
      bool DisplayParameterUseGradientColour { get; set; }
      bool DisplayParameterUseConditionalColouring { get; set; }
      AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
      Enumerations.DisplayOrientations DisplayOrientation { get; set; }
      bool DisplayParameterUseZeroValue { get; set; }
      double DisplayParameterZeroValue { get; set; }
   }
}
