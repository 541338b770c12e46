/*
 * Shows an element only when the row number that WrapPanelRowNumberBehavior attached to it is 0,
 * so only items in the first wrapped row are visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.WaveformDisplay.Views.Behaviours;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Converters
{
    using System.Globalization;

    /// <summary>
    /// Value converter for setting visibility of UI element according to the associated WrapPanelRowNumberBehavior
    /// </summary>
    internal class WrapPanelRowNumberToVisibilityConverter : OneWayValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var uiElement = value as DependencyObject;
            // A value that is not a DependencyObject collapses the element.
            if (uiElement == null)
                return Visibility.Collapsed;

            // An element in row 0 is visible; one in row 1 or any later row is collapsed.
            return WrapPanelRowNumberBehavior.GetRowNumber(uiElement) == 0 ? 
                                    Visibility.Visible : 
                                    Visibility.Collapsed; 
        }
    }
}
