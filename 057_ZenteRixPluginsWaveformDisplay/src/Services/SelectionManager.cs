/*
 * Keeps the current selection of points twice over: as the IsSelected flag on each point and as a
 * linked list in the order points were added. The delegate is called afresh whenever every point
 * must be cleared or scanned. Select makes a one-step change. ToggleMouseDownAction and
 * ToggleMouseUpAction work as a pair: mouse-down saves whether the pressed point was already
 * selected and whether many were, and mouse-up reads those saved flags. Region mode selects the
 * bounding box between an anchor and the clicked point.
 */
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.WaveformDisplay.Services {
  internal class SelectionManager : ISelectionManager {
    private readonly Func<IEnumerable<ISelectablePoint>> getAllSelectablePoints;
    /// <summary>
    /// Insertion order matters: Last reads the newest entry and Region mode anchors on First.
    /// </summary>
    internal readonly LinkedList<ISelectablePoint> Selections;
    /// <summary>
    /// Set on mouse-down and read on the following mouse-up.
    /// </summary>
    private bool clickedCellWasSelected;
    private bool manyParametersSelectedOnClick;
    /// <summary>
    /// Anchor for a later Region press, set by a Multiple press on an unselected point and cleared
    /// by Single and Region presses.
    /// </summary>
    private ISelectablePoint lastMultiSelectedPoint;
    internal SelectionManager(
      Func<IEnumerable<ISelectablePoint>> getAllSelectablePoints) {
      Selections = new LinkedList<ISelectablePoint>();
      this.getAllSelectablePoints = getAllSelectablePoints;
    }
    /// <summary>
    /// Null when nothing is selected.
    /// </summary>
    public ISelectablePoint Last
      => Selections.Last?.Value;
    /// <summary>
    /// Deselects a point.
    /// </summary>
    public void Deselect([NotNull] ISelectablePoint selectablePoint) {
      if (selectablePoint == null) {
        throw new ArgumentNullException(nameof(selectablePoint));
      }

      // Clearing the flag first lets the loop remove this point's node, and also any node whose
      // flag was cleared elsewhere.
      selectablePoint.IsSelected = false;
      var selection = Selections.First;
      while (selection != null) {
        // Next is read before Remove because a removed node no longer links onward.
        var next = selection.Next;
        if (!selection.Value.IsSelected) {
          Selections.Remove(selection);
        }

        selection = next;
      }
    }

    /// <summary>
    /// Deselects all points.
    /// </summary>
    public void DeselectAll() {
      // Clears flags on every point, not only the listed ones, so stray flags are reset too.
      foreach (var piece in getAllSelectablePoints()) {
        piece.IsSelected = false;
      }

      Selections.Clear();
    }

    /// <summary>
    /// Performs a click-type action based on the selection mode and whether or not we're already selected.
    /// </summary>
    public void Select([NotNull] ISelectablePoint selectablePoint, SelectionMode selectionMode) {
      if (selectablePoint == null) {
        throw new ArgumentNullException(nameof(selectablePoint));
      }

      switch (selectionMode) {
        case SelectionMode.Single:
          DeselectAll();
          AddToSelected(selectablePoint);
          break;
        case SelectionMode.Multiple:
          AddToSelected(selectablePoint);
          break;
        case SelectionMode.Region:
          // With nothing selected, the clicked point becomes the anchor; otherwise the earliest
          // selection is the anchor.
          var first = Selections.First;
          if (first == null) {
            AddToSelected(selectablePoint);
          } else {
            SelectRegion(first.Value, selectablePoint);
          }

          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(selectionMode), selectionMode, null);
      }
    }

    public void ToggleMouseDownAction([NotNull] ISelectablePoint selectablePoint, SelectionMode selectionMode) {
      if (selectablePoint == null) {
        throw new ArgumentNullException(nameof(selectablePoint));
      }

      // Captured before any change below, so mouse-up sees the state at the moment of the press.
      clickedCellWasSelected = selectablePoint.IsSelected;
      manyParametersSelectedOnClick = ManyParametersSelected();
      switch (selectionMode) {
        case SelectionMode.Single:
          lastMultiSelectedPoint = null;
          // A press on an already selected point changes nothing yet; mouse-up decides.
          if (!clickedCellWasSelected) {
            SelectOnly(selectablePoint);
          }

          break;
        case SelectionMode.Multiple:
          if (!clickedCellWasSelected) {
            AddToSelected(selectablePoint);
            lastMultiSelectedPoint = selectablePoint;
          }

          break;
        case SelectionMode.Region:
          var first = Selections.First;
          if (first == null) {
            AddToSelected(selectablePoint);
          } else {
            // Prefers the point last added by a Multiple press over the earliest selection.
            SelectRegion(lastMultiSelectedPoint ?? first.Value, selectablePoint);
          }

          lastMultiSelectedPoint = null;
          break;
        default:
          throw new ArgumentOutOfRangeException(nameof(selectionMode), selectionMode, null);
      }
    }

    public void ToggleMouseUpAction([NotNull] ISelectablePoint selectablePoint, SelectionMode selectionMode) {
      // Only a press that landed on an already selected point has a mouse-up effect; Region mode
      // does nothing here.
      if (!clickedCellWasSelected) {
        return;
      }

      if (selectablePoint == null) {
        throw new ArgumentNullException(nameof(selectablePoint));
      }

      switch (selectionMode) {
        case SelectionMode.Single:
          // Example: with points A and B selected, pressing and releasing A in Single mode leaves
          // only A; if A was the sole selection, the release deselects everything.
          if (manyParametersSelectedOnClick) {
            SelectOnly(selectablePoint);
          } else {
            DeselectAll();
          }

          break;
        case SelectionMode.Multiple:
          Deselect(selectablePoint);
          break;
      }
    }

    private void AddToSelected(ISelectablePoint selectablePoint) {
      selectablePoint.IsSelected = true;
      Selections.AddLast(selectablePoint);
    }

    private bool ManyParametersSelected() {
      // True when the list holds several points, or when selected points span more than one
      // distinct Y of zero or above (e.g. flags set at Y 0 and Y 2), with negative Y ignored.
      return Selections.Count > 1
             || getAllSelectablePoints().Where(s => s.IsSelected)
               .Where(s => s.Y >= 0)
               .Select(s => s.Y)
               .Distinct()
               .Count() > 1;
    }

    private void SelectOnly(ISelectablePoint pointToSelect) {
      foreach (var piece in getAllSelectablePoints()) {
        // Uses Equals, so a point equal to the target but not the same object is also flagged.
        piece.IsSelected = piece.Equals(pointToSelect);
      }

      Selections.Clear();
      AddToSelected(pointToSelect);
    }

    /// <summary>
    /// Selects the region bounded by two points. We naively calculate the bounding boxes, so the selection region
    /// may break the hull of a given shape.
    /// </summary>
    private void SelectRegion(ISelectablePoint pointFrom, ISelectablePoint pointTo) {
      // Adds pointFrom first and pointTo last, so First stays the anchor and Last is the clicked
      // point.
      DeselectAll();
      AddToSelected(pointFrom);

      // Example: from (5,2) to (1,7) gives top 7, bottom 2, left 1, right 5; points with X in 1..5
      // and Y in 2..7 inclusive are chosen.
      var topBorder = pointFrom.Y > pointTo.Y ? pointFrom.Y : pointTo.Y;
      var bottomBorder = pointFrom.Y <= pointTo.Y ? pointFrom.Y : pointTo.Y;
      var leftBorder = pointFrom.X <= pointTo.X ? pointFrom.X : pointTo.X;
      var rightBorder = pointFrom.X > pointTo.X ? pointFrom.X : pointTo.X;

      var yBounded = getAllSelectablePoints().Where(x => x.Y >= bottomBorder && x.Y <= topBorder);
      var xBounded = yBounded.Where(x => x.X >= leftBorder && x.X <= rightBorder);
      // Excludes both corners so they are not added twice; Except also drops repeats within the
      // sequence.
      var toSelect = xBounded.Except(new[] {pointFrom, pointTo});
      foreach (var piece in toSelect) {
        AddToSelected(piece);
      }

      AddToSelected(pointTo);
    }
  }
}
