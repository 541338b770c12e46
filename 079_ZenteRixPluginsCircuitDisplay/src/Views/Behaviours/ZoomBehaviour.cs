using ZenteRix.Plugins.Circuit.Common.Extensions;
using ZenteRix.Platform.Presentation.Wpf.Behaviors.LayoutSettings;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Behaviours
{
    /// <summary>
    /// A Behavior which allows the element to be resized when resizing its parent without distorting it
    /// </summary>
    public static class ZoomBehaviour
    {
        #region Attached Properties
        /// <summary>
        /// Generated when the element is initially loaded.
        /// Its value is the original size of the element when isn't zoomed.
        /// </summary>
        public static readonly DependencyProperty OriginalSizeProperty =
            DependencyProperty.RegisterAttached("OriginalSize", typeof(Size), typeof(ZoomBehaviour), new PropertyMetadata(default(Size), OnOriginalSizeChanged));

        /// <summary>
        /// The scale it has to apply to the size of the element to be as large as possible in its parent element
        /// </summary>
        public static readonly DependencyProperty ZoomScaleProperty =
            DependencyProperty.RegisterAttached("ZoomScale", typeof(double), typeof(ZoomBehaviour), new PropertyMetadata(1d));

        /// <summary>
        /// Holds the notifiers created for each element so they stay referenced for as long as the
        /// element holds this value.
        /// </summary>
        private static readonly DependencyProperty PropertyChangeNotifiersProperty =
            DependencyProperty.RegisterAttached("PropertyChangeNotifiers", typeof(IList<PropertyChangeNotifier>), typeof(ZoomBehaviour));

        /// <summary>
        /// The margin between the element and the parent element
        /// </summary>
        private static readonly DependencyProperty MarginProperty =
            DependencyProperty.RegisterAttached("Margin", typeof(double), typeof(ZoomBehaviour), new PropertyMetadata(default(double)));

        /// <summary>
        /// The rotation this element has in the parent element
        /// </summary>
        private static readonly DependencyProperty RotationProperty =
            DependencyProperty.RegisterAttached("Rotation", typeof(double), typeof(ZoomBehaviour), new PropertyMetadata(default(double)));
        #endregion

        /// <summary>
        /// Calculating the visible size of the element
        /// By taking rotation and margin into account
        /// </summary>
        /// <param name="element">The element which you want to know its size</param>
        /// <returns>the visible size of the element</returns>
        private static Size GetVisibleElementSize(FrameworkElement element)
        {
            // Actual sizes are used, so before the first layout pass they are 0 and the visible
            // size comes from the margin alone.
            var width = (double)element.GetValue(FrameworkElement.ActualWidthProperty);
            var height = (double)element.GetValue(FrameworkElement.ActualHeightProperty);
            // The margin applies on both sides, so a margin of 5 removes 10 from each dimension.
            var margin = GetMargin(element) * 2d;
            var angle = GetRotation(element);
            // the angle is zero it is trivial
            if (angle == 0)
            {
                return new Size(Math.Abs(width - margin), Math.Abs(height - margin));
            }
            // normalizing the width and height with the given angle
            var normalizedWidthAndHeight = new Point(width, height).RotatePoint(angle);
            // When rotated, the rotated corner gives the extents. The result is made positive even
            // when the margin exceeds the size.
            return new Size(Math.Abs(Math.Abs(normalizedWidthAndHeight.X) - margin), Math.Abs(Math.Abs(normalizedWidthAndHeight.Y) - margin));
        }

        /// <summary>
        /// Event handler for initial loaded event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Loaded(object sender, EventArgs e)
        {
            var frameworkElement = (FrameworkElement)sender;
            // Unsubscribing keeps this setup from running again when the element is reloaded.
            frameworkElement.Loaded -= Loaded;
            // creating a new container for the notifiers
            var propertyChangeNotifiersContainer = new List<PropertyChangeNotifier>();
            // A notifier list is created and stored on every run, so a later OriginalSize change
            // builds a fresh set.
            SetPropertyChangeNotifiers(frameworkElement, propertyChangeNotifiersContainer);
            // this is the actual handler that will do the work
            EventHandler handler = (s, args) =>
            {
                // getting the original size
                var originalSize = GetOriginalSize(frameworkElement);
                // getting the visible size
                var visibleSize = GetVisibleElementSize(frameworkElement);
                // the width ratio
                var widthRatio = visibleSize.Width / originalSize.Width;
                // the height ratio
                var heightRatio = visibleSize.Height / originalSize.Height;
                // choosing the smallest ratio
                var zoomScale = widthRatio < heightRatio ? widthRatio : heightRatio;
                // to avoid unnecessary changes
                if (Math.Abs(GetZoomScale(frameworkElement) - zoomScale) < 0.0001)
                {
                    // The fit uses the smaller ratio so the whole element stays inside. Visible
                    // 200x100 with original 400x100 gives min(0.5, 1) = 0.5. A zero original size
                    // gives an infinite or NaN scale.
                    return;
                }
                // setting the zoom scale
                SetZoomScale(frameworkElement, zoomScale);
            };
            // attaching the notifiers to the width and height
            foreach (var sizeDependencyProperty in new[]
                        { FrameworkElement.ActualWidthProperty, FrameworkElement.ActualHeightProperty })
            {
                // Listening to both ActualWidth and ActualHeight makes the scale follow every
                // resize of the element.
                var dependencyPropertyChangedNotifier = new PropertyChangeNotifier(frameworkElement, sizeDependencyProperty);
                dependencyPropertyChangedNotifier.ValueChanged += handler;
                propertyChangeNotifiersContainer.Add(dependencyPropertyChangedNotifier);
            }
            // running the handler at the beginning
            handler(frameworkElement, EventArgs.Empty);
        }

        /// <summary>
        /// Setter for OriginalSize
        /// </summary>
        /// <param name="element">The container element of the OriginalSize value</param>
        /// <param name="value"></param>
        public static void SetOriginalSize(DependencyObject element, Size value)
        {
            element.SetValue(OriginalSizeProperty, value);
        }

        /// <summary>
        /// Getter for OriginalSize
        /// </summary>
        /// <param name="element">The container element of the OriginalSize value</param>
        /// <returns></returns>
        public static Size GetOriginalSize(DependencyObject element)
        {
            return (Size)element.GetValue(OriginalSizeProperty);
        }

        /// <summary>
        /// Event handler for OriginalSizeProperty
        /// </summary>
        private static void OnOriginalSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = (FrameworkElement)d;
            // if the element is loaded then the work should start immediately
            if (frameworkElement.IsLoaded)
            {
                // Setting OriginalSize starts the set-up. It runs at once if the element is
                // already loaded, otherwise on its first Loaded event.
                Loaded(d, EventArgs.Empty);
            }
            else
            {
                // Loaded removes its own subscription, so only one set-up runs for each
                // subscription.
                frameworkElement.Loaded += Loaded;
            }
        }

        /// <summary>
        /// Setter for ZoomScale
        /// </summary>
        /// <param name="element">The container element of the ZoomScale value</param>
        /// <param name="value"></param>
        public static void SetZoomScale(DependencyObject element, double value)
        {
            // ZoomScale is computed by the handler; it is public so that bindings can read it, for
            // example in a scale transform.
            element.SetValue(ZoomScaleProperty, value);
        }

        /// <summary>
        /// Getter for ZoomScale
        /// </summary>
        /// <param name="element">The container element of the ZoomScale value</param>
        /// <returns></returns>
        public static double GetZoomScale(DependencyObject element)
        {
            return (double)element.GetValue(ZoomScaleProperty);
        }

        private static IList<PropertyChangeNotifier> GetPropertyChangeNotifiers(DependencyObject element)
        {
            return (IList<PropertyChangeNotifier>)element.GetValue(PropertyChangeNotifiersProperty);
        }

        private static void SetPropertyChangeNotifiers(DependencyObject element, IList<PropertyChangeNotifier> value)
        {
            element.SetValue(PropertyChangeNotifiersProperty, value);
        }

        /// <summary>
        /// Setter for Margin
        /// </summary>
        /// <param name="element">The container element of the Margin value</param>
        /// <param name="value"></param>
        public static void SetMargin(DependencyObject element, double value)
        {
            element.SetValue(MarginProperty, value);
        }

        /// <summary>
        /// Getter for Margin
        /// </summary>
        /// <param name="element">The container element of the Margin value</param>
        /// <returns></returns>
        public static double GetMargin(DependencyObject element)
        {
            return (double)element.GetValue(MarginProperty);
        }

        /// <summary>
        /// Setter for Rotation
        /// </summary>
        /// <param name="element">The container element of the Rotation value</param>
        /// <param name="value"></param>
        public static void SetRotation(DependencyObject element, double value)
        {
            element.SetValue(RotationProperty, value);
        }

        /// <summary>
        /// Getter for Rotation
        /// </summary>
        /// <param name="element">The container element of the Rotation value</param>
        /// <returns></returns>
        public static double GetRotation(DependencyObject element)
        {
            return (double)element.GetValue(RotationProperty);
        }
    }
}
