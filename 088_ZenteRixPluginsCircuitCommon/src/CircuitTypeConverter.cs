/*
 * Lets a CircuitData be shown as text by type-descriptor consumers, offering conversion only to
 * string and giving the circuit's Name.
 */
namespace ZenteRix.Plugins.Circuit.Common
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public sealed class CircuitTypeConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                var circuitData = value as CircuitData;
                if (circuitData != null)
                {
                    return circuitData.Name;
                }
            }

            return "<none>";
        }
    }
}
