/*
 * Attached properties that let a Thumb resize another element while it is dragged. IsResizeOnDrag
 * hooks or unhooks the thumb's DragDelta. TargetElement names the element to resize. Direction
 * says which edge the thumb sits on, defaulting to Down. On each drag delta, the target's explicit
 * Height or Width is set from its current actual size plus or minus the change, never below zero.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    internal static class ResizeThumbBehaviour
    {
        public static readonly DependencyProperty IsResizeOnDragProperty =
            DependencyProperty.RegisterAttached("IsResizeOnDrag",
                typeof(bool),
                typeof(ResizeThumbBehaviour),
                new PropertyMetadata(false, OnIsResizeOnDragChanged));

        public static readonly DependencyProperty TargetElementProperty =
            DependencyProperty.RegisterAttached("TargetElement",
                typeof(FrameworkElement),
                typeof(ResizeThumbBehaviour),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.RegisterAttached("Direction",
                typeof(ExpandDirection),
                typeof(ResizeThumbBehaviour),
                new PropertyMetadata(ExpandDirection.Down));

        public static ExpandDirection GetDirection(DependencyObject element)
        {
            return (ExpandDirection)element.GetValue(DirectionProperty);
        }

        public static bool GetIsResizeOnDrag(DependencyObject element)
        {
            return (bool)element.GetValue(IsResizeOnDragProperty);
        }

        public static FrameworkElement GetTargetElement(DependencyObject element)
        {
            return (FrameworkElement)element.GetValue(TargetElementProperty);
        }

        public static void SetDirection(DependencyObject element, ExpandDirection value)
        {
            element.SetValue(DirectionProperty, value);
        }

        public static void SetIsResizeOnDrag(DependencyObject element, bool value)
        {
            element.SetValue(IsResizeOnDragProperty, value);
        }

        public static void SetTargetElement(DependencyObject element, FrameworkElement value)
        {
            element.SetValue(TargetElementProperty, value);
        }

        private static void OnIsResizeOnDragChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Hard cast: setting IsResizeOnDrag on anything but a Thumb throws
            // InvalidCastException. The callback fires only when the value actually changes, so
            // setting true twice subscribes once.
            var thumb = (Thumb)dependencyObject;

            if ((bool)dependencyPropertyChangedEventArgs.NewValue)
            {
                thumb.DragDelta += ThumbDragCompleted;
            }
            else
            {
                thumb.DragDelta -= ThumbDragCompleted;
            }
        }

        /// <summary>
        /// Runs on every DragDelta, so the size follows the pointer throughout the drag. A missing
        /// target is silently ignored.
        /// </summary>
        private static void ThumbDragCompleted(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;
            var target = GetTargetElement(thumb);

            if (target == null)
            {
                return;
            }

            switch (GetDirection(thumb))
            {
                case ExpandDirection.Down:
                    // Example: ActualHeight 200 and VerticalChange 30 give 230. For Up, dragging
                    // upward by -30 also gives 230. Shrinking 20 by 50 clamps to 0. Setting Height
                    // or Width overrides any size the layout would otherwise give.
                    target.Height = Math.Max(target.ActualHeight + e.VerticalChange, 0);
                    break;
                case ExpandDirection.Up:
                    target.Height = Math.Max(target.ActualHeight - e.VerticalChange, 0);
                    break;
                case ExpandDirection.Left:
                    target.Width = Math.Max(target.ActualWidth - e.HorizontalChange, 0);
                    break;
                case ExpandDirection.Right:
                    target.Width = Math.Max(target.ActualWidth + e.HorizontalChange, 0);
                    break;
            }
        }
    }
}
