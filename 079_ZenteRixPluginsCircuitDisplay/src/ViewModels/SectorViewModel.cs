/*
 * Adds a colour brush to a sector's position view model. Both constructors find the brush in
 * AtlasSystemBrushes whose colour string matches the sector's stored colour. They fall back to the
 * first brush when nothing matches or no colour is stored. The setter writes the chosen colour
 * back to the model as a string.
 */
using System.Linq;

using System.Windows.Media;

using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Plugins.CircuitDisplay.Services;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal class SectorViewModel : CircuitPositionViewModel<Sector>
  {
    private SolidColorBrush colour;
    public SolidColorBrush Colour
    {
      get => colour;
      set
      {
        if (SetProperty(ref colour, value))
        {
          // The model is updated only when SetProperty reports a change.
          Model.Colour = new AtlasColor(value.Color.ToString());
        }
      }
    }

    public SectorViewModel(Sector sector, CircuitDataProvider circuitDataProvider) : base(sector, circuitDataProvider)
    {
      if (sector.Colour.HasValue)
      {
        var sectorColorValue = sector.Colour.Value.ToString();
        // Assigns the field directly, not through the setter, so construction does not rewrite the
        // model's colour.
        colour = ColorExtensions.AtlasSystemBrushes.FirstOrDefault(b => b.Color.ToString() == sectorColorValue) ?? ColorExtensions.AtlasSystemBrushes.First();
      }
      else
      {
        colour = ColorExtensions.AtlasSystemBrushes.First();
      }
    }

    public SectorViewModel(Sector sector, CircuitDataProvider circuitDataProvider, CircuitPositionData circuitPositionData) : base(sector, circuitDataProvider, circuitPositionData)
    {
      if (sector.Colour.HasValue)
      {
        var sectorColorValue = sector.Colour.Value.ToString();
        colour = ColorExtensions.AtlasSystemBrushes.FirstOrDefault(b => b.Color.ToString() == sectorColorValue) ?? ColorExtensions.AtlasSystemBrushes.First();
      }
      else
      {
        colour = ColorExtensions.AtlasSystemBrushes.First();
      }
    }
  }
}
