/*
 * Returns a new array of the given solid brushes, sorted by the hue of each brush's colour, and
 * leaves the input array unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Converters
{
    internal sealed class BrushCollectionToOrderedBrushCollectionConverter : OneWayValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((SolidColorBrush[])value)
                .OrderBy(b => b.Color.ToDrawingColor().GetHue())
                .ToArray();
        }
    }
}
