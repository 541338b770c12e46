using System.Windows.Media;
using ZenteRix.Api.Core;

namespace ZenteRix
{
    /// <summary>
    /// Conversions between the workbook's colours and WPF colours.
    /// </summary>
    public static class ColorExtensions
    {
        public static AtlasColor ToAtlasColor(this Color color)
        {
            return new AtlasColor(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Brushes of the system colours (AtlasColors.AtlasSystemColours), frozen.
        /// </summary>
        public static readonly SolidColorBrush[] AtlasSystemBrushes =
            System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(ZenteRix.Api.Core.AtlasColors.AtlasSystemColours, c => c.ToMediaColor().ToSolidColorBrush(true)));

        /// <summary>
        /// A brush of the colour; frozen when asked (so that other threads may use it).
        /// </summary>
        public static SolidColorBrush ToSolidColorBrush(this Color color, bool freeze = false)
        {
            var brush = new SolidColorBrush(color);
            if (freeze)
            {
                brush.Freeze();
            }

            return brush;
        }

        public static SolidColorBrush ToSolidColorBrush(this AtlasColor color)
        {
            return new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
        }

        public static Color ToMediaColor(this AtlasColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// The colour as text (#AARRGGBB), the form ColorConverter reads back.
        /// </summary>
        public static string ConvertToString(this Color color)
        {
            return color.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static System.Drawing.Color ToDrawingColor(this Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Color ToMediaColor(this System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Black or white, whichever reads better as text on the colour.
        /// </summary>
        public static Color ToComplementaryTextColor(this Color color)
        {
            var luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            return luminance >= 128 ? Colors.Black : Colors.White;
        }

        /// <summary>
        /// The colour a solid brush paints with; transparent for any other brush.
        /// </summary>
        public static Color ExtractColor(this Brush brush)
        {
            return brush is SolidColorBrush solid ? solid.Color : Colors.Transparent;
        }

        public static System.Drawing.Color ToDrawingColor(this AtlasColor color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
