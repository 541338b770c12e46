using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using ZenteRix.Api.Model;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Lets an element start parameter drags. Once attached, the element's left-button presses (preview), releases
    /// (preview, and the bubbling release even when handled) and moves reach the virtual handlers, which a behaviour
    /// overrides to work out its drag; by default they leave the event alone.
    /// </summary>
    public abstract class FrameworkElementDragBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp += OnAssociatedObjectLeftButtonUp;
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnAssociatedObjectMouseLeftButtonUp), true);
            AssociatedObject.MouseMove += OnAssociatedObjectMouseMove;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.PreviewMouseLeftButtonUp -= OnAssociatedObjectLeftButtonUp;
            AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnAssociatedObjectMouseLeftButtonUp));
            AssociatedObject.MouseMove -= OnAssociatedObjectMouseMove;
        }

        /// <summary>
        /// The left button was pressed on the element (tunnelling, before the element's parts see it).
        /// </summary>
        protected virtual void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The left button was released on the element (tunnelling, before the element's parts see it).
        /// </summary>
        protected virtual void OnAssociatedObjectLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The left button was released on the element (bubbling, after its parts handled it).
        /// </summary>
        protected virtual void OnAssociatedObjectMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        protected virtual void OnAssociatedObjectMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Drags the parameters from the display as <see cref="DraggedParameters"/>.
        /// </summary>
        protected DragDropEffects StartDrag(Guid sourceDisplayIdentifier, IReadOnlyList<ParameterSetModel> parameters)
        {
            return DragDrop.DoDragDrop(AssociatedObject, new DraggedParameters(sourceDisplayIdentifier, parameters), DragDropEffects.Copy);
        }
    }
}
