/*
 * Settings-panel contract that adds data-point sampling mode, fixed rate or count, and title-bar
 * visibility to the base display settings.
 */
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

namespace ZenteRix.Plugins.LoadmapDisplay.Interfaces
{
  interface ILoadmapDisplayPropertiesViewModel : IDisplayPropertiesViewModel
  {
    DataPointMode DataPointMode { get; set; }
    double FixedFrequencyHertz { get; set; }
    int FixedSampleCount { get; set; }
    bool TitleBarVisible { get; set; }

  }
}
