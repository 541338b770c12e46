/*
 * Parses a string of three semicolon-separated Guids into a SessionId, filling CompositeSession,
 * Set and Session in that order. It converts a SessionId back to a string through its ToString.
 * String is the only source and destination type it accepts.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api.TypeConverters
{
    /// <summary>
    /// Type converter for the <see cref="SessionId"/> type.
    /// </summary>
    public sealed class SessionIdConverter : TypeConverter
    {
        /// <inheritdoc />
        public override bool CanConvertFrom(ITypeDescriptorContext? context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        /// <inheritdoc />
        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
        {
            return destinationType == typeof(string);
        }

        /// <inheritdoc />
        public override object? ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value)
        {
            if (value is string valueAsString)
            {
                // These defaults matter because a blank part skips TryParse, so that part keeps
                // Guid.Empty.
                var compositeSessionIdValue = Guid.Empty;
                var setIdValue = Guid.Empty;
                var sessionIdValue = Guid.Empty;

                var split = valueAsString.Split(';');
                // Exactly three parts are required; "a;b" or "a;b;c;d" skip parsing and fall
                // through to the base conversion.
                if (split.Length == 3)
                {
                    // Each part must be blank or a valid Guid. For example, two semicolons
                    // followed by a Guid give CompositeSession and Set of Guid.Empty and a Session
                    // holding that Guid. Any part that does not parse drops through to the base.
                    if (string.IsNullOrWhiteSpace(split[0]) || Guid.TryParse(split[0], out compositeSessionIdValue))
                    {
                        if (string.IsNullOrWhiteSpace(split[1]) || Guid.TryParse(split[1], out setIdValue))
                        {
                            if (string.IsNullOrWhiteSpace(split[2]) || Guid.TryParse(split[2], out sessionIdValue))
                            {
                                return new SessionId
                                {
                                    CompositeSession = compositeSessionIdValue,
                                    Set = setIdValue,
                                    Session = sessionIdValue
                                };
                            }
                        }
                    }
                }
            }

            // Reached for non-string values, a part count other than three, or any part that is
            // not blank and not a Guid.
            return base.ConvertFrom(context, culture, value);
        }

        /// <inheritdoc />
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
        {
            // Only a SessionId requested as a string is converted; any other value or destination
            // type returns null rather than calling the base method.
            if (destinationType == typeof(string) && value is SessionId sessionId)
            {
                return sessionId.ToString();
            }

            return null;
        }
    }
}
