/*
 * WPF multi-value converter that builds a marker's display text from three bindings: the marker
 * value, a marker property string and an IFormatStringConverter, in that order. When the converter
 * parses the property into a conversion, the value is parsed to that conversion's input type and
 * passed to its format. Otherwise the property itself is used as a composite format string.
 * Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using ZenteRix.Platform;
using ZenteRix.Platform.Data;
using ZenteRix.Platform.Interfaces;

namespace ZenteRix.Plugins.F1Timeline.Converters
{
    internal class MarkerPropertyValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than three bindings yields null, so incomplete bindings render nothing instead
            // of throwing.
            if (values.Length < 3)
            {
                return null;
            }

            // Any third value that is not an IFormatStringConverter throws, even when the other
            // values are empty.
            if(values[2] is not IFormatStringConverter formatStringConverter)
            {
                throw new InvalidOperationException();
            }

            string markerValue = values[0] as string;
            string markerPropertyValue = values[1] as string;
            if (string.IsNullOrEmpty(markerValue))
            {
                return null;
            }

            if (string.IsNullOrEmpty(markerPropertyValue))
            {
                return markerValue;
            }

            if (formatStringConverter.TryConvert(markerPropertyValue, out IDataValueConversion conversion))
            {
                var transformed = ParseInputType(conversion.Transform.TransformInputType, markerValue);
                return string.Format(conversion.Format, transformed);
            }
            else
            {
                // When the property is not a recognised conversion and is, say, "Lap {0}", the
                // value "12" gives "Lap 12".
                return string.Format(markerPropertyValue, markerValue);
            }    
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private static object ParseInputType(TransformInputType transformInputType, string value)
        {
            switch (transformInputType)
            {
                case TransformInputType.Integer:
                    if (long.TryParse(value, out long longValue))
                    {
                        return longValue;
                    }
                    break;
                case TransformInputType.FloatingPoint:
                    if (double.TryParse(value, out double doubleValue))
                    {
                        return doubleValue;
                    }
                    break;
                default:
                    break;
            }

            // Text that cannot be parsed, and other input types, fall through so the raw string
            // reaches the format unchanged.
            return value;
        }
    }
}
