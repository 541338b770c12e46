using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace ZenteRix
{
    /// <summary>
    /// Shows an enum's values by their [Description] text (the value's name when it has none), and reads them back.
    /// </summary>
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType().IsEnum)
            {
                // A combined flags value or an undefined number has no matching field, so its
                // plain ToString text is shown.
                var field = value.GetType().GetField(value.ToString());
                var description = field?.GetCustomAttribute<DescriptionAttribute>();
                return description?.Description ?? value.ToString();
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // Only an exact, case-sensitive description match is converted here; any other
                // text, including a value's name, goes to the base enum parsing.
                foreach (var field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (field.GetCustomAttribute<DescriptionAttribute>()?.Description == text)
                    {
                        return field.GetValue(null);
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
