/*
 * Returns true only when the bound int is less than the int parameter; for example, 3 with 5 gives
 * true, while 5 with 5 gives false.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    public sealed class LessThanToBooleanConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int: any other type makes the cast throw, and null throws
            // on unboxing.
            var valueAsInt = (int)value;

            // A null parameter always yields false, and a non-null parameter must also be a boxed
            // int.
            if (parameter != null)
            {
                var parameterAsInt = (int)parameter;
                if(valueAsInt < parameterAsInt)
                {
                    return true;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return false;
        }

        #endregion
    }
}
