/*
 * Maps an angle in degrees, optionally shifted by the converter parameter, to one of four two-way
 * resize cursors that matches that orientation.
 */
using System;
using System.Globalization;
using System.Windows.Input;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Converters
{
    internal sealed class AngleToCursorConverter : OneWayValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double number;
            // The value and the parameter are formatted and parsed with the invariant culture; a
            // null or unparsable value counts as 0, and an unparsable parameter is ignored.
            double angle = value is null || !double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", value), NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? 0 : number;
            if (parameter is not null
                && double.TryParse(string.Format(CultureInfo.InvariantCulture, "{0}", parameter), NumberStyles.Any, CultureInfo.InvariantCulture, out number))
            {
                angle += number;
            }

            // normalization
            angle = (angle + 360) % 180;

            // many cursors only vary on orientation so we're going to exclude them
            // this is the best way to do this, unfortunately
            if (angle < 22.5)
            {
                // Each cursor points both ways, so the angle is first reduced modulo 180, and each
                // cursor covers a 45-degree band around 0, 45, 90 or 135. For example, 200 becomes
                // 20, which gives SizeNS.
                return Cursors.SizeNS;
            }
            else if (angle < 67.5)
            {
                return Cursors.SizeNESW;
            }
            else if (angle < 112.5)
            {
                return Cursors.SizeWE;
            }
            else if (angle < 157.5)
            {
                return Cursors.SizeNWSE;
            }
            else
            {
                return Cursors.SizeNS;
            }
        }
    }
}
