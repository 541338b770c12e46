using System.Windows.Media;

namespace ZenteRix.Plugins.Dashboard.Viewer.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// A colour of the configuration file ("#RRGGBB", "#AARRGGBB" or a colour name); none
        /// given is transparent.
        /// </summary>
        public static Color ToColor(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return Colors.Transparent;
            }

            return (Color)ColorConverter.ConvertFromString(value.Trim());
        }
    }
}
