using System.Text;
using System.Text.RegularExpressions;

namespace ZenteRix.Platform.Data
{
    /// <summary>
    /// <see cref="ICStyleStringFormatConverter"/>: one C-style conversion ("%[-][0][width][.precision]type", type d i u x X f F e E g G s)
    /// with literal text around it ("%%" is a percent sign) becomes a .NET composite format; d/i/u/x/X read the value as an
    /// integer, f/e/g as a floating-point number, s as text.
    /// </summary>
    public sealed class CStyleStringFormatConverter : ICStyleStringFormatConverter
    {
        private static readonly Regex Specifier = new Regex(@"%(?<left>-)?(?<zero>0)?(?<width>\d+)?(?:\.(?<precision>\d+))?(?<type>[diuxXfFeEgGs])");

        public bool TryConvert(string formatString, out IDataValueConversion conversion)
        {
            conversion = null;
            if (string.IsNullOrEmpty(formatString))
            {
                return false;
            }

            var matches = Specifier.Matches(formatString.Replace("%%", "\u0000"));
            if (matches.Count != 1)
            {
                return false;
            }

            var match = matches[0];
            var type = match.Groups["type"].Value[0];
            var width = match.Groups["width"].Value;
            var precision = match.Groups["precision"].Value;
            var zeroPadded = match.Groups["zero"].Success && width.Length > 0 && !match.Groups["left"].Success;
            var inputType = "diuxX".IndexOf(type) >= 0 ? TransformInputType.Integer : type == 's' ? TransformInputType.Text : TransformInputType.FloatingPoint;

            var alignment = width.Length > 0 && !zeroPadded ? "," + (match.Groups["left"].Success ? "-" : string.Empty) + width : string.Empty;
            var netFormat = NetFormat(type, precision, zeroPadded ? int.Parse(width) : 0);
            var item = "{0" + alignment + (netFormat.Length > 0 ? ":" + netFormat : string.Empty) + "}";

            var text = formatString.Replace("%%", "\u0000");
            var composite = new StringBuilder();
            composite.Append(Escape(text.Substring(0, match.Index)));
            composite.Append(item);
            composite.Append(Escape(text.Substring(match.Index + match.Length)));
            conversion = new DataValueConversion(composite.ToString().Replace("\u0000", "%"), inputType);
            return true;
        }

        /// <summary>
        /// The .NET format of the C type with its precision; zero padding to the width for integers and fixed-point numbers.
        /// </summary>
        private static string NetFormat(char type, string precision, int zeroPadWidth)
        {
            switch (type)
            {
                case 'd':
                case 'i':
                case 'u':
                    return zeroPadWidth > 0 ? "D" + zeroPadWidth : string.Empty;
                case 'x':
                case 'X':
                    return type + (zeroPadWidth > 0 ? zeroPadWidth.ToString() : string.Empty);
                case 'f':
                case 'F':
                    var decimals = precision.Length > 0 ? precision : "6";
                    return zeroPadWidth > 0 ? new string('0', System.Math.Max(1, zeroPadWidth - int.Parse(decimals) - 1)) + "." + new string('0', int.Parse(decimals)) : "F" + decimals;
                case 'e':
                case 'E':
                    return type + (precision.Length > 0 ? precision : "6");
                case 'g':
                case 'G':
                    return "G" + precision;
                default:
                    return string.Empty;
            }
        }

        private static string Escape(string literal)
        {
            return literal.Replace("{", "{{").Replace("}", "}}");
        }
    }
}
