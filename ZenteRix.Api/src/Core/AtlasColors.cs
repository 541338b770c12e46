namespace ZenteRix.Api.Core
{
    /// <summary>
    /// Named colours, with the values of the same names in WPF's Colors.
    /// </summary>
    public static class AtlasColors
    {
        public static readonly AtlasColor Black = new AtlasColor(255, 0, 0, 0);

        public static readonly AtlasColor DodgerBlue = new AtlasColor(255, 30, 144, 255);

        public static readonly AtlasColor Green = new AtlasColor(255, 0, 128, 0);

        public static readonly AtlasColor LimeGreen = new AtlasColor(255, 50, 205, 50);

        /// <summary>
        /// The notepad's background: a pale yellow (WPF's LightYellow).
        /// </summary>
        public static readonly AtlasColor NotePad = new AtlasColor(255, 255, 255, 224);

        public static readonly AtlasColor Red = new AtlasColor(255, 255, 0, 0);

        public static readonly AtlasColor Transparent = new AtlasColor(0, 255, 255, 255);

        public static readonly AtlasColor White = new AtlasColor(255, 255, 255, 255);

        public static readonly AtlasColor Yellow = new AtlasColor(255, 255, 255, 0);

        /// <summary>
        /// The colour to print in place of the colour: a colour too light to show on white paper prints black.
        /// </summary>
        public static AtlasColor GetPrintColour(AtlasColor color)
        {
            var luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
            return luminance > 230 ? new AtlasColor(color.A, 0, 0, 0) : color;
        }

        /// <summary>
        /// The colours that sets take in turn by set number (set 1 the first): WPF's Red, DodgerBlue, LimeGreen,
        /// Orange, Magenta, Cyan, Yellow and White.
        /// </summary>
        public static readonly AtlasColor[] AtlasSystemColours =
        {
            Red,
            DodgerBlue,
            LimeGreen,
            new AtlasColor(255, 255, 165, 0),
            new AtlasColor(255, 255, 0, 255),
            new AtlasColor(255, 0, 255, 255),
            Yellow,
            White
        };

        /// <summary>
        /// The system colours in the order they are handed out.
        /// </summary>
        public static readonly AtlasColor[] AtlasSystemColoursOrdered = AtlasSystemColours;
    }
}
