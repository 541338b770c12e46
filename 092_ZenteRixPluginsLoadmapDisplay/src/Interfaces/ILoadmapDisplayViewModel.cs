/*
 * Contract for the loadmap display's view model. It covers colour bar placement and palette,
 * minimum and maximum colours, X and Y bucket counts, data-point sampling settings, and whether
 * the display refreshes per lap.
 */
using ZenteRix.Api.Presentation.ViewModels;
using SciChart.Charting.Visuals.RenderableSeries;

using System.Windows.Controls;
using System.Windows.Media;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

namespace ZenteRix.Plugins.LoadmapDisplay.Interfaces
{
  interface ILoadmapDisplayViewModel : IDisplayViewModel
  {
    Dock ColourBarPlacement { get; set; }
    HeatmapColorPalette ColourMap { get; set; }
    DataPointMode DataPointMode { get; set; }
    double FixedFrequencyHertz { get; set; }
    int FixedSampleCount { get; set; }
    Color MaximumColour { get; set; }
    Color MinimumColour { get; set; }
    bool RefreshPerLap { get; set; }
    string SelectedColorBarName { get; set; }
    int XBucketCount { get; set; }
    int YBucketCount { get; set; }
  }
}
