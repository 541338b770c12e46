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
    }
}
