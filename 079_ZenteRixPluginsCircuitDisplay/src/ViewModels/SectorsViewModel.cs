/*
 * Manages the sector view models of a circuit and keeps Model.Sectors and Items in step on add,
 * insert and delete. At setup it gathers the colours already in use, gives a fresh colour to any
 * sector without one, and wraps each sector. New sectors get a numbered default name and the next
 * unused system colour. Insert turns a clicked point into a distance on the circuit, places the
 * sector at the computed index, and selects it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.CircuitDisplay.Services;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal sealed class SectorsViewModel : CircuitPositionsViewModel<SectorViewModel,Sector>
  {
    private const string DefaultNameFormat = "Sector {0}";

    private bool isVisible;
    public bool IsVisible
    {
      get => isVisible;
      set => SetProperty(ref isVisible, value);
    }
    private ICollection<AtlasColor> usedColours;

    public SectorsViewModel(CircuitDataProvider circuitDataProvider, bool isInEditMode) : base(circuitDataProvider.Circuit, circuitDataProvider, isInEditMode)
    {
      AddCommand = new DelegateCommand(Add, CanAddItem);
      InsertCommand = new DelegateCommand<Point?>(Insert, p => p.HasValue );
      DeleteCommand = new DelegateCommand(Delete);

      InitialiseItems();
    }

    private void Add()
    {
      var newSector = Create(CalculateNewDistance());
      Model.Sectors.Add(newSector);

      var vm = new SectorViewModel(newSector, CircuitDataProvider);
      Items.Add(vm);
      SelectOne(vm);
    }

    private Sector Create(double distance)
    {
      var newSector = new Sector
      {
        Distance = distance,
        Name = string.Format(DefaultNameFormat, Items.Count + 1),
        Colour = PickColour()
      };

      return newSector;
    }

    private void Delete()
    {
      // ToList takes a snapshot so items can be removed from Items while looping.
      foreach (var vm in Items.Where(i => i.IsSelected).ToList())
      {
        Items.Remove(vm);
        // Frees the colour so PickColour can hand it out again.
        usedColours.Remove(vm.Model.Colour.Value);
        Model.Sectors.Remove(vm.Model);
      }
    }

    private ICollection<AtlasColor> GetUsedColours()
    {
      return Model.Sectors
        .Where(s => s.Colour.HasValue)
        .Select(s => s.Colour.Value)
        .ToList();
    }

    private void InitialiseItems()
    {
      var models = new List<SectorViewModel>();
      var modelCount = Model.Sectors.Count;

      // Must be filled before the loop, because PickColour reads it.
      usedColours = GetUsedColours();

      for (var i = 0; i < modelCount; i++)
      {
        var model = Model.Sectors[i];
        if (!model.Colour.HasValue)
        {
          var colour = PickColour();
          model.Colour = colour;
        }
        models.Add(new SectorViewModel(model, CircuitDataProvider));
      }

      Items = new DeferredNotificationObservableCollection<SectorViewModel>(models);
    }

    private void Insert(Point? insertPoint)
    {
      var data = CircuitDataProvider.GetCircuitPositionData(insertPoint.Value);
      var sector = Create(data.Distance);

      var vm = new SectorViewModel(sector, CircuitDataProvider, data);

      // The sector goes into the same index in both lists, so Items and Model.Sectors stay
      // aligned.
      var index = CalculateNewIndex(sector);

      Model.Sectors.Insert(index, sector);
      Items.Insert(index, vm);
      SelectOne(vm);
    }

    private AtlasColor PickColour()
    {
      // Colours cycle once only two unused ones would remain. With 10 system colours, when 8 are
      // used the list is cleared and the first colour is picked again.
      if (usedColours.Count >= AtlasColors.AtlasSystemColours.Length - 2)
      {
        usedColours.Clear();
      }

      // Picks in system-colour order, so the lowest unused colour comes first.
      var newColour = AtlasColors.AtlasSystemColours.First(c => !usedColours.Contains(c));

      usedColours.Add(newColour);

      return newColour;
    }
  }
}
