/*
 * Supplies an attached bool property. When it is true on a FrameworkElement, the element's left
 * and top margins are reset to minus half its new size on every resize, which puts the element's
 * centre where its top-left corner would be. The size changed handler is created once per element
 * and kept in a private attached property. Setting the flag to false removes that same delegate,
 * and setting it to true again reattaches the stored one.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.CircuitDisplay.Views
{
    /// <summary>
    /// Behaviour for shifting the centre of an element.
    /// Used to zoom seemlessly.
    /// Based on http://tech.pro/tutorial/898/wpf-tutorial-scaling-around-the-center
    /// </summary>
    internal static class ShiftCentreBehaviour
    {
        #region ShiftCentre dependency property

        /// <summary>
        /// Defaults to false. The callback runs only when the value actually changes, so true is
        /// never applied twice in a row and the handler is not attached twice.
        /// </summary>
        public static readonly DependencyProperty ShiftCentreProperty =
            DependencyProperty.RegisterAttached("ShiftCentre", typeof(bool), typeof(ShiftCentreBehaviour), new PropertyMetadata(false, OnShiftCentrePropertyChanged));

        public static bool GetShiftCentre(DependencyObject element)
        {
            return (bool)element.GetValue(ShiftCentreProperty);
        }

        public static void SetShiftCentre(DependencyObject element, bool value)
        {
            element.SetValue(ShiftCentreProperty, value);
        }

        #endregion

        #region Store / retrieve size changed handler

        /// <summary>
        /// We need to store the size changed event handler against the object so we can remove it later.
        /// </summary>
        private static readonly DependencyProperty SizeChangedEventHandlerProperty = DependencyProperty.RegisterAttached(
            name: "SizeChangedEventHandler",
            propertyType: typeof(SizeChangedEventHandler),
            ownerType: typeof(ShiftCentreBehaviour));

        private static SizeChangedEventHandler GetSizeChangedEventHandler(DependencyObject element)
        {
            return (SizeChangedEventHandler)element.GetValue(SizeChangedEventHandlerProperty);
        }

        private static void SetSizeChangedEventHandler(DependencyObject element, SizeChangedEventHandler value)
        {
            element.SetValue(SizeChangedEventHandlerProperty, value);
        }

        #endregion

        /// <summary>
        /// Resize the canvas content after the canvas' size has been changed.
        /// </summary>
        private static void OnShiftCentrePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // Throws InvalidCastException if the property is set on an element that is not a
            // FrameworkElement.
            var frameworkElement = (FrameworkElement)d;
            var eventHandler = GetSizeChangedEventHandler(d);
            if ((bool)args.NewValue)
            {
                if (eventHandler == null)
                {
                    eventHandler = (s, e) =>
                        {
                            var fe = (FrameworkElement)s;
                            // Example: a new size 200 wide and 100 high gives a left margin of
                            // -100 and a top margin of -50, which shifts the element up and left
                            // by half its size.
                            var unzoomedTop = e.NewSize.Height / 2 * -1;
                            var unzoomedLeft = e.NewSize.Width / 2 * -1;
                            // Margins already within 1 pixel of the target are left alone. Margin
                            // affects measure, so reassigning it on every small size change would
                            // start further layout passes.
                            if (Math.Abs(fe.Margin.Top - unzoomedTop) > 1 || Math.Abs(fe.Margin.Left - unzoomedLeft) > 1)
                            {
                                // The right and bottom margins are reset to zero.
                                fe.Margin = new Thickness(unzoomedLeft, unzoomedTop, 0, 0);
                            }
                        };
                    SetSizeChangedEventHandler(d, eventHandler);
                }
                frameworkElement.SizeChanged += eventHandler;
            }
            else
            {
                // This branch runs only when the value goes from true to false, so eventHandler is
                // the delegate stored and attached by the earlier true branch.
                frameworkElement.SizeChanged -= eventHandler;
            }
        }
    }
}
