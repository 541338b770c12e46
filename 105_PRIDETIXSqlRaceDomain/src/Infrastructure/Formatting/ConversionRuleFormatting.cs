/*
 * Turns a numeric value into display text using a conversion's format rules. A text conversion
 * looks the value up in its value table and falls back to its default string. Any other conversion
 * formats the number itself, with a separate path for IP-address formats. Format strings are
 * handled in either C-style or .NET composite style. Any exception is logged and gives an empty
 * string, and the result is trimmed.
 */
using PRIDETIX.SqlRace.Common;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Formatting
{
    internal static class ConversionRuleFormatting
    {
        public static string GetConvertedText(ConversionBase conversion, double data, string formatOverride = "")
        {
            string text;
            try
            {
                if (conversion is TextConversion textConversion)
                {
                    text = textConversion.DefaultValue;
                    // Values and StringValues are parallel arrays, and the break makes the first
                    // match win; for example, Values {0, 1} with StringValues {"Off", "On"} and
                    // data 1 yields "On".
                    for (int i = 0; i < textConversion.Values.Length; ++i)
                    {
                        // Equals on a double is an exact comparison, so 1.0000001 will not match a
                        // stored 1.
                        if (textConversion.Values[i].Equals(data))
                        {
                            var stringData = (object)textConversion.StringValues[i];
                            var formatString = string.IsNullOrEmpty(formatOverride) ? textConversion.FormatString : formatOverride;
                            text = GetFormattedText(formatString, stringData);
                            break;
                        }
                    }
                }
                else
                {
                    var formatString = string.IsNullOrEmpty(formatOverride) ? conversion.FormatString : formatOverride;
                    text = CStyleStringFormatting.IsIPAddressFormatString(formatString) ? CStyleStringFormatting.FormatIPAddress(data) :
                        GetFormattedText(formatString, data);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Formatting Conversion Value; Value:[{0}]; Conversion:[{1}]; [{2}]", data, conversion, ex);
                text = string.Empty;
            }
            return text.Trim();
        }


        /// <summary>
        /// C-style strings go to the custom formatter; anything else must be a valid .NET composite
        /// format, or String.Format throws and the caller's catch returns empty text.
        /// </summary>
        private static string GetFormattedText(string formatString, params object[] parameters)
        {
            if (CStyleStringFormatting.IsCStyleFormatstring(formatString))
            {
                return CStyleStringFormatting.CStyleFormat(formatString, parameters);
            }
            else
            {
                return String.Format(formatString, parameters);
            }
        }
    }
}
