using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Base of the drag behaviours: keeps where the left button went down (<see cref="StartPoint"/>) and hands the
    /// element's mouse moves to the derived behaviour, which starts the drag once the mouse moved far enough.
    /// </summary>
    public abstract class DragBehavior<T> : Behavior<T>
        where T : FrameworkElement
    {
        protected Point StartPoint { get; set; }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonDown += OnAssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.MouseMove += OnAssociatedObjectMouseMove;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= OnAssociatedObjectPreviewMouseLeftButtonDown;
            AssociatedObject.MouseMove -= OnAssociatedObjectMouseMove;
            base.OnDetaching();
        }

        protected virtual void OnAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            StartPoint = e.GetPosition(null);
        }

        protected abstract void OnAssociatedObjectMouseMove(object sender, MouseEventArgs e);
    }
}
