/*
 * Exposes a circuit model's name, notes, length and main straight bounds for binding. Each setter
 * writes through to the model and raises a notification only when the value changes. The class
 * also holds display state: a colour map, a cursor position and angle, and a start-line angle
 * worked out once in the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Circuit.Common.Extensions;
using ZenteRix.Plugins.CircuitDisplay.Models;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal sealed class CircuitViewModel : SelectableWrapperViewModel<Circuit.Common.Circuit>
  {
    private IReadOnlyList<OffsetColor> circuitColorMap;
    private double cursorAngle;
    private Point? cursorPosition;

    public CircuitViewModel(Circuit.Common.Circuit model) : base(model, true)
    {
      // Index 2 is read below, so at least three points are needed. With fewer, StartPositionAngle
      // stays 0.
      if (Model.DataPoints.Count > 2)
      {
        var startPoint = Model.DataPoints[0];
        var startPoint2 = Model.DataPoints[2];

        // Takes GetAngle from the first point to the third and subtracts 90. For example, a
        // reported 90 gives 0.
        StartPositionAngle = startPoint.GetAngle(startPoint2) - 90;
      }
    }

    public IReadOnlyList<OffsetColor> CircuitColorMap
    {
      get => circuitColorMap;
      set => SetProperty(ref circuitColorMap, value);
    }

    public double CursorAngle
    {
      get => cursorAngle;
      private set => SetProperty(ref cursorAngle, value);
    }

    public Point? CursorPosition
    {
      get => cursorPosition;
      private set => SetProperty(ref cursorPosition, value);
    }

    public DelegateCommand FinishCommand { get; private set; }

    /// <summary>
    /// Length maps to the model's Distance and, unlike the position view models, is stored without
    /// rounding.
    /// </summary>
    public double Length
    {
      get => Model.Distance;
      set
      {
        if (!Model.Distance.Equals(value))
        {
          Model.Distance = value;
          OnPropertyChanged("Length");
        }
      }
    }

    public double MainStraightStart
    {
      get => Model.MainStraightStart;
      set
      {
        if (!Model.MainStraightStart.Equals(value))
        {
          Model.MainStraightStart = value;
          OnPropertyChanged("MainStraightStart");
        }
      }
    }

    public double MainStraightEnd
    {
      get => Model.MainStraightEnd;
      set
      {
        if (!Model.MainStraightEnd.Equals(value))
        {
          Model.MainStraightEnd = value;
          OnPropertyChanged("MainStraightEnd");
        }
      }
    }

    public string Name
    {
      get => Model.Name;
      set
      {
        if (Model.Name != value)
        {
          Model.Name = value;
          OnPropertyChanged("Name");
        }
      }
    }

    public string Notes
    {
      get => Model.Notes;
      set
      {
        if (Model.Notes != value)
        {
          Model.Notes = value;
          OnPropertyChanged("Notes");
        }
      }
    }

    public DelegateCommand<Point?> StartCommand { get; private set; }
    /// <summary>
    /// Set only in the constructor, which is why no change notification is raised for it.
    /// </summary>
    public double StartPositionAngle { get; private set; }

    public DelegateCommand<Point?> UpdateCommand { get; private set; }
  }
}
