using ZenteRix.Api.Presentation;
using ZenteRix.Platform.Presentation.Wpf;
using System.Globalization;

namespace ZenteRix.Plugins.BitDisplay.Views.Converters
{
    /// <summary>
    /// Converter to convert a double to a boolean.
    /// </summary>
    internal sealed class DoubleToBooleanConverter
        : OneWayValueConverterBase
    {
        /// <summary>
        /// Converts the double to boolean.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        public override object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            double minValue;
            double valueToCompare;

            // Returns true only when both value and parameter parse as invariant-culture doubles
            // and value is below the parameter. For example, value 3 with parameter "5" gives
            // true. Null or unparsable input gives false.
            return value != null && parameter != null && double.TryParse(value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out valueToCompare) 
                && double.TryParse(parameter.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out minValue) 
                && valueToCompare < minValue;
        }
    }
}
