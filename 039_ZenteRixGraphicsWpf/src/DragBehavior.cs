/*
 * Turns a left-button press followed by a drag on a graphics element into a WPF drag-and-drop. A
 * press arms the gesture only if the element's Interaction accepts that point for its
 * DragIdentifier. Once the pointer has moved past the system drag threshold, the behavior asks
 * Interaction for the parameters and starts a copy drag. Releasing the button first disarms the
 * gesture. The armed flag and the start point are the only state the three handlers share.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using ZenteRix.Api.Model;
using ZenteRix.Platform.Presentation.Wpf;

namespace ZenteRix.Graphics.Wpf
{
    [ExcludeFromCodeCoverage]
    internal sealed class DragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The armed press position relative to the element; it is also the point handed to
        /// GetDragParameters.
        /// </summary>
        private Point dragStartPoint;
        /// <summary>
        /// Set only by an accepted press, and cleared by a release or by the first move past the
        /// threshold.
        /// </summary>
        private bool readyToDrag;

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewMouseLeftButtonDown += this.HandleAssociatedObjectMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonUp += this.HandleAssociatedObjectMouseLeftButtonUp;
            this.AssociatedObject.MouseMove += this.HandleAssociatedObjecMouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.PreviewMouseLeftButtonDown -= this.HandleAssociatedObjectMouseLeftButtonDown;
            this.AssociatedObject.PreviewMouseLeftButtonUp -= this.HandleAssociatedObjectMouseLeftButtonUp;
            this.AssociatedObject.MouseMove -= this.HandleAssociatedObjecMouseMove;
        }

        private void HandleAssociatedObjecMouseMove(object sender, MouseEventArgs e)
        {
            if (!this.readyToDrag)
            {
                return;
            }

            var position = e.GetPosition(this.AssociatedObject);
            // Either axis alone is enough: with thresholds of 4, moving from (10,10) to (14,11)
            // starts the drag.
            var movedEnough = Math.Abs(position.X - this.dragStartPoint.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                                Math.Abs(position.Y - this.dragStartPoint.Y) >= SystemParameters.MinimumVerticalDragDistance;

            if (!movedEnough)
            {
                return;
            }

            // Disarmed before asking for parameters, so one press yields at most one drag attempt,
            // even when no parameters come back.
            this.readyToDrag = false;

            var graphics = sender as GraphicsImageContent;
            var parameters = graphics?.Interaction?.GetDragParameters(this.dragStartPoint);
            if (parameters != null && parameters.Count > 0)
            {

                var data = new DraggedParameters(graphics.DragIdentifier, parameters);
                var dragObject = new DataObject();
                dragObject.SetData(data);
                // This call blocks until the drop ends and offers only a copy effect. The payload
                // is stored under the DraggedParameters type.
                DragDrop.DoDragDrop(this.AssociatedObject, dragObject, DragDropEffects.Copy);
            }
        }

        private void HandleAssociatedObjectMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            var graphics = sender as GraphicsImageContent;
            if (graphics?.Interaction != null)
            {
                var point = e.GetPosition(graphics);
                
                if (graphics.Interaction.CanDragParameters(point, graphics.DragIdentifier))
                {
                    this.readyToDrag = true;
                    this.dragStartPoint = point;
                }
            }
        }

        private void HandleAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.readyToDrag)
            {
                // Releasing before the threshold is reached cancels the armed gesture, so a later
                // move starts nothing.
                this.readyToDrag = false;
            }
        }
    }
}
