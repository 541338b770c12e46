/*
 * Builds a frozen gradient stop collection from a list of offset colours, with one stop per entry
 * in list order.
 */
using ZenteRix.Plugins.CircuitDisplay.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Converters
{
    /// <summary>
    /// Value converter that converts an IEnumerable
    ///   of <see cref="OffsetColor"/> to a <see cref="GradientStopCollection"/>
    /// </summary>
    internal sealed class CircuitColorMapToGradientStopConverter : OneWayValueConverterBase
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything other than a non-empty List of OffsetColor, including null or another
            // collection type, gives null rather than an empty collection.
            if (!(value is List<OffsetColor> list) || !list.Any())
            {
                return null;
            }

            var gradientStops = new GradientStopCollection();
            foreach (var offsetColor in list)
            {
                gradientStops.Add(new GradientStop(offsetColor.Color, offsetColor.Offset));
            }

            // Freezing makes the collection read-only and usable across threads.
            gradientStops.Freeze();

            return gradientStops;
        }
    }
}
