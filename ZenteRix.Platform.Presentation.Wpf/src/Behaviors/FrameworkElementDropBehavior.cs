using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Lets an element take drops: while attached the element allows drops and hands drag-over and drop to the
    /// overridables.
    /// </summary>
    public abstract class FrameworkElementDropBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragOver += OnAssociatedObjectDragOver;
            AssociatedObject.Drop += OnAssociatedObjectDrop;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DragOver -= OnAssociatedObjectDragOver;
            AssociatedObject.Drop -= OnAssociatedObjectDrop;
            base.OnDetaching();
        }

        protected abstract void OnAssociatedObjectDragOver(object sender, DragEventArgs e);

        protected abstract void OnAssociatedObjectDrop(object sender, DragEventArgs e);
    }
}
