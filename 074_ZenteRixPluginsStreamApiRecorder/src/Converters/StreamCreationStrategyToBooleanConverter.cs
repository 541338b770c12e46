/*
 * Maps a stream creation strategy to true only when it is partition based; converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using MA.Streaming.Abstraction;

namespace ZenteRix.Plugins.StreamApiRecorder.Converters
{
    internal class StreamCreationStrategyToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-enum value yields false, which is the opposite fallback to the session
            // identifier source converter.
            if (!(value is StreamCreationStrategy sessionIdentifierSource))
            {
                return false;
            }

            return sessionIdentifierSource == StreamCreationStrategy.PartitionBased;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
