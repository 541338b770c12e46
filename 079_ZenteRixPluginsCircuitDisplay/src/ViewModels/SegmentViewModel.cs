/*
 * Wraps a Segment for display and adds a MainStraight view type, which the model stores as
 * Straight. Setting Type raises MainStraightChanged, with a null sender when the segment stops
 * being the main straight and itself as sender when it becomes one, while UpdateSegmentType
 * changes the type without the event.
 */
using System;
using ZenteRix.Api;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Services;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal class SegmentViewModel : CircuitPositionViewModel<Segment>
  {
    private SegmentViewType type;

    public event EventHandler MainStraightChanged;

    public SegmentViewModel(Segment segment, CircuitDataProvider circuitDataProvider) : base(segment, circuitDataProvider)
    {
      this.UpdateType();
    }

    public SegmentViewModel(Segment segment, CircuitDataProvider circuitDataProvider, CircuitPositionData circuitPositionData) : base(segment, circuitDataProvider, circuitPositionData)
    {
      this.UpdateType();
    }

    public SegmentViewType Type
    {
      get { return this.type; }
      set
      {
        if(this.type != value)
        {
          // Both events fire before the field is updated, so handlers still see the old Type.
          if(this.type == SegmentViewType.MainStraight && value != SegmentViewType.MainStraight) 
            MainStraightChanged?.Invoke(null,null);

          if(value == SegmentViewType.MainStraight)
            MainStraightChanged?.Invoke(this, null);
          this.type = value;
          this.UpdateModel();
          this.OnPropertyChanged(nameof(this.Type));
        }
      }
    }

    /// <summary>
    /// Lets the parent reset or mark main straights from inside its MainStraightChanged handler
    /// without raising the event again.
    /// </summary>
    public void UpdateSegmentType(SegmentViewType value)
    {
      if(this.type != value)
      {
        this.type = value;
        this.UpdateModel();
        this.OnPropertyChanged(nameof(this.Type));
      }
    }

    private void UpdateModel()
    {
      switch (this.type)
      {
        case SegmentViewType.Corner:
          this.Model.Type = SegmentType.Corner;
          break;
        case SegmentViewType.Straight:
        case SegmentViewType.MainStraight:
          this.Model.Type = SegmentType.Straight;
          break;
      }
    }

    private void UpdateType()
    {
      // The model only knows corners and straights, so a main straight is never restored from it.
      this.type = this.Model.Type == SegmentType.Corner
        ? SegmentViewType.Corner
        : SegmentViewType.Straight;
    }
  }
}
