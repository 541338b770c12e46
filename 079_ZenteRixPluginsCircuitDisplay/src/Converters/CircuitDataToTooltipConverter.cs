/*
 * One-way converter that produces tooltip text from a circuit file string: a real file name is
 * shown as it is, and otherwise the automatic circuit's name is shown.
 */
using System;
using System.Globalization;

using ZenteRix.Plugins.Circuit.Common;

namespace ZenteRix.Plugins.CircuitDisplay.Converters
{
    internal sealed class CircuitDataToTooltipConverter : OneWayValueConverterBase
    {
        public override object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            var file = value as string;

            // Null or non-string input is treated as the auto file. So null, or a string equal to
            // CircuitData.Auto.File, returns CircuitData.Auto.Name, and any other string is
            // returned unchanged.
            return ( file ?? CircuitData.Auto.File ) != CircuitData.Auto.File
                ? file
                : CircuitData.Auto.Name;
        }
    }
}
