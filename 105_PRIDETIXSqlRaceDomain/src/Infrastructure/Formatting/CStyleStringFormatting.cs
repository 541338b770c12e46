using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Formatting
{
    /// <summary>
    /// printf-style format strings as conversions store them (e.g. "%3.2f", "%d", "%s").
    /// </summary>
    internal static class CStyleStringFormatting
    {
        // %[flags][width][.precision][length]type
        private static readonly Regex Specifier = new Regex(@"%(?<flags>[-+ 0#]*)(?<width>\d+)?(?:\.(?<precision>\d+))?(?:hh|h|ll|l|L)?(?<type>[diuoxXfFeEgGcs%])", RegexOptions.Compiled);

        // Four integer fields joined by dots, e.g. "%d.%d.%d.%d": an IPv4 address packed in one value.
        private static readonly Regex IPAddress = new Regex(@"^\s*%[du]\.%[du]\.%[du]\.%[du]\s*$", RegexOptions.Compiled);

        public static bool IsCStyleFormatstring(string formatString)
        {
            // One specifier anywhere is enough: "abc %d" matches and "abc" does not.
            return !string.IsNullOrEmpty(formatString) && Specifier.IsMatch(formatString);
        }

        public static bool IsIPAddressFormatString(string formatString)
        {
            // The whole string must match, apart from whitespace at either end.
            return !string.IsNullOrEmpty(formatString) && IPAddress.IsMatch(formatString);
        }

        /// <summary>
        /// The value's 32 bits as an IPv4 address, most significant byte first: 3232235777 gives
        /// "192.168.1.1".
        /// </summary>
        public static string FormatIPAddress(double value)
        {
            var address = unchecked((uint)(long)value);
            return $"{address >> 24}.{(address >> 16) & 0xFF}.{(address >> 8) & 0xFF}.{address & 0xFF}";
        }

        /// <summary>
        /// Replaces each specifier with the next parameter, formatted as the specifier asks; "%%"
        /// gives "%". Text outside specifiers is kept.
        /// </summary>
        public static string CStyleFormat(string formatString, params object[] parameters)
        {
            var next = 0;
            // Length modifiers such as h, l and ll are matched but ignored; the type letter alone
            // decides the conversion.
            return Specifier.Replace(formatString, match =>
            {
                // "%%" uses no parameter.
                var type = match.Groups["type"].Value[0];
                if (type == '%')
                {
                    return "%";
                }

                // Fewer values than specifiers throws; extra values are ignored.
                if (next >= parameters.Length)
                {
                    throw new FormatException($"Format string '{formatString}' needs more than {parameters.Length} values.");
                }

                var flags = match.Groups["flags"].Value;
                // Without a width the value is 0, so Pad returns the text unchanged.
                var width = match.Groups["width"].Success ? int.Parse(match.Groups["width"].Value, CultureInfo.InvariantCulture) : 0;
                int? precision = match.Groups["precision"].Success ? int.Parse(match.Groups["precision"].Value, CultureInfo.InvariantCulture) : null;
                return Pad(FormatValue(type, flags, precision, parameters[next++]), flags, width, type);
            });
        }

        private static string FormatValue(char type, string flags, int? precision, object value)
        {
            var invariant = CultureInfo.InvariantCulture;
            string text;
            switch (type)
            {
                case 'd':
                case 'i':
                    // Goes through double and truncates toward zero: 3.9 gives "3" and -3.9 gives
                    // "-3".
                    text = Convert.ToInt64(Math.Truncate(Convert.ToDouble(value, invariant)), invariant).ToString(invariant);
                    break;
                case 'u':
                    // Negative values wrap as 64-bit: -1 gives "18446744073709551615".
                    text = unchecked((ulong)Convert.ToInt64(Math.Truncate(Convert.ToDouble(value, invariant)), invariant)).ToString(invariant);
                    break;
                case 'x':
                case 'X':
                    // Negative values print as 64-bit two's complement: -1 gives
                    // "ffffffffffffffff".
                    text = Convert.ToInt64(Math.Truncate(Convert.ToDouble(value, invariant)), invariant).ToString(type == 'x' ? "x" : "X", invariant);
                    if (flags.Contains('#'))
                    {
                        text = (type == 'x' ? "0x" : "0X") + text;
                    }

                    break;
                case 'o':
                    // Octal digits only; the '#' flag adds no prefix here.
                    text = Convert.ToString(Convert.ToInt64(Math.Truncate(Convert.ToDouble(value, invariant)), invariant), 8);
                    break;
                case 'f':
                case 'F':
                    // Precision defaults to 6: 1.5 gives "1.500000".
                    text = Convert.ToDouble(value, invariant).ToString("F" + (precision ?? 6), invariant);
                    break;
                case 'e':
                case 'E':
                    text = Convert.ToDouble(value, invariant).ToString((type == 'e' ? "e" : "E") + (precision ?? 6), invariant);
                    text = ExponentWithTwoDigits(text);
                    break;
                case 'g':
                case 'G':
                    // A precision of 0 counts as 1.
                    text = Convert.ToDouble(value, invariant).ToString((type == 'g' ? "g" : "G") + Math.Max(1, precision ?? 6), invariant);
                    break;
                case 'c':
                    // A string gives its first character; a number gives the character with that
                    // code, so 65 gives "A".
                    text = value is string s ? (s.Length > 0 ? s.Substring(0, 1) : string.Empty) : ((char)Convert.ToInt32(value, invariant)).ToString();
                    break;
                default:
                    text = Convert.ToString(value, invariant) ?? string.Empty;
                    // Precision cuts strings: "%.3s" with "abcdef" gives "abc".
                    if (precision.HasValue && text.Length > precision.Value)
                    {
                        text = text.Substring(0, precision.Value);
                    }

                    break;
            }

            // When both '+' and ' ' are given, '+' wins.
            if (flags.Contains('+') && IsNumeric(type) && !text.StartsWith("-", StringComparison.Ordinal))
            {
                text = "+" + text;
            }
            else if (flags.Contains(' ') && IsNumeric(type) && !text.StartsWith("-", StringComparison.Ordinal))
            {
                text = " " + text;
            }

            return text;
        }

        private static string Pad(string text, string flags, int width, char type)
        {
            if (text.Length >= width)
            {
                return text;
            }

            if (flags.Contains('-'))
            {
                return text.PadRight(width);
            }

            // '-' is checked first, so left alignment overrides zero padding; %s and %c are always
            // padded with spaces.
            if (flags.Contains('0') && IsNumeric(type))
            {
                // Zeros go after the sign.
                var sign = text.Length > 0 && (text[0] == '-' || text[0] == '+' || text[0] == ' ') ? text.Substring(0, 1) : string.Empty;
                // "-42" at width 6 gives "-00042".
                return sign + text.Substring(sign.Length).PadLeft(width - sign.Length, '0');
            }

            return text.PadLeft(width);
        }

        private static bool IsNumeric(char type)
        {
            return type != 's' && type != 'c';
        }

        // .NET writes "1.5e+000"; C writes "1.5e+00".
        private static string ExponentWithTwoDigits(string text)
        {
            var index = text.IndexOfAny(new[] { 'e', 'E' });
            // The two characters after the index are the letter and the exponent's sign; anything
            // shorter is left as is.
            if (index < 0 || index + 2 >= text.Length)
            {
                return text;
            }

            var builder = new StringBuilder(text.Substring(0, index + 2));
            // "e+000" trims to an empty string and pads back to "00"; a three-digit exponent such
            // as "e+123" stays as it is.
            var digits = text.Substring(index + 2).TrimStart('0');
            builder.Append(digits.PadLeft(2, '0'));
            return builder.ToString();
        }
    }
}
