/*
 * Numeric limits for axis text and windows. Each minimum lies below its maximum: fonts run from 5
 * to 8, and window width and height from 300 to 500.
 */
namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Axis
{
    public static class ScatterplotAxisConstants {
        public const double MinFontSize = 5;
        public const double MaxFontSize = 8;
        public const int WindowMaxWidth = 500;
        public const int WindowMaxHeight = 500;
        public const int WindowMinHeight = 300;
        public const int WindowMinWidth = 300;
    }
}
