/*
 * One-way binding converter that turns a CircuitData into its File value. Any other input,
 * including null, produces null.
 */
using System;
using System.Globalization;

using ZenteRix.Plugins.Circuit.Common;

namespace ZenteRix.Plugins.CircuitDisplay.Converters
{
    internal sealed class CircuitDataToFileConverter : OneWayValueConverterBase
    {
        public override object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            return ( value as CircuitData )?.File;
        }
    }
}
