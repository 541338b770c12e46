/*
 * A one-way converter that looks up a boolean flag in a string-keyed dictionary, using the
 * converter parameter as the key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Plugins.ParameterBrowser.Converters
{
    internal class DictionaryKeyConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var dictionary = value as IReadOnlyDictionary<string, bool>;
            var key = parameter as string;

            // Null comes back when the key is null or empty or when the value is not an
            // IReadOnlyDictionary<string, bool>.
            if (string.IsNullOrEmpty(key) || dictionary == null)
            {
                return null;
            }

            if (dictionary.TryGetValue(key, out var retVal))
            {
                return retVal;
            }

            // A key that is absent reads as false rather than null.
            return false;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
