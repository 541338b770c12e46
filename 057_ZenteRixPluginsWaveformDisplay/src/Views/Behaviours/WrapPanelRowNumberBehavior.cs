/*
 * After each layout pass, finds which WrapPanel row the element's parent sits on and stores it in
 * the attached RowNumber. It then refreshes the element's Visibility binding so that binding can
 * act on the row. Nothing happens when there is no WrapPanel ancestor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using ActiproSoftware.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    internal class WrapPanelRowNumberBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Zero-based row index, written by the layout handler below; 0 until the first layout
        /// pass.
        /// </summary>
        public static readonly DependencyProperty RowNumberProperty =
            DependencyProperty.RegisterAttached("RowNumber",
                typeof(int),
                typeof(WrapPanelRowNumberBehavior),
                new PropertyMetadata(0));

        public static int GetRowNumber(DependencyObject element)
        {
            return (int)element.GetValue(RowNumberProperty);
        }

        public static void SetRowNumber(DependencyObject element, int value)
        {
            element.SetValue(RowNumberProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.LayoutUpdated += HandleAssociatedObjectLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.LayoutUpdated -= HandleAssociatedObjectLayoutUpdated;
        }

        private void HandleAssociatedObjectLayoutUpdated(object sender, EventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            var wrapPanel = VisualTreeHelperExtended.GetAncestor(AssociatedObject, typeof(WrapPanel)) as WrapPanel;
            if (wrapPanel == null)
            {
                return;
            }

            // Assumes a FrameworkElement parent; a null or other parent makes this line throw.
            var parentFrameworkElement = (FrameworkElement)AssociatedObject.Parent;
            var translatedPoint = parentFrameworkElement.TranslatePoint(new Point(0, 0), wrapPanel);
            // Assumes rows of equal height. Example: a parent at Y=60 with ActualHeight 30 is on
            // row 2. Rounding absorbs small offsets, so Y=58 also gives 2.
            int rowNumber = (int)Math.Round(translatedPoint.Y / parentFrameworkElement.ActualHeight);

            SetRowNumber(AssociatedObject, rowNumber);

            // Forces the Visibility binding to be read again with the new RowNumber in place. If
            // no binding is set, nothing is refreshed.
            BindingOperations.GetBindingExpression(AssociatedObject, UIElement.VisibilityProperty)?.UpdateTarget();
        }
    }
}
