/*
 * Converts between ObjectId and the types GuidConverter handles, such as string, by passing the
 * work to one GuidConverter and wrapping or unwrapping the Guid held in ObjectId.Id. Values the
 * GuidConverter cannot turn into a Guid, and values that are not an ObjectId, go to the base
 * TypeConverter behaviour.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api.TypeConverters
{
    /// <summary>
    /// Type converter for the <see cref="ObjectId"/> type.
    /// </summary>
    public sealed class ObjectIdConverter : TypeConverter
    {
        /// <summary>
        /// The inner converter does the parsing and formatting, so this class only adds the
        /// ObjectId wrapper around its Guid.
        /// </summary>
        private readonly GuidConverter guidConverter = new GuidConverter();

        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        {
            return guidConverter.CanConvertFrom(context, sourceType);
        }

        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            return guidConverter.CanConvertTo(context, destinationType);
        }

        /// <inheritdoc />
        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        {
            var convertedValue = guidConverter.ConvertFrom(context, culture, value);
            // Only a Guid result is wrapped; for example, a Guid's string form parses to that Guid
            // and comes back as an ObjectId whose Id equals it.
            if (convertedValue is Guid guidValue)
            {
                return new ObjectId(guidValue);
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc />
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            if (value is ObjectId id)
            {
                // Converts the bare Guid, so the output matches what GuidConverter gives for that
                // Guid.
                return guidConverter.ConvertTo(context, culture, id.Id, destinationType!);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
