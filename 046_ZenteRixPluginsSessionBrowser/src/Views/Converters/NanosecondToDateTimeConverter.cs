/*
 * Formats a nanosecond value as text in the format named by the converter parameter. The format
 * defaults to DateTime when no parameter is given. DateTime and LapTime go through the
 * ToTimeString extension, and ShortDateTime goes through ToDateTime with a minutes, seconds and
 * milliseconds pattern. ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ZenteRix.Api;
using Microsoft.Win32;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    public sealed class NanosecondToDateTimeConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var format = NanoSecondConversionFormat.DateTime;
            
            if (parameter != null)
            {
                // The parameter must be a boxed NanoSecondConversionFormat, or the cast throws.
                format = (NanoSecondConversionFormat)parameter;
            }
            
            switch (format)
            {
                case NanoSecondConversionFormat.DateTime:
                    return ConvertNanosecondsToDateTimeString(value);
                case NanoSecondConversionFormat.ShortDateTime:
                    return ConvertNanosecondsToShortDateTimeString(value);
                case NanoSecondConversionFormat.LapTime:
                    long longValue;
                    // A null value or text that is not a whole number yields null. The value is
                    // parsed from its text, so a boxed int works here too.
                    if (long.TryParse(value?.ToString(), out longValue))
                    {
                        return longValue.ToTimeString(3);
                    }
                    return null;
                default:
                    // An undefined enum value cast from the parameter lands here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => throw new System.InvalidOperationException();

        #endregion

        /// <summary>
        /// Dispatches on the runtime type. A boxed int matches none of the cases and gives an empty
        /// string, unlike on the LapTime path.
        /// </summary>
        public static object ConvertNanosecondsToDateTimeString(object parameter)
        {
            switch (parameter)
            {
                case DateTime d:
                    return d.ToLongTimeString();

                case string s:
                    if (long.TryParse(s, out var longValue))
                    {
                        return ConvertNanosecondsToDateTimeString(longValue);
                    }

                    return string.Empty;

                case long l:
                    return ConvertNanosecondsToDateTimeString(l);

                default:
                    return string.Empty;
            }
        }

        private static string ConvertNanosecondsToDateTimeString(long nano)
        {
            // Both extremes of long are shown as "-" instead of being formatted.
            if (nano == long.MaxValue ||  nano == long.MinValue)
            {
                return "-";
            }

            return nano.ToTimeString();
        }

        public static object ConvertNanosecondsToShortDateTimeString(object nanoSeconds)
        {
            if (nanoSeconds == null)
            {
                return string.Empty;
            }

            // Strings are returned unchanged, unlike the DateTime format, which parses them.
            if (nanoSeconds is string)
            {
                return nanoSeconds;
            }

            if (nanoSeconds is DateTime)
            {
                return ((DateTime)nanoSeconds).ToString("mm:ss.fff");
            }

            if (nanoSeconds is long)
            {
                var epoch = (long)nanoSeconds;
                return epoch.ToDateTime().ToString("mm:ss.fff");
            }
            // Types other than null, string, DateTime and long, such as int, give the zero text.
            return "00:00.000";
        }
    }
}
