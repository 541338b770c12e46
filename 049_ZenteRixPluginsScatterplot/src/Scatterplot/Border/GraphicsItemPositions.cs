/*
 * Integer slots for scatterplot graphics items. Every entry is 1 except BestLineFiteFormulaBottom,
 * which is 2.
 */
namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Border
{
    public static class GraphicsItemPositions {
        public const int ScatterplotAxisLeft = 1;
        public const int ScatterplotAxisRight = 1;
        public const int ScatterplotAxisTop = 1;
        public const int ScatterplotAxisBottom = 1;
        public const int ScatterplotCursorValue = 1;
        public const int ZoomLevelRow = 1;
        public const int BestLineFiteFormulaBottom = 2;
        public const int ScatterplotColorBar = 1;
    }
}
