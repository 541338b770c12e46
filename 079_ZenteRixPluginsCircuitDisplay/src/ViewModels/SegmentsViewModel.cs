/*
 * Keeps an editable list of segment view models in step with the circuit's Segments list, adding,
 * inserting and deleting in both at the same positions. New segments get a generated name based on
 * the number of corners, and AutoName renames them all in order. Each child's MainStraightChanged
 * is passed on as this class's own event, carrying the chosen straight's start and end distances,
 * and UpdateMainStraight then leaves only the matching straight marked.
 */
using System;
using System.Linq;
using System.Windows;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Services;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal class SegmentsViewModel : CircuitPositionsViewModel<SegmentViewModel, Segment>
  {
    private const string DefaultCornerNameFormat = "{0}";

    private const string DefaultStraightNameFormat = "{0}-{1}";
    
    private bool isVisible;

    public event EventHandler<MainStraightChangedEventArgs> MainStraightChanged;

    public SegmentsViewModel(CircuitDataProvider circuitDataProvider, bool isInEditMode) : base(circuitDataProvider.Circuit, circuitDataProvider, isInEditMode)
    {
      this.AddCommand = new DelegateCommand(this.Add, this.CanAddItem);
      this.InsertCommand = new DelegateCommand<Point?>(p => this.Insert(p, SegmentType.Straight), p => p.HasValue);
      this.InsertCornerCommand = new DelegateCommand<Point?>(p => this.Insert(p, SegmentType.Corner), p => p.HasValue);
      this.DeleteCommand = new DelegateCommand(this.Delete);
      this.AutoNameCommand = new DelegateCommand(this.AutoName);
      // Every segment view model is built through CreateSegmentViewModel, so its
      // MainStraightChanged event is subscribed.
      this.Items = new Api.DeferredNotificationObservableCollection<SegmentViewModel>(this.Model.Segments.Select(segment => this.CreateSegmentViewModel(segment, this.CircuitDataProvider)));
    }
    
    public DelegateCommand AutoNameCommand { get; private set; }

    public DelegateCommand<Point?> InsertCornerCommand { get; private set; }

    public bool IsVisible
    {
      get { return this.isVisible; }
      set { this.SetProperty(ref this.isVisible, value, nameof(this.IsVisible)); }
    }

    private void Add()
    {
      var model = this.Create(SegmentType.Straight, this.CalculateNewDistance());
      this.Model.Segments.Add(model);
      var viewModel = this.CreateSegmentViewModel(model, this.CircuitDataProvider);
      this.Items.Add(viewModel);
      this.SelectOne(viewModel);
    }
    
    private void AutoName()
    {
      // Corners are numbered as they are met, so each straight takes the numbers of the corners on
      // either side: Straight, Corner, Straight, Corner and a final Straight ending at the circuit
      // distance become Start, 1, 1-2, 2, Finish.
      var cornerCount = 0;
      var mainStraight = this.Items.First();
      foreach (var segment in this.Items)
      {
        segment.Name = segment.Type == SegmentViewType.Corner ? 
          string.Format(DefaultCornerNameFormat, ++cornerCount) : 
          this.GetStraightName(segment.Distance, cornerCount, segment == mainStraight);
      }
    }

    private Segment Create(SegmentType type, double distance)
    {
      string name;
      bool isNameVisible;
      // Counts all existing corners, not only those before the new distance, so a corner inserted
      // mid-circuit takes number count + 1 until AutoName renumbers the list.
      var count = this.Items.Count(i => i.Type == SegmentViewType.Corner);

      if (type == SegmentType.Straight)
      {
        // A straight is named Start only when the model has no segments yet.
        name = this.GetStraightName(distance, count, !this.Model.Segments.Any());
        isNameVisible = false;
      }
      else
      {
        name = string.Format(DefaultCornerNameFormat, count + 1);
        isNameVisible = true;
      }
      
      return new Segment { Distance = distance, Name = name, IsNameVisible = isNameVisible, Type = type };
    }

    private SegmentViewModel CreateSegmentViewModel(Segment segment, CircuitDataProvider circuitDataProvider)
    {
      var segmentViewModel = new SegmentViewModel(segment, this.CircuitDataProvider);
      segmentViewModel.MainStraightChanged += OnMainStraightChanged;
      return segmentViewModel;
    }

    private SegmentViewModel CreateSegmentViewModel(Segment segment, CircuitDataProvider circuitDataProvider, CircuitPositionData circuitPositionData)
    {
      var segmentViewModel = new SegmentViewModel(segment, this.CircuitDataProvider, circuitPositionData);
      segmentViewModel.MainStraightChanged += OnMainStraightChanged;
      return segmentViewModel;
    }

    private void Delete()
    {
      // The selected items are copied to a list first, because removing from Items while the Where
      // query is enumerating it would change the collection during enumeration.
      var toDelete = this.Items.Where(i => i.IsSelected).ToList();
      foreach (var i in toDelete)
      {
        this.Items.Remove(i);
        this.Model.Segments.Remove(i.Model);
      }
    }

    private string GetStraightName(double distance, int cornerCount, bool isFirst)
    {
      string name;
      if (isFirst)
      {
        name = "Start";
      }
      else if (distance.Equals(this.Model.Distance))
      {
        name = "Finish";
      }
      else
      {
        // With 2 corners so far, this gives "2-3".
        name = string.Format(DefaultStraightNameFormat, cornerCount, cornerCount + 1);
      }
      return name;
    }

    private void Insert(Point? insertPoint, SegmentType type)
    {
      // The command is only enabled when a point is given, so Value is present. The point is
      // projected onto the outline to get its distance, and the same index is used for
      // Model.Segments and Items to keep the two lists aligned.
      var circuitPositionData = this.CircuitDataProvider.GetCircuitPositionData(insertPoint.Value);
      var model = this.Create(type, circuitPositionData.Distance);
      var segmentViewModel = this.CreateSegmentViewModel(model, this.CircuitDataProvider, circuitPositionData);
      var index = this.CalculateNewIndex(model);
      this.Model.Segments.Insert(index, model);
      this.Items.Insert(index, segmentViewModel);
      this.SelectOne(segmentViewModel);
    }
    
    private void OnMainStraightChanged(object sender, EventArgs e)
    {
      // A null sender means a segment stopped being the main straight; the event is passed on with
      // null arguments and no straight is marked again.
      if(sender == null)
      {
        MainStraightChanged?.Invoke(this,null);
        return;
      }

      if(!(sender is SegmentViewModel segmentVM))
      {
        return;
      }

      MainStraightChanged?.Invoke(
        this, 
        new MainStraightChangedEventArgs(
          segmentVM.StartDistance, 
          segmentVM.Distance));

      // This runs while the child's Type setter is still in progress, before the setter stores the
      // new value.
      UpdateMainStraight(segmentVM.StartDistance, segmentVM.Distance);
    }

    /// <summary>
    /// Resets any current main straight to a straight and marks the straight whose start and end
    /// distances match the given ones as the main straight.
    /// </summary>
    /// <param name="startDistance">startDistance of the main straight</param>
    /// <param name="endDistance">endDistance of the main straight</param>
    public bool UpdateMainStraight(double startDistance, double endDistance)
    {
      // Types change through UpdateSegmentType so no further MainStraightChanged events fire.
      // Distances are compared exactly, every matching segment is marked, and the method returns
      // false in every case.
      foreach(var segment in this.Items)
      {
        if(segment.Type == SegmentViewType.MainStraight) { segment.UpdateSegmentType(SegmentViewType.Straight); }
        if(segment.StartDistance.CompareTo(startDistance) == 0)
        {
          if(segment.Distance.CompareTo(endDistance) == 0)
          {
            segment.UpdateSegmentType(SegmentViewType.MainStraight);
          }
        }
      }
      return false;
    }
  }
}
