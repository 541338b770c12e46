/*
 * Formats a bound long as hours:minutes:seconds.milliseconds text for one-way bindings.
 */
using ZenteRix.Api.Extensions;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZenteRix.Plugins.ErrorDisplay.Converters
{
    sealed class NanosecondToTimeSpanValueConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed long, or the unboxing throws. hh prints only the hours
            // component, so days are dropped: 1 day 2 h 3 m 4.5 s prints 02:03:04.500.
            return ((long)value).ToTimeSpan().ToString("hh\\:mm\\:ss\\.fff");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
