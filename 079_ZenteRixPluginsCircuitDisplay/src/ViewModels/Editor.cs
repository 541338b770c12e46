/*
 * Drives a drag-style edit of one selectable element. SelectCommand picks the element,
 * StartCommand records the press point, UpdateCommand turns later points into an offset, and
 * FinishCommand or CancelEdit end the gesture. Started fires once, when the offset first reaches
 * the system minimum drag distance, and Updated then fires for each point. Commited fires on
 * finish only if a drag began. The events start with empty handlers so they can be raised without
 * a null check.
 */
using System;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using System.Windows;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal sealed class Editor<T> : BindableBase where T : ISelectable
  {
    public delegate void StartedHandler(T currentPosition, Vector offset);

    public event EventHandler<T> SelectionChanged = (o, e) => { };
    public event StartedHandler Started = (b, a) => { };
    public event EventHandler<Vector> Updated = (o, e) => { };
    public event EventHandler<T> Commited = (o, e) => { };
    public event EventHandler<T> Cancelled = (o, e) => { };

    public Editor(bool isEditMode)
    {
      IsInEditMode = isEditMode;

      SelectCommand = new DelegateCommand<T>(Select, CanSelect);
      // A start point can be recorded only while CanEdit is false, so a second press does not move
      // the anchor of a gesture already under way.
      StartCommand = new DelegateCommand<Point?>(p => startPoint = p, p => !CanEdit);
      UpdateCommand = new DelegateCommand<Point?>(Update, p => CanEdit);
      FinishCommand = new DelegateCommand(Finish, () => CanEdit);
      CancelEdit = new DelegateCommand(Cancel, () => EditStarted);
    }

    public DelegateCommand<T> SelectCommand { get; private set; }
    public DelegateCommand<Point?> StartCommand { get; private set; }
    public DelegateCommand<Point?> UpdateCommand { get; private set; }
    public DelegateCommand FinishCommand { get; private set; }
    public DelegateCommand CancelEdit { get; private set; }

    private Point? startPoint;

    public bool IsInEditMode { get; }

    private bool editStarted;
    public bool EditStarted
    {
      get => editStarted;
      set => SetProperty(ref editStarted, value);
    }

    private T editedElement;
    public T EditedElement
    {
      get => editedElement;
      private set => SetProperty(ref editedElement, value);
    }

    /// <summary>
    /// Needs a recorded start point, a selected element and edit mode, all three.
    /// </summary>
    private bool CanEdit => startPoint.HasValue && EditedElement != null && IsInEditMode;

    private static bool ValidDistance(Vector distance)
    {
      return ValidValues(distance.X, distance.Y);
    }

    private static bool ValidValues(double x, double y)
    {
      // Either axis is enough. If both minimums are 4, a move of (5, 0) starts the drag and (3, 3)
      // does not.
      return Math.Abs(x) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(y) >= SystemParameters.MinimumVerticalDragDistance;
    }

    private bool CanSelect(T element)
    {
      return element != null && IsInEditMode;
    }

    private void Select(T element)
    {
      EditedElement = element;
      EditedElement.IsSelected = true;
      SelectionChanged(this, EditedElement);
    }

    private void Update(Point? point)
    {
      if (point.HasValue && EditedElement != null && startPoint.HasValue)
      {
        // The offset is start minus current, so moving the pointer right by 10 gives X = -10.
        var vector = startPoint.Value - point.Value;

        if (!EditStarted && ValidDistance(vector))
        {
          EditStarted = true;
          Started(EditedElement, vector);
        }

        if (EditStarted)
        {
          Updated(this, vector);
        }
      }
    }

    private void Finish()
    {
      if (EditStarted)
      {
        Commited(this, EditedElement);
      }

      ResetValues();
    }

    private void Cancel()
    {
      Cancelled(this, EditedElement);
      ResetValues();
    }

    /// <summary>
    /// Only the gesture state is cleared. EditedElement stays selected for the next drag.
    /// </summary>
    private void ResetValues()
    {
      startPoint = null;
      EditStarted = false;
    }
  }
}
