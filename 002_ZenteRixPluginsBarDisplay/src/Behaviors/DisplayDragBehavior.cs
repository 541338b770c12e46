/*
 * Turns a left-button press on a text element of the display, followed by a mouse move past the
 * system drag distance, into a drag-and-drop operation that carries copies of the selected
 * parameters' parameter sets. OnAttached hooks four handlers and OnDetaching removes the same
 * four. The press, move and release handlers share readyToDrag and dragStartPoint: a press arms
 * the drag, a move far enough starts it once, and a release disarms it. StartDrag gathers the
 * parent parameter set of each selected parameter, adds each set once as a clone, and wraps them
 * with the source display's identifier. While the drag passes over this element, DragOver accepts
 * any DraggedParameters payload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Plugins.BarDisplay.ViewModels;
using ZenteRix.Plugins.BarDisplay.Views;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.BarDisplay.Behaviors
{
    [ExcludeFromCodeCoverage]
    internal sealed class DisplayDragBehavior : FrameworkElementDragBehavior
    {
        /// <summary>
        /// Window-relative position of the arming press, since GetPosition(null) is used here and
        /// in the move handler, so both points share one reference frame.
        /// </summary>
        private Point dragStartPoint;
        /// <summary>
        /// Set only by a press on a TextBlock; cleared on release or just before a drag starts, so
        /// one press starts at most one drag.
        /// </summary>
        private bool readyToDrag;

        /// <summary>
        /// Preview events tunnel from the window down, so the press and release are seen here
        /// before child controls can mark the bubbling events handled.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonUp += HandleAssociatedObjectMouseLeftButtonUp;
            this.AssociatedObject.MouseMove += HandleAssociatedObjecMouseMove;
            this.AssociatedObject.DragOver += HandleAssociatedObjectDragOver;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonUp -= HandleAssociatedObjectMouseLeftButtonUp;
            this.AssociatedObject.MouseMove -= HandleAssociatedObjecMouseMove;
            this.AssociatedObject.DragOver -= HandleAssociatedObjectDragOver;
        }

        /// <summary>
        /// Runs on every mouse move, but acts only when a drag is armed and the pointer has moved
        /// far enough.
        /// </summary>
        private void HandleAssociatedObjecMouseMove(object sender, MouseEventArgs e)
        {
            Point currentPosition = e.GetPosition(null);

            // Stays put unless the pointer moved at least the system minimum on either axis; with
            // a minimum of 4 on each axis, a move of 3 by 2 returns here, while a move of 5 by 0
            // continues.
            if (!this.readyToDrag ||
                (Math.Abs(currentPosition.X - this.dragStartPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                 Math.Abs(currentPosition.Y - this.dragStartPoint.Y) < SystemParameters.MinimumVerticalDragDistance))
            {
                return;
            }

            // Disarmed before the drag starts, so later moves from the same press cannot start a
            // second drag.
            this.readyToDrag = false;

            // A drag starts only when the sender is a BarDisplayView whose DataContext is a
            // BarDisplayViewModel; otherwise the armed press is dropped with nothing started.
            if (sender is BarDisplayView view)
            {
                if (view.DataContext is BarDisplayViewModel viewModel)
                {
                    this.StartDrag(viewModel.InstanceIdentifier);
                }
            }
        }

        private void HandleAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            // Shows a drop cursor for any DraggedParameters payload, including one from this same
            // display; marking the event handled stops it from bubbling further.
            e.Effects = e.Data.GetDataPresent(typeof(DraggedParameters)) ? DragDropEffects.All : DragDropEffects.None;
            e.Handled = true;
        }

        private void HandleAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses that land on a TextBlock arm a drag; presses elsewhere leave the
            // current state as it was.
            if (e.OriginalSource is TextBlock)
            {
                this.readyToDrag = true;
                this.dragStartPoint = e.GetPosition(null);
            }
        }

        private void HandleAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Disarms on release, so a later move with the button up cannot start a drag from an
            // old press.
            if (this.readyToDrag)
            {
                this.readyToDrag = false;
            }
        }

        /// <summary>
        /// Builds the payload from the view model's current selection and hands it to WPF
        /// drag-and-drop; parentInstanceIdentifier becomes the source display identifier that the
        /// drop side compares against.
        /// </summary>
        private void StartDrag(Guid parentInstanceIdentifier)
        {
            var display = (BarDisplayViewModel)this.AssociatedObject.DataContext;

            // Make a clone of the parameter sets holding the current selected parameters for dragging
            IReadOnlyList<IParameterController> selectedParameters = display.ParameterSetProvider.GetSelectedParameters();
            // The selection count is an upper bound, since several selected parameters can share
            // one parent set.
            var parameterSetModels = new List<ParameterSetModel>(selectedParameters.Count);
            foreach (IParameterController selectedParameter in selectedParameters)
            {
                // Parameters whose parent parameter set or model cannot be resolved give null here
                // and are skipped.
                ParameterSetModel parameterSetModel = display?.ParameterSetProvider?.GetParentParameterSetController(selectedParameter)?.Model;
                // Sets are matched by Identifier so each is added once; for three selected
                // parameters, two in set A and one in set B, the list ends with clones of A and B.
                if (parameterSetModel != null && !parameterSetModels.Exists(p => p.Identifier == parameterSetModel.Identifier))
                {
                    // The list holds a clone, not the model held by the provider.
                    parameterSetModels.Add(parameterSetModel.Clone());
                }
            }
            var draggedParameters = new DraggedParameters(parentInstanceIdentifier, parameterSetModels);

            var dataObject = new DataObject();
            // SetData with only an object stores it under its own type, which is the format that
            // GetDataPresent(typeof(DraggedParameters)) looks for on the drop side.
            dataObject.SetData(draggedParameters);

            // Offers only the Copy effect; the call blocks until the drop completes or is
            // cancelled.
            DragDrop.DoDragDrop(this.AssociatedObject, dataObject, DragDropEffects.Copy);
        }
    }
}
