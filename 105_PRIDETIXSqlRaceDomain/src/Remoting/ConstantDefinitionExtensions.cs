using System.Collections.Generic;
using System.Globalization;
using PRIDETIX.SqlRace.Domain.Functions;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Turns function constant definitions into session constants: a number definition becomes a
    /// numeric constant, any other a text constant. Definitions carry no description, units or
    /// format, so those stay empty.
    /// </summary>
    internal static class ConstantDefinitionExtensions
    {
        public static IEnumerable<Constant> ConvertToConstant(this IEnumerable<IConstantDefinition> constantDefinitions)
        {
            foreach (var definition in constantDefinitions)
            {
                yield return definition.ValueType == ConstantValueType.Number
                    ? new Constant(definition.Name, double.Parse(definition.Value, NumberStyles.Float, CultureInfo.InvariantCulture), string.Empty, string.Empty, string.Empty)
                    : new Constant(definition.Name, definition.Value, string.Empty, string.Empty, string.Empty);
            }
        }
    }
}
