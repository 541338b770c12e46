/*
 * Turns a bound DisplayErrorStatus value into one of three circle images for WPF bindings. The
 * images are built once as static fields and shared by every converter instance. Anything other
 * than the three statuses yields DependencyProperty.UnsetValue, so the binding falls back.
 */
using ZenteRix.Plugins.ErrorDisplay.Models;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace ZenteRix.Plugins.ErrorDisplay.Converters
{
    public sealed class ErrorStatusToImageValueConverter : IValueConverter
    {
        private static readonly BitmapImage RedCircleImage = new BitmapImage(new System.Uri("pack://application:,,,/ZenteRix.Plugins.ErrorDisplay;component/Resources/RedCircle.png"));
        private static readonly BitmapImage WhiteCircleImage = new BitmapImage(new System.Uri("pack://application:,,,/ZenteRix.Plugins.ErrorDisplay;component/Resources/WhiteCircle.png"));
        private static readonly BitmapImage BlueCircleImage = new BitmapImage(new System.Uri("pack://application:,,,/ZenteRix.Plugins.ErrorDisplay;component/Resources/BlueCircle.png"));

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // object.Equals boxes the enum, so only a boxed DisplayErrorStatus with the same
                // value matches. Null, a boxed int 2 or the string "Current" all fall through to
                // UnsetValue.
                if (Equals(value, DisplayErrorStatus.Current))
                {
                    return RedCircleImage;
                }

                if (Equals(value, DisplayErrorStatus.Logged))
                {
                    return WhiteCircleImage;
                }

                if (Equals(value, DisplayErrorStatus.Forthcoming))
                {
                    return BlueCircleImage;
                }
            }
            catch
            {
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
