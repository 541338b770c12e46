/*
 * Multi-binding converter that shows an element while either of two bound flags, playing or
 * paused, is true, and hides it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenteRix.Plugins.VideoDisplay.Converters
{
    internal class PlayPauseToVisibilityMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null in either slot hides the element; Hidden keeps its layout space, unlike
            // Collapsed.
            if (values[0] == null || values[1] == null)
            {
                return Visibility.Hidden;
            }

            try
            {
                // A value that isn't a bool, such as DependencyProperty.UnsetValue while bindings
                // settle, makes the cast throw and falls through to Hidden.
                var isPlaying = (bool)values[0];
                var isPaused = (bool)values[1];
                return (isPlaying || isPaused) ? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception)
            {
                return Visibility.Hidden;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
