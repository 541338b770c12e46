using System.Drawing;
using System.Windows.Media;
using ColorTranslator = System.Drawing.ColorTranslator;

namespace ZenteRix.Plugins.NumericDisplay.Models
{
    /// <summary>
    /// Turns colour strings and WPF colours into Win32 colour values.
    /// </summary>
    public static class ColorConverterHelper
    {
        /// <summary>
        /// Will return a coversion to Win32 on Hex string
        /// </summary>
        /// <param name="colourString"></param>
        /// <returns></returns>
        internal static uint ConvertColourToUint(string colourString)
        {
            // FromHtml accepts hex strings and named colours; ToWin32 drops alpha and packs blue,
            // green and red, so "#FF0000" gives 0x0000FF, which is 255.
            return (uint)ColorTranslator.ToWin32(ColorTranslator.FromHtml(colourString));
        }

        /// <summary>
        /// Will return a coversion to Win32 on Hex string
        /// </summary>
        /// <param name="colourString"></param>
        /// <returns></returns>
        internal static int ConvertColourToInt(string colourString)
        {
            return ColorTranslator.ToWin32(ColorTranslator.FromHtml(colourString));
        }

        /// <summary>
        /// Will return a corresponding int value for a give color
        /// </summary>
        /// <param name="mediaColour"></param>
        /// <returns></returns>
        public static int ConvertColorToInt(System.Windows.Media.Color mediaColour)
        {
            // Alpha is passed on here but ToWin32 ignores it, so colours that differ only in
            // transparency give the same int.
            return ColorTranslator.ToWin32(System.Drawing.Color.FromArgb(mediaColour.A, mediaColour.R, mediaColour.G, mediaColour.B));
        }
    }
}
