using System;
using System.ComponentModel;
using System.Globalization;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;

namespace ZenteRix.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Shows a parameter's value property (a limit) in the property grid as the parameter's text for that value
    /// when the parameter converts values to text; otherwise, and when reading text back, as a number.
    /// </summary>
    public sealed class TextConversionConverter : DoubleConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is double number &&
                context?.Instance is SelectedParameterPropertiesViewModel viewModel &&
                viewModel.ParameterController.Parameter?.Conversion is ITextConversion textConversion &&
                textConversion.TryLookupText(number, out var text))
            {
                return text;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
