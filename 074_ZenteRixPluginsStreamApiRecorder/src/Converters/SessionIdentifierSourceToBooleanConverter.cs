/*
 * Maps a session identifier source to true only for manual entry; converting back throws, so it is
 * for one-way binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ZenteRix.Plugins.StreamApiRecorder.Configuration;

namespace ZenteRix.Plugins.StreamApiRecorder.Converters
{
    internal sealed class SessionIdentifierSourceToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum value yields true rather than false, so a missing source is
            // treated like manual entry.
            if (!(value is SessionIdentifierSource sessionIdentifierSource))
            {
                return true;
            }

            return sessionIdentifierSource == SessionIdentifierSource.ManualEntry;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
