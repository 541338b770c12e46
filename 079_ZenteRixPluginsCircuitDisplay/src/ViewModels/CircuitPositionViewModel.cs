/*
 * Wraps a circuit position model, a span with a start and an end distance, for display and
 * editing, and takes its drawn geometry from CircuitDataProvider. The constructor copies the data
 * points, end point and end angle for the model's Distance, and the Distance setter repeats that
 * lookup so the geometry follows edits. A model with no name position gets one near the midpoint
 * of the span, 40 units away. The other properties pass through to the model and raise a change
 * notification only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Circuit.Common.Extensions;
using ZenteRix.Plugins.CircuitDisplay.Services;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal abstract class CircuitPositionViewModel<T> : EditableViewModelBase<T> where T : Circuit.Common.CircuitPosition
  {
    private readonly CircuitDataProvider circuitDataProvider;

    /// <summary>
    /// Looks up the position data at the model's Distance, then hands it to the full constructor.
    /// </summary>
    protected CircuitPositionViewModel(T model, CircuitDataProvider circuitDataProvider) : this(model, circuitDataProvider, circuitDataProvider.GetCircuitPositionData(model.Distance))
    {
    }

    /// <summary>
    /// Callers that already hold the position data use this overload, which avoids a second lookup.
    /// </summary>
    protected CircuitPositionViewModel(T model, CircuitDataProvider circuitDataProvider, CircuitPositionData circuitPositionData) : base(model)
    {
      this.circuitDataProvider = circuitDataProvider;

      dataPoints = circuitPositionData.DataPoints;
      endPosition = circuitPositionData.EndPoint;

      if (!NamePosition.HasValue)
      {
        // Midpoint of the span: StartDistance 100 and Distance 300 give 200.
        var nameDistance = model.StartDistance + (model.Distance - model.StartDistance) / 2.0;
        var endPositionData = circuitDataProvider.GetCircuitPositionData(nameDistance);

        // The (-40, 0) offset is turned by the end point's angle rather than the midpoint's, plus
        // 180 degrees when CircuitDirection is 1. Writing Model directly raises no NamePosition
        // notification.
        Model.NamePosition = endPositionData.EndPoint + new Vector(-40, 0)
          .Rotate(circuitPositionData.EndPointAngle - (this.circuitDataProvider.CircuitDirection == 1 ? 180 : 0));
      }

      this.endPositionAngle = circuitPositionData.EndPointAngle;
    }

    private List<Point> dataPoints;
    public List<Point> DataPoints
    {
      get => dataPoints;
      internal set => SetProperty(ref dataPoints, value);
    }

    public double Distance
    {
      get => Model.Distance;
      set
      {
        if (!Model.Distance.Equals(value))
        {
          // The model keeps whole numbers, and Math.Round rounds halves to even: 150.6 becomes 151
          // and 150.5 becomes 150.
          Model.Distance = Math.Round(value);
          OnPropertyChanged("Distance");

          // Refreshes the points, end marker and angle so the drawing follows the new distance.
          var data = circuitDataProvider.GetCircuitPositionData(value);
          DataPoints = data.DataPoints;
          EndPosition = data.EndPoint;
          EndPositionAngle = data.EndPointAngle;
        }
      }
    }

    public double StartDistance
    {
      get => Model.StartDistance;
      set
      {
        if (!Model.StartDistance.Equals(value))
        {
          // Rounded the same way as Distance.
          Model.StartDistance = Math.Round(value);
          OnPropertyChanged("StartDistance");
        }
      }
    }

    private Point? endPosition;
    public Point? EndPosition
    {
      get => endPosition;
      set => SetProperty(ref endPosition, value);
    }

    private double endPositionAngle;
    public double EndPositionAngle
    {
      get => endPositionAngle;
      set => SetProperty(ref endPositionAngle, value);
    }

    public bool IsNameVisible
    {
      get => Model.IsNameVisible;
      set
      {
        if (Model.IsNameVisible != value)
        {
          Model.IsNameVisible = value;
          OnPropertyChanged("IsNameVisible");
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

    public Point? NamePosition
    {
      get => Model.NamePosition;
      set
      {
        if (Model.NamePosition != value)
        {
          Model.NamePosition = value;
          OnPropertyChanged("NamePosition");
        }
      }
    }
  }
}
